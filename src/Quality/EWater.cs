/*
 * Water quality levels valued 100 to 400, each with a localized name key; VeryLow is hidden.
 */
using UnityEngine;

namespace Quality
{
public enum EWater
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
}
}
