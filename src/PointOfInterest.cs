/*
 * Marks a spot in the scene that actors use, displace and hide in. Awake registers each instance
 * in a static list of all POIs, and in a passive-use list when both passive flag masks are
 * non-zero; OnDestroy removes it from both. OnUse values are mapped by GetPOI_State onto DISPLACED
 * or DEFAULT, which SetState turns into an audio cue and optional Animation playback. AddOneUse
 * and ReleaseOneUse count users and return the POI to DEFAULT when the last one leaves, unless it
 * has become sticky. Start acquires trigger references and a cue sheet, which OnDestroy releases
 * only if Start ran.
 */
using System.Collections.Generic;
using UnityEngine;

public class PointOfInterest : MonoBehaviour
{
    #region Enumerations

    public enum POI_State
    {
        /// <summary>
        /// DEFAULT is -1 and DISPLACED is 1, matching the sign of the values passed to OnUse. NONE
        /// marks the dead zone, which leaves the state unchanged.
        /// </summary>
        DEFAULT = -1,
        NONE = 0,
        DISPLACED = 1
    }


    public enum HidingSpot
    {
        None,
        Locker,
        Podium,
        Plants,
        Boxes,
        WaterCooler
    }
    
	[System.Flags]
	public enum PasiveUseMoodFlags
	{
		/// <summary>
		/// Each value is a distinct bit, so several moods can be combined and SatisfiesMood can
		/// test them as a subset.
		/// </summary>
		Passive = 0x0000001,
		Suspicious = 0x0000002,
		Agro = 0x0000004,
	}
	
	[System.Flags]
	public enum PasiveUseBehaviourFlags
	{
		Passive = 0x0000001,
		Searching = 0x0000002,
	}

    #endregion

    #region Fields

    /// <summary>
    /// Forced to zero in Start when oneShotAnimation is set.
    /// </summary>
    [SerializeField] private float duration = 15f;
    [SerializeField][Tooltip("OBSOLETE - use the animation id field instead.")] private AnimHashes.AnimationType animationType;
    [SerializeField] private InteractAnimIdSO animationIdentifier;
    [SerializeField] private bool oneShotAnimation;
    [SerializeField] private Animation animationObject;
    [SerializeField] private AnimationClip animationClipToDisplace;
    [SerializeField] private AnimationClip animationClipToDefault;
    [SerializeField] private float toDisplacedSpeed = 1f;
    [SerializeField] private float toDefaultSpeed = 1f;
    [SerializeField] private bool stickAfterCompletion;

    /// <summary>
    /// Set by CompleteUse when stickAfterCompletion is true and never cleared in this class. While
    /// it is set, ReleaseOneUse does not return the POI to DEFAULT.
    /// </summary>
    private bool stick;

    /// <summary>
    /// Looked up by clip name on animationObject in Start. They stay null when there is no
    /// Animation or no clip is assigned.
    /// </summary>
    private AnimationState animationStateToDisplace;
    private AnimationState animationStateToDefault;

    /// <summary>
    /// The last state handed to Play. GetEstimatedDisplacement reads its progress from this state.
    /// </summary>
    private AnimationState lastUsedAnimationState;

    private AINode aiNode;

    /// <summary>
    /// Set to DEFAULT in Start and changed afterwards only through SetState.
    /// </summary>
    private POI_State poiState;

    [SerializeField] private string dialogLabel;
    [SerializeField][EnumFlagsAttribute] private PasiveUseMoodFlags passiveMoods;
    /// <summary>
    /// ~0 sets every bit, so every behaviour is allowed by default. passiveMoods defaults to zero,
    /// which keeps the POI out of the passive-use list until a mood is chosen.
    /// </summary>
    [SerializeField][EnumFlagsAttribute] private PasiveUseBehaviourFlags passiveBehaviours = (PasiveUseBehaviourFlags)(~0);
    [SerializeField] [Tooltip("Spawned NPCs allowed to use this POI. To allow everyone, make size zero.")]
    private BaseNPCSpawner[] permittedSpawners;

    /// <summary>
    /// Counts the current users. Only an exact return to zero in ReleaseOneUse resets the POI, so
    /// calls to AddOneUse and ReleaseOneUse must be paired.
    /// </summary>
    private int countUse;
	
	#region Hiding Spot Vars.
    [SerializeField] private HidingSpot hidingSpotType;
    [SerializeField] private Transform matchTargetForHiding;
    
    /// <summary>
    /// Assigned from outside through ActorWithinHidingSpot and cleared in Start.
    /// </summary>
    private Actor actorWithinHidingSpot;
	
		#region Hiding Spot Cue System
        [SerializeField] private string hidingSpotCueSheet;
        [SerializeField] private string hidingSpotEnterCue;
        [SerializeField] private string hidingSpotExitCue;
        #endregion
	
	#endregion

    [SerializeField] private BioCam findHopeCamera;

    /// <summary>
    /// Bounds for the random value returned by GenerateCooldownTime.
    /// </summary>
    [SerializeField] private float minCooldownTime = 30f;
    [SerializeField] private float maxCooldownTime = 60f;

    private ItemContainer itemContainer;

    /// <summary>
    /// Lets OnDestroy release only what Start acquired, in case the object is destroyed before
    /// Start runs.
    /// </summary>
    private bool hasRunStart = false;

    [Tooltip("Trigger volumes to pull character in.")]
    [SerializeField] private List<CharacterDetectionTrigger> poiTriggers;

    #endregion

    #region Properties

    /// <summary>
    /// Both lists stay null until the first POI runs Awake.
    /// </summary>
    public static List<PointOfInterest> AllPointsOfInterests { get { return allPointsOfInterests; } }
	public static List<PointOfInterest> PassiveUsePointOfInterests { get { return passiveUsePointOfInterests; } }

    public string DialogLabel { get { return dialogLabel; } }
    public float Duration { get { return duration; } }

    public HidingSpot HidingSpotType { get { return hidingSpotType; } }
    public Transform MatchTargetForHidingSpot { get { return matchTargetForHiding; } }

    public ItemContainer ItemContainer { get { return itemContainer; } }

    public BioCam FindHopeCamera { get { return findHopeCamera; } }

    public Actor ActorWithinHidingSpot { get { return actorWithinHidingSpot; } set { actorWithinHidingSpot = value; } }

	/// <summary>
	/// A single object could be used for multiple purposes eg hiding spots and item containers.
	/// </summary>
    public bool IsHidingSpot { get { return (hidingSpotType != HidingSpot.None); } }
    public bool IsItemContainer { get { return itemContainer != null; } }

    public bool BlocksFindHopeRaycasts { get { return hidingSpotType == HidingSpot.Podium || hidingSpotType == HidingSpot.WaterCooler; } }

    #endregion

    #region Unity Callbacks

    private void Awake()
    {
        if (allPointsOfInterests == null)
        {
            allPointsOfInterests = new List<PointOfInterest>();
        }

        allPointsOfInterests.Add(this);
		
		if (passiveUsePointOfInterests == null)
        {
            passiveUsePointOfInterests = new List<PointOfInterest>();
        }

		// The check runs only once, so later changes to either flag field do not move the POI
		// between lists.
		if (AllowsPassiveUse()) //Protected against bad data here because this method ensures that the two relevant fields are non-zero
		{
			passiveUsePointOfInterests.Add(this) ;
		}

        itemContainer = GetComponent<ItemContainer>();
        aiNode = GetComponent<AINode>();

        hasRunStart = false;
    }

    private void Start()
    {
        actorWithinHidingSpot = null;
        poiState = POI_State.DEFAULT;
        countUse = 0;

        if (oneShotAnimation)
            duration = 0f;

        if (animationObject != null)
        {
            animationStateToDisplace = animationClipToDisplace != null ? animationObject[animationClipToDisplace.name] : null;
            animationStateToDefault = animationClipToDefault != null ? animationObject[animationClipToDefault.name] : null;
        }

        // Paired with the call passing false in OnDestroy.
        CharacterDetectionTrigger.AddRefToTriggers(ref poiTriggers, true);

        // The matching ReleaseCueSheet runs in OnDestroy, guarded by hasRunStart.
        CueSheetManager.RequestCueSheet(hidingSpotCueSheet);
		
		hasRunStart = true;
    }

    /// <summary>
    /// For example, OnUse(0.5f) maps to DISPLACED and does nothing if the POI is already displaced,
    /// so calling it every frame replays no cue. OnUse(0f) maps to NONE and is ignored.
    /// </summary>
    public void OnUse(float poiUseStateValue)
    {
        POI_State state = GetPOI_State(poiUseStateValue);

        if (state != POI_State.NONE)
        {
            if (poiState != state)
            {
                SetState(state);
            }
        }
    }

    private void SetState(POI_State useState)
    {
        this.poiState = useState;
        // Any state other than DISPLACED, which through OnUse can only be DEFAULT, plays the exit
        // cue.
        string cueName = poiState == POI_State.DISPLACED ? hidingSpotEnterCue : hidingSpotExitCue;
        // The cue plays whether or not an Animation is assigned.
        AudioCuePlayer.PlayAudioCue(hidingSpotCueSheet, cueName, this.transform.position, AudioCuePlayer.PlaySpeedMatch.MatchPause);

        if (animationObject != null)
        {
            SetState_Animation();
        }
    }

    private void SetState_Animation()
    {
        if (poiState == POI_State.DISPLACED)
        {
            if (animationStateToDisplace != null)
            {
                animationStateToDisplace.speed = toDisplacedSpeed;
                animationObject.Play(animationStateToDisplace.clip.name);
                lastUsedAnimationState = animationStateToDisplace;
            }
        }
        else if (poiState == POI_State.DEFAULT)
        {
            if (animationStateToDefault != null)
            {
                animationStateToDefault.speed = toDefaultSpeed;
                animationObject.Play(animationStateToDefault.clip.name);
                lastUsedAnimationState = animationStateToDefault;
            }
            else if (animationStateToDisplace != null)
            {
                // just play backwards the displace animation.
                if (animationStateToDisplace.time <= 0)
                {
                    // A clip sitting at its start is moved to its end, so the negative speed has
                    // the whole clip to run back through.
                    animationStateToDisplace.time = animationStateToDisplace.length;
                }

                // With no default clip, the displace clip is played in reverse at the default
                // speed.
                animationStateToDisplace.speed = -toDefaultSpeed;
                animationObject.Play(animationStateToDisplace.clip.name);
                lastUsedAnimationState = animationStateToDisplace;
            }
        }
    }

    /// <summary>
    /// Gives displacement as 0 to 1. With the displace clip at normalizedTime 0.25 the result is
    /// 0.25, and with the default clip at 0.25 it is 0.75. When the displace clip plays in reverse,
    /// its falling normalizedTime is returned directly.
    /// </summary>
    public float GetEstimatedDisplacement()
    {
        float ret;

        if (lastUsedAnimationState == null)
        {
            ret = 0f;
        }
        else if (lastUsedAnimationState == animationStateToDisplace)
        {
            ret = lastUsedAnimationState.normalizedTime;
        }
        else if (lastUsedAnimationState == animationStateToDefault)
        {
            ret = 1f - lastUsedAnimationState.normalizedTime;
        }
        else
        {
            ret = 0f;
        }

        return ret;
    }

    public bool IsReservedForEngagement()
    {
        // Returns false when the object has no AINode.
        return aiNode != null ? aiNode.IsReservedForEngagement() : false;
    }

    public bool IsReservedForEngagementWithinDistance(float minimumDistance)
    {

        return aiNode != null ? aiNode.IsReservedForEngagementWithinDistance(minimumDistance) : false;
    }

    public void AddOneUse()
    {
        countUse++;
    }

    public void ReleaseOneUse()
    {
        countUse--;

        // OnUse(-1f) maps to DEFAULT, so the last user leaving restores the POI unless it is
        // sticky.
        if (countUse == 0 && !stick)
        {
            OnUse(-1f);
        }
    }

    public void CompleteUse()
    {
        // The |= keeps stick true once any completion has set it.
        stick |= stickAfterCompletion;
    }

    private void OnDestroy()
    {
        allPointsOfInterests.Remove(this);
        passiveUsePointOfInterests.Remove(this);

        if (hasRunStart)
        {
            CharacterDetectionTrigger.AddRefToTriggers(ref poiTriggers, false);

            CueSheetManager.ReleaseCueSheet(hidingSpotCueSheet);
        }
    }

    #endregion

    #region Public Methods

    /// <summary>
    /// Please do NOT use this.  If your POI performs an animation, set the Animation ID.
    ///  If your POI doesn't perform an animation, leave the Animation ID blank.
    /// </summary>
    public AnimHashes.AnimationType GetLegacyAnimType()
    {
        return animationType;
    }

    public IInteractAnimId GetAnimationId()
    {
        IInteractAnimId returnVal;

        if (animationIdentifier != null)
        {
            returnVal = animationIdentifier;
        }
        else
        {
            // Falls back to converting the obsolete animationType field when no identifier is
            // assigned.
            returnVal = InteractAnimConverter.Convert(animationType);
        }

        return returnVal;
    }

    public POI_State GetPOI_State(float poiStateValue)
    {
        POI_State ret;

        // The comparisons are strict, so 0.05 and -0.05 both give NONE.
        if (poiStateValue > 0.05f)
        {
            ret = POI_State.DISPLACED;
        }
        else if (poiStateValue < -0.05f)
        {
            ret = POI_State.DEFAULT;
        }
        else
        {
            ret = POI_State.NONE;
        }

        return ret;
    }
	
	public bool SatisfiesMood(PasiveUseMoodFlags moods, PasiveUseBehaviourFlags behaviours)
	{
		// Every requested flag must be allowed. For example, requesting Passive|Suspicious (3)
		// against Passive (1) gives 3 & 1 = 1, which is not 3, so the result is false. Requesting
		// no flags always passes.
		return (int)moods == ((int)moods & (int)passiveMoods) &&
		 	   (int)behaviours == ((int)behaviours & (int)passiveBehaviours);
	}

    public bool IsActorInRange(Actor actor)
    {
        // A POI with no triggers is never in range, because the trigger check returns false.
        return IsActorPermitted(actor) && IsActorInPOITriggers(actor);
    }

    public float GenerateCooldownTime()
    {
        // With the default fields the value falls between 30 and 60.
        return Random.Range(minCooldownTime, maxCooldownTime);
    }

    #endregion
	
	#region Private Methods
	
	private static List<PointOfInterest> allPointsOfInterests;
	private static List<PointOfInterest> passiveUsePointOfInterests;
	
	private bool AllowsPassiveUse()
	{
		return passiveBehaviours != 0 && passiveMoods != 0;
	}

    private bool IsActorPermitted(Actor actor)
    {
        bool permitted;

        if (permittedSpawners != null && permittedSpawners.Length > 0)
        {
            var spawnerComponent = actor.GetComponent<BaseNPCSpawner>();
            // An actor without a BaseNPCSpawner passes even when the list is non-empty.
            permitted = spawnerComponent == null || CamoArrayUtil.Contains(permittedSpawners, spawnerComponent);
        }
        else
        {
            permitted = true;
        }

        return permitted;
    }

    /// <summary>
    /// We need this method because a character might be in several triggers at the same time and we don't want to clog or unclog POI just because we have entered another trigger
    /// </summary>
    private bool IsActorInPOITriggers(Actor actor)
    {
        // Stays false for a null or empty trigger list.
        bool contains = false;

        if (poiTriggers != null && poiTriggers.Count > 0)
        {
            contains = false;
            // The loop stops at the first trigger that contains the actor.
            for (int i = 0; i < poiTriggers.Count && !contains; ++i)
            {
                CharacterDetectionTrigger detectionTrigger = poiTriggers[i];
                // Triggers on inactive objects are skipped.
                if (detectionTrigger != null && detectionTrigger.gameObject.activeInHierarchy)
                {
                    contains |= detectionTrigger.ContainsActor(actor);
                }
            }
        }

        return contains;
    }

    #endregion
}
