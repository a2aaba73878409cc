/*
 * Fades every member of a named group toward alpha 1 or 0 over the given time with NGUI's
 * TweenAlpha; groups and members are set in the inspector.
 */
using System;
using UnityEngine;

/// <summary>
/// Named groups of UI objects that fade in and out together.
/// </summary>
public class UIGroupToggle : MonoBehaviour
{
    [Serializable]
    public class Group
    {
        public string name;
        public GameObject[] members = new GameObject[0];
    }

    [SerializeField]
    private Group[] groups = new Group[0];

    public void FadeInGroup(string groupName, float time)
    {
        FadeGroup(groupName, time, 1f);
    }

    public void FadeOutGroup(string groupName, float time)
    {
        FadeGroup(groupName, time, 0f);
    }

    private void FadeGroup(string groupName, float time, float alpha)
    {
        // Only the first group with a matching name is faded; the return skips any later group
        // with the same name.
        for (int i = 0; i < groups.Length; ++i)
        {
            if (groups[i].name != groupName)
            {
                continue;
            }

            foreach (GameObject member in groups[i].members)
            {
                // Empty member slots are skipped.
                if (member != null)
                {
                    TweenAlpha.Begin(member, time, alpha);
                }
            }
            return;
        }

        // Reached only when no group matches, and then nothing fades.
        Debug.LogError(string.Format("[UIGroupToggle] No group named {0}", groupName), this);
    }
}
