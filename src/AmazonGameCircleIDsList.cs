/*
 * Holds the configured GameCircle achievement and leaderboard IDs, loaded from a prefab in
 * Resources, and maps indices or enum values to them. AmazonGameCircleBridge reads it through the
 * static instance property when it unlocks achievements and submits scores.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class AmazonGameCircleIDsList : MonoBehaviour
{
    public enum LeaderboardNames
    {
        CompletionTime,
        Ep2CompletionTime,
        Ep3CompletionTime,
        Ep4CompletionTime,
        Ep5CompletionTime
    }

    static AmazonGameCircleIDsList _instance;
    static bool instanceNotFound;

    public static AmazonGameCircleIDsList instance
    {
        get
        {
            // Loaded lazily on first access. When the prefab is missing, an empty instance with
            // empty lists is created and an error is logged on this and every later access.
            if (_instance == null)
            {
                // Look For Asset
                GameObject _asset = Resources.Load("AmazonGameCircleFeatures/AmazonGameCircleDataHolder") as GameObject;

                // If Found, We're Done
                if (_asset != null)
                {
                    _instance = _asset.GetComponent<AmazonGameCircleIDsList>();
                }
                else
                {
                    // If Not, Create One
                    _instance = new AmazonGameCircleIDsList();
                    instanceNotFound = true;
                }
            }
            if (instanceNotFound)
            {
                Debug.LogError("[AmazonGameCircleIDsList] instance not found");
            }
            return _instance;
        }
    }


    public List<string> achievementIDs = new List<string>();
    public List<string> leaderboardIDs = new List<string>();

    public string getAchievementID(int achievementIndex)
    {
        string achievementID;

        // An index past the end returns an empty string, which makes UnlockAchievement skip the
        // call: with three IDs, index 3 gives "".
        if (achievementIndex >= achievementIDs.Count)
        {
            achievementID = string.Empty;
        }
        else
        {
            achievementID = achievementIDs[achievementIndex];
        }

        return achievementID;
    }

    public string getLeaderboardID(LeaderboardNames leaderboardName)
    {
        string leaderboardID;

        // The enum value is compared by position against the list length: with two IDs,
        // Ep3CompletionTime (position 2) gives an empty string.
        if (leaderboardName >= (LeaderboardNames)leaderboardIDs.Count)
        {
            leaderboardID = string.Empty;
        }
        else
        {
            leaderboardID = leaderboardIDs[(int)leaderboardName];
        }

        return leaderboardID;
    }
}
