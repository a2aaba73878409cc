/*
 * Tracks how aware one actor is of each object its sensors report. Each object has a float rating,
 * mapped to None, Low, Med or High through hysteresis thresholds. UpdateTargetAwareness raises
 * ratings for touched or seen targets and decays them otherwise. OnSoundHeard, hooked to the
 * sensors by SetSensors, adds capped impulses. A rating at or below Mathf.Epsilon deletes its
 * record, so a missing record means None, and UpdatePreviousTargetAwareness snapshots each level
 * for the increase checks.
 */
using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// Per-target record holding the raw rating, the level derived from it, the level at the last
/// snapshot, and the highest level reached while this record exists.
/// </summary>
public class TargetAwarenessRating {
	private float		rating;
	private AwarenessLevel	currentAwarenessLevel;
	private AwarenessLevel	previousAwarenessLevel;
	private AwarenessLevel	highestAwarenessLevel;
	private Vector3		lastIncreasePosition;
	private SenseTypes	sensed;

	public TargetAwarenessRating( float ratingVal, AwarenessMgr context ) {
		rating = ratingVal;
		previousAwarenessLevel = AwarenessLevel.None;
		// A new record is classified as coming from None, so only the enter thresholds apply.
		currentAwarenessLevel = context.CalculateNewAwarenessLevel( ratingVal, previousAwarenessLevel );
		highestAwarenessLevel = currentAwarenessLevel;
	}

	public AwarenessLevel HighestAwarenessLevel {
		get { return highestAwarenessLevel; }
	}

	public Vector3 LastIncreasePosition {
		get { return lastIncreasePosition; }
		set { lastIncreasePosition = value; }
	}

	public SenseTypes Sensed {
		get { return sensed; }
		set { sensed = value; }
	}

	public void SetRating( float ratingVal, AwarenessMgr context ) {
		rating = ratingVal;
		currentAwarenessLevel = context.CalculateNewAwarenessLevel( ratingVal, currentAwarenessLevel );
		// HighestAwarenessLevel only rises; it resets only when the record is removed and created
		// again.
		highestAwarenessLevel = Max( highestAwarenessLevel, currentAwarenessLevel );
	}

	public void UpdatePreviousRating() { previousAwarenessLevel = currentAwarenessLevel; }

	/// <summary>
	/// Both checks compare against the level saved by UpdatePreviousRating, so they keep reporting
	/// a change until the next snapshot.
	/// </summary>
	public bool HasAwarenessLevelIncreased() { return currentAwarenessLevel > previousAwarenessLevel; }

	public bool HasAwarenessJustReachedHigh() {
		return ( currentAwarenessLevel == AwarenessLevel.High ) && ( previousAwarenessLevel < AwarenessLevel.High );
	}

	private static AwarenessLevel Max( AwarenessLevel l1, AwarenessLevel l2 ) {
		return ( l1 > l2 ) ? l1 : l2;
	}

	public float Rating { get { return rating; } }
	public AwarenessLevel CurrentAwarenessLevel { get { return currentAwarenessLevel; } }
	public AwarenessLevel PreviousAwarenessLevel { get { return previousAwarenessLevel; } }
}


public class AwarenessMgr : MonoBehaviour {
	private Actor			_owner;
	private Sensors			sensors;
	private Dictionary<GameObject, TargetAwarenessRating> targetRatings;
	[SerializeField]
	private bool soundCanReachHighTreshold = false;
	/// <summary>
	/// Each level has an enter threshold and a lower exit threshold. A level is entered at its
	/// enter value and kept until the rating falls below its exit value, which stops the level
	/// flickering at one boundary.
	/// </summary>
	[SerializeField]
	private float			lowRatingExitThreshold                  =  2.0f;
	[SerializeField]
	private float			lowRatingEnterThreshold                 =  5.0f;
	[SerializeField]
	private float			medRatingExitThreshold                  = 15.0f;
	[SerializeField]
	private float			medRatingEnterThreshold                 = 25.0f;
	[SerializeField]
	private float			highRatingExitThreshold                 = 40.0f;
	[SerializeField]
	private float			highRatingEnterThreshold                = 48.0f;
	/// <summary>
	/// Upper bound for ratings; touch sets the rating straight to it.
	/// </summary>
	[SerializeField]
	private float			maxRating                               = 60.0f;
	[SerializeField]
	private float			visionIncreaseRate                      = 50.0f;
	[SerializeField]
	private float			decayRate                               = 15.0f;
	[SerializeField]
	private float			soundImpulseLoudnessMultiplier          =  0.1f;
	[SerializeField]
	private float			coverCompleteMod                        =  0.1f;
	[SerializeField]
	private float			coverMod                                =  0.5f;
	[SerializeField]
	private float			crouchMod                               =  0.7f;
	/// <summary>
	/// These curves are sampled at distance divided by sight distance, so 0 is at the sensors and 1
	/// is at the sight limit. The default rate curves fall from 1 to 0, and the default cap curves
	/// stay at 1.
	/// </summary>
	[SerializeField]
	private AnimationCurve	rateBasedOnDistance                     =
		new AnimationCurve( new Keyframe( 0f, 1f, 0f, 0f ), new Keyframe( 1f, 0f, 0f, 0f ) );
	[SerializeField]
	private AnimationCurve	rateBasedOnDistanceDisguised			=
		new AnimationCurve( new Keyframe( 0f, 1f, 0f, 0f ), new Keyframe( 1f, 0f, 0f, 0f ) );
	[SerializeField]
	private AnimationCurve	maxRatingBasedOnDistance                =
		new AnimationCurve( new Keyframe( 0f, 1f, 0f, 0f ) );
	[SerializeField]
	private AnimationCurve	maxRatingbasedOnDistanceDisguised		=
		new AnimationCurve( new Keyframe( 0f, 1f, 0f, 0f ) );

	/// <summary>
	/// Seconds after the owner was stolen from during which touch does not raise awareness.
	/// </summary>
	[SerializeField]
	private float _lootedCooldownTime = 1.0f;

	#region Properties
	public Actor Owner {
		get { return _owner; }
		set { _owner = value; }
	}

	public float MaxRating {
		get { return maxRating; }
	}
	#endregion

	void Awake() {
		targetRatings = new Dictionary<GameObject, TargetAwarenessRating>();
	}

	/// <summary>
	/// Overwrites only the thresholds, max rating, vision rate and decay rate. Sound, cover, crouch
	/// and curve settings keep their serialized values.
	/// </summary>
	public void ConfigureGuard( GuardConfig config ) {
		lowRatingExitThreshold  = config.LowRatingExitThreshold;
		lowRatingEnterThreshold = config.LowRatingEnterThreshold;
		medRatingExitThreshold  = config.MedRatingExitThreshold;
		medRatingEnterThreshold = config.MedRatingEnterThreshold;
		highRatingExitThreshold = config.HighRatingExitThreshold;
		highRatingEnterThreshold= config.HighRatingEnterThreshold;
		maxRating               = config.MaxRating;
		visionIncreaseRate      = config.VisionIncreaseRate;
		decayRate	            = config.DecayRate;
	}

	void OnSpawned() {
		// clear our records in case we are being recycled
		if(targetRatings != null) {
			targetRatings.Clear();
		}
	}

	/// <summary>
	/// Routes the new sensors' heard-sound callback to OnSoundHeard; passing null detaches the
	/// callback from the previous sensors.
	/// </summary>
	public void SetSensors( Sensors s ) {
		if( sensors != s ) {
			if( s != null ) {
				s.heardSoundDelegate = OnSoundHeard;
			} else if ( sensors != null ) {
				sensors.heardSoundDelegate = null;
			}
			sensors = s;
		}
	}

	public TargetAwarenessRating GetTargetAwarenessRating( GameObject target ) {
		TargetAwarenessRating rating;
		if( !targetRatings.TryGetValue( target, out rating ) ) {
			rating = null;
		}
		return rating;
	}

	public void SetTargetAwarenessRating( GameObject target, float rating ) {
		SetTargetAwarenessRating( target, rating, SenseTypes.None );
	}

	/// <summary>
	/// A rating at or below Mathf.Epsilon deletes the record instead of storing it. A rating equal
	/// to or above the stored one moves LastIncreasePosition. Sense flags are OR-ed in and never
	/// cleared while the record lives.
	/// </summary>
	public void SetTargetAwarenessRating( GameObject target, float rating, SenseTypes senseType ) {
		TargetAwarenessRating targetRating = GetTargetAwarenessRating( target );
		if( targetRating != null ) {
			if( rating > Mathf.Epsilon ) {
				if( rating >= targetRating.Rating ) {
					targetRating.LastIncreasePosition = target.transform.position;
				}
				targetRating.SetRating( rating, this );
				targetRating.Sensed |= senseType;
			} else {
				targetRatings.Remove( target );
			}
		} else if( rating > Mathf.Epsilon ) {
			targetRating = new TargetAwarenessRating( rating, this );
			targetRatings.Add( target, targetRating );
			targetRating.LastIncreasePosition = target.transform.position;
			targetRating.Sensed |= senseType;
		}
	}

	public void AddToTargetAwarenessRating( GameObject target, float ratingAddition ) {
		AddToTargetAwarenessRating( target, ratingAddition, Mathf.Infinity );
	}

	public void AddToTargetAwarenessRating( GameObject target, float ratingAddition, float max ) {
		AddToTargetAwarenessRating( target, ratingAddition, max, SenseTypes.None );
	}

	public void AddToTargetAwarenessRating( GameObject target, float ratingAddition, SenseTypes senseType ) {
		AddToTargetAwarenessRating( target, ratingAddition, Mathf.Infinity, senseType );
	}

	/// <summary>
	/// Negative additions are ignored, so this only ever raises a rating, clamped to the smaller of
	/// maxRating and max. An addition of zero on an unknown target still creates a record at rating
	/// 0. An existing record's LastIncreasePosition is not moved here.
	/// </summary>
	public void AddToTargetAwarenessRating( GameObject target, float ratingAddition, float max, SenseTypes senseType ) {
		TargetAwarenessRating targetRating = GetTargetAwarenessRating( target );
		if( ratingAddition >= 0.0f ) {
			if( targetRating != null ) {
				float rating = Mathf.Clamp( targetRating.Rating + ratingAddition, 0.0f, Mathf.Min( maxRating, max ) );
				targetRating.SetRating( rating, this );
			} else {
				targetRating = new TargetAwarenessRating( Mathf.Clamp( ratingAddition, 0.0f, Mathf.Min( maxRating, max ) ), this );
				targetRatings.Add( target, targetRating );
				targetRating.LastIncreasePosition = target.transform.position;
			}
			targetRating.Sensed |= senseType;
		}
	}

	public AwarenessLevel GetObjectAwarenessLevel( GameObject target ) {
		AwarenessLevel awarenessLevel;
		TargetAwarenessRating rating = GetTargetAwarenessRating( target );
		if( rating != null ) {
			awarenessLevel = rating.CurrentAwarenessLevel;
		} else {
			awarenessLevel = AwarenessLevel.None;
		}
		return awarenessLevel;
	}

	/// <summary>
	/// Example with the default thresholds: from None, a rating of 20 gives Low, since it is at
	/// least 5 and below 25. From Low, a rating of 3 stays Low because the Low floor drops to the
	/// exit value 2. From High, 42 stays High, being at least 40, but from Med the same 42 gives
	/// Med because High still needs 48. The added Epsilon means a rating exactly at an exit value
	/// drops a level from Low or Med, but not from High.
	/// </summary>
	public AwarenessLevel CalculateNewAwarenessLevel( float rating, AwarenessLevel currentLevel ) {
		AwarenessLevel awarenessLevel;
		float low;
		float med;
		float high;
		if( currentLevel == AwarenessLevel.None ) {
			low = lowRatingEnterThreshold;
			med = medRatingEnterThreshold;
			high = highRatingEnterThreshold;
		} else if( currentLevel == AwarenessLevel.Low ) {
			low = lowRatingExitThreshold + Mathf.Epsilon;
			med = medRatingEnterThreshold;
			high = highRatingEnterThreshold;
		} else if( currentLevel == AwarenessLevel.Med ) {
			low = lowRatingExitThreshold + Mathf.Epsilon;
			med = medRatingExitThreshold + Mathf.Epsilon;
			high = highRatingEnterThreshold;
		} else {
			low = lowRatingExitThreshold;
			med = medRatingExitThreshold;
			high = highRatingExitThreshold;
		}
		// Check for hysteresis
		if( rating >= high ) {
			awarenessLevel = AwarenessLevel.High;
		} else if( rating >= med ) {
			awarenessLevel = AwarenessLevel.Med;
		} else if( rating >= low ) {
			awarenessLevel = AwarenessLevel.Low;
		} else {
			awarenessLevel = AwarenessLevel.None;
		}
		return awarenessLevel;
	}

	public bool HasTargetAwarenessLevelJustReachedHigh( GameObject target ) {
		TargetAwarenessRating targetRating = GetTargetAwarenessRating( target );
		return ( targetRating != null ) && targetRating.HasAwarenessJustReachedHigh();
	}

	public void OnSoundHeard( GameObject target, float loudness ) {
		if( loudness > Mathf.Epsilon ) {
			float awarenessIncreaseModifier;

			if( GlobalThreatLevelManager.Instance != null ) {
				awarenessIncreaseModifier = GlobalThreatLevelManager.Instance.GetAwarenessIncreaseModifier();
			} else {
				awarenessIncreaseModifier = 1.0f;
			}
			// Example: a loudness of 100 with modifier 1 adds 10 rating and flags the target as
			// Heard.
			AddToTargetAwarenessRating( target, loudness * soundImpulseLoudnessMultiplier
				* awarenessIncreaseModifier, GetSoundAwarenessCap(target), SenseTypes.Heard );
		}
	}

	//Prevent situation where guard sees weapon shot at him/player hits something near AND that noise raising guard to 4th threat level back and sees the player attack that guard/AI
	private float GetSoundAwarenessCap(GameObject target) {
		float awarenessCap;

		// Sound may raise the rating to maxRating only in three cases: when configured to, when
		// the global threat level is SEVERE or above, or when this target has already reached
		// High. Otherwise it stops at the high enter threshold, 48 by default.
		if (soundCanReachHighTreshold) {
			awarenessCap = maxRating;
		} else if (GlobalThreatLevelManager.Instance != null && GlobalThreatLevelManager.Instance.CurrentThreatLevel >= GlobalThreatLevel.SEVERE) {
			awarenessCap = maxRating;
		} else {
			var targetRating = GetTargetAwarenessRating( target );
			if( targetRating != null && targetRating.HighestAwarenessLevel >= AwarenessLevel.High ) {
				awarenessCap = maxRating;
			} else {
				awarenessCap = highRatingEnterThreshold;
			}
		}

		return awarenessCap;

	}

	public void UpdateTargetAwareness() {
		float awarenessIncreaseModifier;
		float awarenessDecayModifier;

		if( GlobalThreatLevelManager.Instance != null ) {
			awarenessIncreaseModifier = GlobalThreatLevelManager.Instance.GetAwarenessIncreaseModifier();
			awarenessDecayModifier = GlobalThreatLevelManager.Instance.GetAwarenessDecayModifier();
		} else {
			awarenessIncreaseModifier = awarenessDecayModifier = 1.0f;
		}

		// The list is walked backwards so that RemoveAt on a destroyed object does not skip the
		// next entry.
		List<Sensors.CachedObjectComponents> cachedObjectComponents = sensors.GetObjectsDetected();

		// go over and update all the ratings.
		for( int i = cachedObjectComponents.Count - 1; i >= 0; --i ) {
			GameObject target = cachedObjectComponents[i].gameObject;
			if( target == null ) {
				// remove this target.
				cachedObjectComponents.RemoveAt( i );
			} else {
				Actor targetActor = cachedObjectComponents[i].actor;
				if( targetActor == null || targetActor == _owner ) {
					continue;
				}

				if( targetActor.WasPartiallyDisabledForVignette() ) {
					// A zero rating removes the record.
					SetTargetAwarenessRating( target, 0.0f );
					continue;
				}

				// With no elapsed time, ratings are neither raised nor decayed this frame.
				if( Time.deltaTime <= 0.0f ) {
					// We are stuck for some reason. skip it.
					continue;
				}

				float currentRating;
				TargetAwarenessRating targetRating = GetTargetAwarenessRating( target );
				if( targetRating != null ) {
					currentRating = targetRating.Rating;
				} else {
					currentRating = 0.0f;
				}

				// Intersecting counts as touch and is checked before sight. A touch blocked by
				// active stealing or the looted cooldown leaves the rating unchanged this frame,
				// with no increase and no decay.
				bool visible = sensors.IsIntersectingCharacter(targetActor);
				if (visible) {
					if (targetActor.StealingStatus != EStealingStatus.ACTIVELY_STEALING && ((Time.time - _owner.LastTimeStoleFrom) > _lootedCooldownTime)) {
						//Check: Owner will not trigger Touch perception when targeted actor has recently been looted
						// Instantly bring awareness to 100% if the character is just "touched", as opposed to being seen:
						SetTargetAwarenessRating(target, maxRating, SenseTypes.Touched);
					}
				} else {
					visible = sensors.IsTargetVisible(target);
					if( visible ) {
						// Consider the fact that when in cover paritally or the player gets seen there's no need for as much awarenesss increase as when being out in the open.
						float rateScaler = 1.0f;
						// When the dot product of the sensors' forward and the cover normal is
						// above 0.7, the rate is scaled by 0.1. Other cover scales it by 0.5, and
						// crouching outside cover by 0.7.
						if( targetActor.CoverStatus == CoverStatus.InCover ) {
							var coverStatus = Vector3.Dot( sensors.transform.forward, targetActor.GetCoverNormal() );
							rateScaler *= ( coverStatus > 0.7f ) ? coverCompleteMod : coverMod;
						} else {
							rateScaler *= ( targetActor.IsGamepadCrouched ) ? crouchMod : 1.0f;
						}

						// Calculate the rate we should go down or up based on the distance away.
						AnimationCurve rateBasedOnDistanceCurve;
						AnimationCurve maxRatingbasedOnDistanceCurve;
						// A target that counts as disguised is rated with the separate disguised
						// curves.
						if( IsDisguisedToUs( targetActor ) ) {
							maxRatingbasedOnDistanceCurve = maxRatingbasedOnDistanceDisguised;
							rateBasedOnDistanceCurve = rateBasedOnDistanceDisguised;
						} else {
							maxRatingbasedOnDistanceCurve = maxRatingBasedOnDistance;
							rateBasedOnDistanceCurve = rateBasedOnDistance;
						}

						float maxRating = this.maxRating;
						Vector3 toTarget = target.transform.position - sensors.transform.position;
						float distance = toTarget.magnitude;
						float sightDistance = sensors.SightDistance;
						// Factor in the distance away the Target is
						float rateBasedOnDist = Mathf.Max( rateBasedOnDistanceCurve.Evaluate( Mathf.InverseLerp( 0.0f, sightDistance, distance ) ), 0.0f );
						rateScaler *= rateBasedOnDist;

						if( maxRatingbasedOnDistanceCurve != null ) {
							maxRating *= Mathf.Clamp01( maxRatingbasedOnDistanceCurve.Evaluate( Mathf.InverseLerp( 0.0f, sightDistance, distance ) ) );
						}

						// The distance cap never lowers an existing rating; it only limits further
						// growth.
						maxRating = Mathf.Max( maxRating, currentRating );

						float rate = visionIncreaseRate * rateScaler * awarenessIncreaseModifier;
						float deltaRating = rate * Time.deltaTime;
						float rating = Mathf.Min( maxRating, currentRating + deltaRating );

						SetTargetAwarenessRating( target, rating, SenseTypes.Seen );

					} else {
						//decay
						float rate = decayRate * awarenessDecayModifier;
						float deltaRating = rate * Time.deltaTime;

						float rating = Mathf.Max( 0.0f, currentRating - deltaRating );

						// No sense flag is added, and LastIncreasePosition keeps the spot where
						// the rating last rose.
						SetTargetAwarenessRating( target, rating );
					}
				}
			}
		}
	}

	/// <summary>
	/// Disguise only holds while this record has never reached High and the target does nothing
	/// suspicious. Once High is reached, the disguised curves stop applying until the record is
	/// removed.
	/// </summary>
	public bool IsDisguisedToUs( Actor targetActor ) {
		if( targetActor.Disguised ) {
			TargetAwarenessRating rating = GetTargetAwarenessRating( targetActor.gameObject );
			if(
				( rating == null ||
					rating.HighestAwarenessLevel < AwarenessLevel.High )
				&& !IsTargetSuspicious( targetActor ) )
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Crouching, attacking, hiding, pickpocketing, placing a mine, a capture struggle or running
	/// each counts as suspicious.
	/// </summary>
	private bool IsTargetSuspicious( Actor targetActor ) {
		if ( targetActor.IsGamepadCrouched 
			|| targetActor.IsPlayingAttackAnimation() 
			|| targetActor.IsInteractingWithHidingSpotForHiding()) 
		{
			return true;
		}

		if (targetActor.IsPlayingAnimationTag(AnimHashes.pickpocket) 
			|| targetActor.IsPlayingAnimationTag(AnimHashes.placeMine)){
			return true;
		} 

        if( targetActor.IsInCaptureStruggle() ) {
			return true;
		} 

		if( targetActor.IsGamepadRunning ) {
			return true;
		}

		return false;
	}

	/// <summary>
	/// Copies each current level into the previous level. After this call,
	/// HasAwarenessLevelIncreased and the just-reached-High checks return false until a level
	/// changes again.
	/// </summary>
	public void UpdatePreviousTargetAwareness() {
		Dictionary<GameObject, TargetAwarenessRating>.Enumerator iter = targetRatings.GetEnumerator();
		while( iter.MoveNext() ) {
			iter.Current.Value.UpdatePreviousRating();
		}
	}
}
