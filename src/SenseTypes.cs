/*
 * Combinable sense flags; values go by bit, so Informed is 4, Touched 8.
 */
using System;

[Flags]
public enum SenseTypes
{
	None = 0,
	Seen = 1,
	Heard = 2,
	Touched = 8,
	Informed = 4,
}
