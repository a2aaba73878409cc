using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The progression a character carries: its hacker level, the abilities it has unlocked
/// and the progression events it has triggered.
/// </summary>
public class ProgressionLoadoutMgr : MonoBehaviour
{
    [SerializeField]
    private int _hackerLevel;

    [SerializeField]
    private List<AbilityType> _unlockedAbilities = new List<AbilityType>();

    [SerializeField]
    private List<string> _triggeredProgressionEventIDs = new List<string>();

    public int HackerLevel
    {
        get { return _hackerLevel; }
    }

    public List<AbilityType> UnlockedAbilities
    {
        get { return _unlockedAbilities; }
    }

    public List<string> TriggeredProgressionEventIDs
    {
        get { return _triggeredProgressionEventIDs; }
    }
}
