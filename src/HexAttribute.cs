/*
 * Parameterless marker attribute for fields; it stores no data itself.
 */
using UnityEngine;

public class HexAttribute : PropertyAttribute
{
	public HexAttribute()
	{
	}
}
