/*
 * Advances the legacy Animation component's clip by hand, with either realtime or scaled delta
 * time. Awake stops the clip, Start plays it if the component plays automatically, and Update
 * moves, clamps, loops or ends the current state.
 */
using UnityEngine;

/// <summary>
/// Plays a legacy animation that can be updated in realtime (rather than gameplay time).
/// </summary>
[RequireComponent( typeof( UnityEngine.Animation ) )]
public class RealtimeLegacyAnimation : MonoBehaviour 
{
  private AnimationState _currentAnimationState;
  private UnityEngine.Animation _legacyAnimator;
  
  [SerializeField]
  private bool _alwaysUseRealtime = false;
  
  [SerializeField]
  private bool _useRealtimeForFacetime = false;

  public bool AlwaysUseRealtime
  {
    get { return _alwaysUseRealtime; }
    set { _alwaysUseRealtime = value; }
  }

  public bool IsPlaying
  {
    get { return _currentAnimationState != null; }
  }
  
  void Awake()
  {
    _legacyAnimator = GetComponent<UnityEngine.Animation>();
    // Disables the clip's state so nothing plays before Start decides.
    StopAnimation();
  }
  
  void Start()
  {
    if( _legacyAnimator.playAutomatically )
    {
      PlayAnimation();
    }
  }
  
  public void PlayAnimation()
  {
    PlayAnimation( 0.0f );
  }

  private void PlayAnimation( float startTime )
  {
    if( _legacyAnimator.clip != null )
    {
      _currentAnimationState = _legacyAnimator[ _legacyAnimator.clip.name ];
      if( _currentAnimationState != null )
      {
        _currentAnimationState.time   = startTime;
        _currentAnimationState.weight = 1.0f;
        // Zero speed keeps the animation system from advancing the state itself, so only Update
        // moves its time.
        _currentAnimationState.speed  = 0.0f;
        _currentAnimationState.enabled = true;
      }
    }
  }
  
  public void StopAnimation()
  {
    if( _legacyAnimator.clip != null )
    {
      _currentAnimationState = _legacyAnimator[ _legacyAnimator.clip.name ];
      if( _currentAnimationState != null )
      {
        _currentAnimationState.enabled = false;
        _currentAnimationState = null;
      }
    }
  }
  
  void Update() 
  {
    if ( IsPlaying )
    {
      // Realtime applies when forced, or when the facetime flag is set during an active video
      // call; otherwise nothing advances while the time scale is zero.
      bool useRealtime = _alwaysUseRealtime || ( _useRealtimeForFacetime && VideoCallManager.CallActive );
      if ( useRealtime || Time.timeScale > 0.0f )
      {
        if ( _currentAnimationState.time < _currentAnimationState.length )
        {
          _currentAnimationState.time += useRealtime ? TimeManager.RealtimeDeltaTime : Time.deltaTime;
          
          // Overshoot is clamped to the clip end, so loops restart at zero: length 2, time 1.95,
          // delta 0.1 gives 2.05, clamped to 2, then PlayAnimation(2 % 2 = 0).
          if ( _currentAnimationState.normalizedTime > 1.0f )
          {
            _currentAnimationState.normalizedTime = 1.0f;
          }
        }
        else
        {
          WrapMode loopMode = _legacyAnimator[ _legacyAnimator.clip.name ].wrapMode;
          if( loopMode == WrapMode.Loop )
          {
            // force it around
            PlayAnimation( _currentAnimationState.time % _currentAnimationState.length );
          }
          else
          {
            // The state stays enabled, holding the final pose while IsPlaying turns false.
            _currentAnimationState = null;
          }
        }
      }
    }
  }
  
  public float GetTime()
  {
    float time = 0.0f;
    if( _currentAnimationState != null )
    {
      time = _currentAnimationState.time;
    }
    else
    {
      // When not playing, reports the clip state's stored time.
      if( _legacyAnimator.clip != null )
      {
          AnimationState animState = _legacyAnimator[ _legacyAnimator.clip.name ];
          time = animState == null ? 0.0f : animState.time;
      }
      else
      {
        time = 0.0f;
      }
    }
    
    return time;
  }
}
