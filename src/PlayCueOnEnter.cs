using UnityEngine;

/// <summary>
/// This is the class to play a cue on state enter. It must be attached to the animator state
/// of a character.
/// </summary>
public class PlayCueOnEnter : StateMachineBehaviour
{
    #region Variables

    [SerializeField] private string cueName = null; //which cue to play

    #endregion

    #region State Machine Methods

    /// <summary>
    /// Does nothing when the animated object has no AnimatorCuePlayer. The same cueName is passed
    /// on exit so the cue started on enter can be stopped.
    /// </summary>
    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        AnimatorCuePlayer cuePlayer = animator.GetComponent<AnimatorCuePlayer>();
        if (cuePlayer != null)
        {
            cuePlayer.PlayStateCue(cueName);
        }
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        AnimatorCuePlayer cuePlayer = animator.GetComponent<AnimatorCuePlayer>();
        if (cuePlayer != null)
        {
            cuePlayer.StopStateCue(cueName);
        }
    }

    #endregion
}
