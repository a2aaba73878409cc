/*
 * Two animator state behaviours. The first counts a time-remaining parameter down from a
 * total-time parameter. The second shows a named prop through the animator's AnimatorProps on
 * entry and hides it on exit.
 */
using UnityEngine;
public class TimedState_SMB : StateMachineBehaviour
{
	[SerializeField] AnimatorIdentifierPair totalTimeParameter;
	[SerializeField] AnimatorIdentifierPair timeRemainingParameter;
	
	public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		// The countdown restarts from the full total each time the state is entered.
		animator.SetFloat(timeRemainingParameter.Hash, animator.GetFloat(totalTimeParameter.Hash));
	}
	
	/// <summary>
	/// Scaled frame time is subtracted on every update, and the value is not clamped, so it goes
	/// below zero if the state outlasts the total.
	/// </summary>
	public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		// Default min speed in animator is apparently 0.01, as compared to TimeScales.UnitySpecBoundaryTimeScale.
		// For that reason, calculate the time like this rather than relying on AnimatorState.normalizedTime.
		animator.SetFloat(timeRemainingParameter.Hash, animator.GetFloat(timeRemainingParameter.Hash) - Time.deltaTime);
	}
}

public class UseProp_SMB : StateMachineBehaviour
{
	[SerializeField]
#pragma warning disable 649 // value will be injected from inspector
	string propFromResources;
#pragma warning restore 649

	[SerializeField]
	bool activateOnEnter = true;
	
	public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		// When activateOnEnter is false, entry does nothing, but exit still deactivates the prop.
		if( activateOnEnter )
		{
			var animatorProps = animator.GetComponent<AnimatorProps>();
			if( animatorProps != null && !string.IsNullOrEmpty(propFromResources) )
			{
				animatorProps.ActivateProp(propFromResources);
			}
		}
	}
	
	public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		var animatorProps = animator.GetComponent<AnimatorProps>();
		if( animatorProps != null && !string.IsNullOrEmpty(propFromResources) )
		{
			animatorProps.DeactivateProp(propFromResources);
		}
	}
}
