/*
 * Shader detail levels from 100 to 300; VeryLow is hidden and has no localized name.
 */
using UnityEngine;

namespace Quality
{
public enum EShaderDetail
{
    [Hidden]
	VeryLow = 100,
    [Localized("QualityCategory71080928")]
	Low = 200,
	[Localized("QualityCategory75891280")]
	Medium = 300
}
}
