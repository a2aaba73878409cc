/*
 * Model detail levels valued 100 to 400; VeryLow and MediumHigh are hidden, and MediumHigh has no
 * localized name.
 */
using UnityEngine;

namespace Quality
{
public enum EModelDetail
{
    [Localized("QualityCategory88981200")]
    [Hidden]
    VeryLow = 100,
    [Localized("QualityCategory71080928")]
    Low = 200,
    [Localized("QualityCategory74726552")]
    Medium = 300,
    [Hidden]
    MediumHigh = 350,
    [Localized("QualityCategory75891280")]
    High = 400
}
}
