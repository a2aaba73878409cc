/*
 * Vertical sync modes valued 0, 1 and 2, each with a localized label.
 */
using UnityEngine;

namespace Quality
{
public enum EVSync
{
    [Localized("QualityCategory23602596")]
    DontSync = 0,
    [Localized("QualityCategory24106804")]
    Sync = 1,
    [Localized("1/2 Rate")]
    HalfRate = 2
}
}
