using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Starts with secondList hidden and shows it in place of firstList when SwapModels runs. Null
/// entries are ignored.
/// </summary>
public class ObjectsSwapForAnim : MonoBehaviour
{
    [SerializeField]
    private List<GameObject> firstList;
    [SerializeField]
    private List<GameObject> secondList;

    void Awake()
    {
        // deactive all objects in second group, putting first group objects in 'active' state 
        // is responsibility of model's authors
        foreach (GameObject go in secondList)
        {
            if (go != null)
                go.SetActive(false);
        }
    }

    // This method has to be called from animation events exclusively
    private void SwapModels()
    {
        // firstList is hidden before secondList is shown.
        foreach (GameObject go in firstList)
        {
            if (go != null)
                go.SetActive(false);
        }
        foreach (GameObject go in secondList)
        {
            if (go != null)
                go.SetActive(true);
        }
    }
}
