/*
 * Shadow quality levels from 100 to 500 in steps of 100, each with a localized name key; VeryLow
 * is hidden.
 */
using UnityEngine;

namespace Quality
{
public enum EShadows
{
    [Localized("QualityCategory88981200")]
    [Hidden]
    VeryLow     = 100,
    [Localized("QualityCategory71080928")]
    Low         = 200,
    [Localized("QualityCategory74726552")]
    Medium      = 300,
    [Localized("QualityCategory75891280")]
    High        = 400,
    [Localized("QualityCategory7256401")]
    VeryHigh    = 500,
}
}
