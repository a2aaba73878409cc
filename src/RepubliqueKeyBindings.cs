/*
 * A fixed table maps each action identifier to its keys, both a letter and an arrow for the four
 * movement actions, and lookups read it.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The keyboard keys bound to each action; an action with no binding has none.
/// </summary>
public static class RepubliqueKeyBindings
{
	private static readonly Dictionary<RepubliqueKeyBindingIdentifier, KeyCode[]> bindings = new Dictionary<RepubliqueKeyBindingIdentifier, KeyCode[]>
	{
		{ RepubliqueKeyBindingIdentifier.MOVEMENT_LEFT, new KeyCode[] { KeyCode.A, KeyCode.LeftArrow } },
		{ RepubliqueKeyBindingIdentifier.MOVEMENT_RIGHT, new KeyCode[] { KeyCode.D, KeyCode.RightArrow } },
		{ RepubliqueKeyBindingIdentifier.MOVEMENT_UP, new KeyCode[] { KeyCode.W, KeyCode.UpArrow } },
		{ RepubliqueKeyBindingIdentifier.MOVEMENT_DOWN, new KeyCode[] { KeyCode.S, KeyCode.DownArrow } }
	};

	public static KeyCode[] GetKeyCodes(RepubliqueKeyBindingIdentifier identifier)
	{
		KeyCode[] keyCodes;
		// An unbound action gets a new empty array, never null; a bound one gets the stored array
		// itself.
		return bindings.TryGetValue(identifier, out keyCodes) ? keyCodes : new KeyCode[0];
	}
}
