/*
 * Outfit pieces as single bits, so several can be combined in one value.
 */
using System;
namespace Character
{
	[Flags]
	public enum OutfitIdentifier
	{
		ARC = 1 << 0,
		VISOR = 1 << 1,
		PEPPER_HALF = 1 << 2,
		GAS_MASK = 1 << 3
	}
}
