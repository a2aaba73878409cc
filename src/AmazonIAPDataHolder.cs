/*
 * Maps the Identifiers enum to store product ID strings kept in a list on a prefab loaded from
 * Resources, and back again. Lookups go by the enum's position in the list, and an enum value
 * beyond the list's end maps to an empty string. The static instance property loads the prefab
 * once and falls back to an empty object, with an error logged on every access, when the prefab is
 * not found.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class AmazonIAPDataHolder : MonoBehaviour
{

    public enum Identifiers
    {
        MakingOfChapter1,
        MakingOfChapter2,
        MakingOfChapter3,
        MakingOfChapter4,
        MakingOfChapter5,
        Chapter2,
        Chapter3,
        Chapter4,
        Chapter5,
        SeasonPass,
        SeasonPassMinusOne,
        SeasonPassMinusTwo,
        SeasonPassMinusThree
    }

    static AmazonIAPDataHolder _instance;
    static bool instanceNotFound;

    public static AmazonIAPDataHolder instance
    {
        get
        {
            // Loads the same prefab path as AmazonGameCircleIDsList, so both components are
            // expected to sit on one prefab.
            if (_instance == null)
            {
                // Look For Asset
                GameObject _asset = Resources.Load("AmazonGameCircleFeatures/AmazonGameCircleDataHolder") as GameObject;

                // If Found, We're Done
                if (_asset != null)
                {
                    _instance = _asset.GetComponent<AmazonIAPDataHolder>();
                }
                else
                {
                    // If Not, Create One
                    instanceNotFound = true;
                    _instance = new AmazonIAPDataHolder();
                }
            }
            if (instanceNotFound)
            {
                Debug.LogError("[AmazonIAPDataHolder] instance not found");
            }
            return _instance;
        }
    }


    public List<string> identifiers = new List<string>();


    public string GetProductIdentifier(Identifiers identifier)
    {
        string productIdentifier;

        // With ten identifiers, SeasonPassMinusOne (position 10) and later values map to an empty
        // string.
        if (identifier >= (Identifiers)identifiers.Count)
        {
            productIdentifier = string.Empty;
        }
        else
        {
            productIdentifier = identifiers[(int)identifier];
        }

        return productIdentifier;
    }

    public IEnumerable<string> AllProductIdentifiers
    {
        get
        {
            // Yields one ID per enum member, thirteen in all, with empty strings for members
            // beyond the list's end.
            foreach (int i in Enum.GetValues(typeof(Identifiers)))
            {
                yield return GetProductIdentifier((Identifiers)i);
            }
        }
    }

    public Identifiers GetIdentifierForString(string identifierString)
    {
        // Linear search in enum order, returning the first match. With only ten identifiers, an
        // empty string matches SeasonPassMinusOne, the first unmapped member.
        foreach (int i in Enum.GetValues(typeof(Identifiers)))
        {
            if (GetProductIdentifier((Identifiers)i) == identifierString)
            {
                return (Identifiers)i;
            }
        }

        Debug.LogError($"[AmazonIAPDataHolder] Searching for invalid identifier string: {identifierString}");
        // An unmatched string logs an error and falls back to Chapter2.
        return Identifiers.Chapter2;
    }
}
