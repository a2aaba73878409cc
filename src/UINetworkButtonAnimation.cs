/*
 * Replays the object's default Animation clip from time 0 each time the object is enabled. While
 * the game is paused it advances the clip by real-time delta, and at the end of the clip it
 * restarts if looping is set.
 */
using UnityEngine;

public class UINetworkButtonAnimation : MonoBehaviour
{
    private AnimationState currentAnimation;
    private Animation anim;

    [SerializeField]
    private bool looping;

    void Awake()
    {
        anim = GetComponent<Animation>();
    }

    void OnEnable()
    {
        PlayAnimation();
    }

    void PlayAnimation()
    {
        currentAnimation = anim[anim.clip.name];
        if (currentAnimation != null)
        {
            currentAnimation.time = 0;
            currentAnimation.enabled = true;
            currentAnimation.weight = 1;
        }
    }

    /// <summary>
    /// Time is only added manually while paused. When the clip's time reaches its length and
    /// looping is on, PlayAnimation rewinds it to 0.
    /// </summary>
    void Update()
    {
        if (currentAnimation.time < currentAnimation.length)
        {
            if ( TimeManager.IsGamePaused() )
            {
                currentAnimation.time += TimeManager.RealtimeDeltaTime;
            }
        }
        else if( looping )
        {
            PlayAnimation();
        }
    }
}
