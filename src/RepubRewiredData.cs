/*
 * Global gamepad configuration asset, loaded by RewiredWrapper from Resources at
 * GamepadResources/GlobalConfiguration and exposed as Configuration. It holds the button graphics
 * map, the action name lists for hack widgets and level-up combos, and the button repeat timings
 * that RewiredExtensions reads.
 */
using UnityEngine;
using System.Collections.Generic;

public class RepubRewiredData : ScriptableObject
{
	[Tooltip("Data object mapping Rewired's element names to images of the appropriate buttons.")]
	public ButtonGraphicsMap buttonGraphics;

	[Tooltip("List of actions that should be assigned to camera hack widgets.")]
	public List<string> cameraHackActions;

	[Tooltip("List of actions that should be assigned to door hack widgets.")]
	public List<string> doorHackActions;

	[Tooltip("List of actions that should be assigned to hack widgets that don't match any specific category.")]
	public List<string> otherHackActions;

	[Tooltip("Special combination of actions that must be pressed at once to activate level up hacks. Separate with a '+'.")]
	public List<string> levelUpHackCombos;

	/// <summary>
	/// Compared against Rewired's button press time and RealTime.deltaTime, so both repeat
	/// intervals must use the same time unit.
	/// </summary>
	[Tooltip("For repeating buttons, the time interval before the first repeated press.")]
	public float buttonRepeatFirstInterval;

	[Tooltip("For repeating buttons, the time interval before all repeated presses after the first one.")]
	public float buttonRepeatInterval;
}
