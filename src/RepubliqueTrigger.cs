using UnityEngine;

/// <summary>
/// This class employs a similar pattern to NarrativeTrigger but differs in that it may have
/// multiple event handlers attached to it as opposed to just one. This allows a trigger to fire
/// off multiple high level conditions that need to be respected during a playthrough.
/// </summary>
[DoNotSerializePublic]
public class RepubliqueTrigger : MonoBehaviour
{
    /********************
     * 	Delegates
     ********************/
    public delegate void OnTriggerEnterEventHandler( Collider other );

    /// <summary>
    /// Also passes the trigger, so one listener shared by several triggers can tell which one
    /// fired.
    /// </summary>
    public delegate void OnTriggerEnterEventHandlerWithTrigger( Collider other, RepubliqueTrigger trigger );

    /********************
     * 	Members
     ********************/
    
    [SerializeField]
    private Actor specificActor = null;
    
    /// <summary>
    /// This flag dictates whether the trigger can only activate a single time or whether
    /// it should activate repeatedly. This does not mean that the trigger will fire off multiple
    /// notifications during a movement, it simply allows the trigger to be entered multiple times
    /// if you were to attempt to walk in and out of the collider.
    /// </summary>
    [SerializeField]
    private bool repeatTrigger = false;
    
    /// <summary>
    /// A modifier that prevents the trigger from activating when actors' participation or
    /// physical accessibility is restricted
    /// </summary>
    [SerializeField]
    private bool blockedByStruggleOrEscort = false;
    [SerializeField]
    private bool blockedByPursuit = false;
    [Tooltip( "Warning: due to lack of hysteresis, numbers above 1 may decrease more rapidly than expected." )]
    [SerializeThis]
    [SerializeField]
    private int triggerCount = 1;
    [SerializeField]
    private bool modifyProgressionFirst = false;
    private ProgressionRestrictions _progressionRestrictions = null;
    [SerializeField]
    private ProgressionModifier _progressionModifier = null;
    
    /// <summary>
    /// Activate a dynamic event when the trigger collider is entered
    /// </summary>
    [SerializeField]
    private DynamicEvent[] activateOnTriggerActivation = null;

    /// <summary>
    /// Deactivate a dynamic event when the trigger collider is entered
    /// </summary>
    [SerializeField]
    private DynamicEvent[] deactivateOnTriggerActivation = null;

    [SerializeField]
    private bool detectNPC = true;

    [SerializeField]
    private bool detectHope = true;

    public event OnTriggerEnterEventHandler OnTriggerEnterEvent = null;
    public event OnTriggerEnterEventHandlerWithTrigger OnTriggerEnterEventWithTrigger = null;

    void Awake()
    {
      _progressionRestrictions = GetComponent<ProgressionRestrictions> ();
      if( _progressionRestrictions != null )
      {
        // Subscribed in Awake and removed in OnDestroy, so the restrictions component is told of
        // every firing while it also gates firing.
        OnTriggerEnterEvent += _progressionRestrictions.OnSatisfied;
      }
    }
    
    void OnDestroy()
    {
        if( _progressionRestrictions != null )
        {
          OnTriggerEnterEvent -= _progressionRestrictions.OnSatisfied;
        }
    }

    void Start()
    {
     
    }
    
    private bool IsHope( Collider other, ref Actor otherActor )
    {
      bool hope;
      if ( detectHope && other != null )
      {
        // otherActor is set even when the result is false; IsNPC may then overwrite it.
        otherActor = Actor.GetActorFromCollider( other, true );
        Actor player = Actor.GetPlayer();
        if ( player != null )
        {
          // Only the actor returned by Actor.GetPlayer counts; with no player nothing qualifies
          // here.
          hope = ( player == otherActor );
        }
        else
        {
          hope = false;
        }
      }
      else
      {
        hope = false;
      }
      
      return hope;
    }
    
    private bool IsNPC( Collider other, ref Actor otherActor )
    {
      bool npc;
      if ( detectNPC && other != null )
      {
        otherActor = Actor.GetActorFromCollider( other, true );

        if ( otherActor != null )
        {
          if ( specificActor != null )
          {
            // When set, only this actor counts, whether or not it is the player.
            npc = ( otherActor == specificActor );
          }
          else
          {
            npc = !( otherActor.IsPlayer() );
          }
        }
        else
        {
          // not an actor, assumed not an npc
          npc = false;
        }
      }
      else
      {
        npc = false;
      }
      
      return npc;
    }
    
    private bool CanStillBeTriggered()
    {
      // With repeatTrigger the count no longer blocks, even once it has gone to zero or below.
      return ( triggerCount > 0 || repeatTrigger );
    }
    
    /// <summary>
    /// Determine whether there's any restriction being tracked that blocks the activation
    /// of the trigger.
    /// </summary>
    /// <returns>True if all configured restrictions are satisfied and no restrictions
    /// are attempting to block the activation, otherwise false</returns>
    private bool AreRestrictionsSatisfied()
    {
        return ( _progressionRestrictions == null || _progressionRestrictions.IsSatisfied() );
    }

    /// <summary>
    /// Determine whether an actor is in a safe state from which it is safe to advance
    /// the narrative chain. NPC's can interact with other NPC's or the player so this
    /// must be checked to ensure that the player is not inappropriately locked out of
    /// its progress on account of this violation.
    /// </summary>
    /// <returns>True if the actor should be allowed to advance the story, otherwise false</returns>
    private bool AreContextBasedConditionsSatisfied(Actor contextActor)
    {
      bool conditionsSatisfied;
      if( blockedByStruggleOrEscort )
      {
        if( contextActor != null )
        {
          // Any of escort, capture struggle or incapacitation blocks the trigger.
          conditionsSatisfied = !contextActor.IsInEscortProcess() && !contextActor.IsInCaptureStruggle() && !contextActor.IsIncapacitated();
        }
        else
        {
          // global
          conditionsSatisfied = true;
        }
      }
      else 
      {
        conditionsSatisfied = true;
      }

      if ( conditionsSatisfied )
      {
        if( blockedByPursuit )
        {
          if ( contextActor != null )
          {
            // Blocked while any guard is trying to capture this actor.
            conditionsSatisfied = !Actor.CheckAnyGuardAttemptingCapture(contextActor.gameObject);
          }
          else 
          {
            // global
            conditionsSatisfied = true;
          }
        }
        else
        {
          conditionsSatisfied = true;
        }
      }
      
      return conditionsSatisfied;
    }

    /// <summary>
    /// This method allows an external clock, timer, or variable to externally activate the
    /// trigger after it has been set up
    /// </summary>
    public void ExternalTrigger( GameObject other )
    {
      // Skips the actor checks and the progression modifier, and listeners receive a null
      // collider.
      if ( CanStillBeTriggered() &&
          AreRestrictionsSatisfied() )
      {
        InternalTrigger( null );
      }
    }

    void OnTriggerEnter(Collider other)
    {
      // Unity still sends trigger messages to disabled scripts, so enabled is checked here.
      if (enabled && 
          CanStillBeTriggered())
      {
        // Filled by IsHope or IsNPC; when IsHope is true IsNPC is skipped and actor stays the
        // player.
        Actor actor = null;
        // this assumes that any enter event we receive will qualify as a valid entry on IsNPC/IsHope
        if ( IsHope(other, ref actor) || IsNPC(other, ref actor) )
        {
          if( AreContextBasedConditionsSatisfied( actor) &&
              AreRestrictionsSatisfied() )
          {
            // Modify runs on every qualifying entry, even when InternalTrigger only decrements the
            // count without firing.
            if ( modifyProgressionFirst &&
                _progressionModifier != null )
            {
              _progressionModifier.Modify();
            }
            
            InternalTrigger( other );

            // Otherwise it runs after listeners and dynamic events have already seen the entry.
            if ( !modifyProgressionFirst &&
                _progressionModifier != null )
            {
              _progressionModifier.Modify();
            }
          }
        }
      }
    }

    /// <summary>
    /// A helper that holds the actual instructions for operating the trigger
    /// without bypassing any other necessary checks (like ContextBasedConditions)
    /// </summary>
    /// <param name="other">The entering collider</param>
    private void InternalTrigger( Collider other )
    {
      // Example: with triggerCount 3 and no repeat, the first two entries only decrement, the
      // third fires, and the count of 0 then blocks further entries. With repeatTrigger every
      // entry fires and the count keeps falling below zero.
      if ( --triggerCount == 0 || repeatTrigger )
      {
        if ( OnTriggerEnterEvent != null )
        {
          OnTriggerEnterEvent( other );
        }

        if ( OnTriggerEnterEventWithTrigger != null )
        {
          OnTriggerEnterEventWithTrigger( other, this );
        }

        OnTriggerActivationDynamicEvents();
      }
    }
    
    private void OnTriggerActivationDynamicEvents()
    {
        int countEvents = 0;

        // Activations run before deactivations, so an event listed in both is started and then has
        // StopEvent called.
        if( activateOnTriggerActivation != null )
        {
            countEvents = activateOnTriggerActivation.Length;
            for( int i = 0; i < countEvents; ++i )
            {
                if( activateOnTriggerActivation[ i ] != null )
                  activateOnTriggerActivation[ i ].StartEvent();
            }
        }

        if( deactivateOnTriggerActivation != null )
        {
            countEvents = deactivateOnTriggerActivation.Length;
            for( int i = 0; i < countEvents; ++i )
            {
                if( deactivateOnTriggerActivation[ i ] != null )
                  deactivateOnTriggerActivation[ i ].StopEvent();
            }
        }
    }
}
