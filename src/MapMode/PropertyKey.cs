/*
 * Short string keys naming the locked, discovered and restricted map properties.
 */
using UnityEngine;

namespace MapMode
{
	public static class PropertyKey
	{
		public const string Locked     = "Lck";
		public const string Discovered = "Dis";
		public const string Restricted = "Rst";
	}
}
