using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The progression a character carries: its hacker level and the abilities it has unlocked.
/// </summary>
public class ProgressionLoadoutMgr : MonoBehaviour
{
    [SerializeField]
    private int _hackerLevel;

    [SerializeField]
    private List<AbilityType> _unlockedAbilities = new List<AbilityType>();

    public int HackerLevel
    {
        get { return _hackerLevel; }
    }

    public List<AbilityType> UnlockedAbilities
    {
        get { return _unlockedAbilities; }
    }
}
