/*
 * A costume that, while worn, turns on the actor's MoveSpeedModMod and shows the runner UI.
 */
using UnityEngine;

public class AtheleteCostume : Costume
{
	/// <summary>
	/// Static, so every instance shares one UI; when null, only the actor flag changes.
	/// </summary>
	public static IRunnerUI UIInstance { get; set; }

	public override void Activate( Actor actor )
	{
		actor.MoveSpeedModMod = true;

		if( UIInstance != null)
		{
			UIInstance.enabled = true;
		}
	}

	public override void Deactivate( Actor actor )
	{
		actor.MoveSpeedModMod = false;

		if( UIInstance != null)
		{
			UIInstance.enabled = false;
		}
	}
}
