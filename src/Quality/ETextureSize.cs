/*
 * Only two texture size levels, Low at 200 and High at 400.
 */
using UnityEngine;

namespace Quality
{
public enum ETextureSize
{
    [Localized("QualityCategory71080928")]
    Low         = 200,
    [Localized("QualityCategory75891280")]
    High        = 400,
};
}
