/*
 * Gives an owning actor its perception of nearby objects by sight, sound and touch. Objects
 * entering the trigger volume go into a within-range list. When the owner is aware of all points
 * of interest, a collider carrying a PointOfInterest goes straight into the detected list. Trigger
 * exits are queued and applied in FixedUpdate. On throttled Update frames, each within-range
 * object is promoted to detected when it is visible, a perceptible distraction, heard, or touching
 * the owner's hull. Between those frames only hearing is tested. Promotion and removal also update
 * influencers, record when each actor became known, and notify the owner.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Sensors : MonoBehaviour
{
	/// <summary>
	/// Squared top-down distance, 1.75 squared. A target inside the close sight range is tested
	/// against the close cone only when it is nearer than this; otherwise the normal cone is used.
	/// </summary>
	private const float maxDistanceToUseCloseFovSqr = 3.0625f;

	private const float automaticInformTime = 0.15f;

	private const float updateDelay = 0.2f;

	private const float updateStaggerInterval = 0.0333333351f;

	/// <summary>
	/// Static, so every Sensors instance shares one value. It is passed by ref to both the
	/// UpdateThrottler constructor and CanUpdate.
	/// </summary>
	private static float updateStaggerAssignValue;

	/// <summary>
	/// Cleared and rebuilt on each throttled Update pass. Between passes it still holds the
	/// previous pass's result.
	/// </summary>
	private List<GameObject> currentlyVisibleObjects;

	/// <summary>
	/// Objects inside the trigger that are not yet perceived. TryToAddObjectToSensorsList never
	/// adds an object that is already here or already in objectsDetected.
	/// </summary>
	private List<Sensors.CachedObjectComponents>
		objectsWithinRange;

	/// <summary>
	/// Objects the owner is aware of. An actor entry here pairs with a timesBecameAwareOfActors
	/// entry, and an entry with an Influencer pairs with a registration on influencee.
	/// </summary>
	private List<Sensors.CachedObjectComponents> objectsDetected;

	private Dictionary<Actor, float> timesBecameAwareOfActors;

	/// <summary>
	/// Per-frame cache of hull intersection results, keyed by the other character's collider.
	/// LateUpdate clears it, so each collider is computed at most once per frame.
	/// </summary>
	private Dictionary<Collider, bool> characterIntersectionResults;

	/// <summary>
	/// SetFieldOfView stores half of the full angle here, for example 90 becomes 45, because the
	/// cone tests measure angles from forward.
	/// </summary>
	private float normalHorizontalConeAngle; //!< angle of normal field of view, in degrees

	/// <summary>
	/// Recomputed only by SetFieldOfView. Assigning HorizontalSightAngle directly leaves the sine
	/// at its earlier value.
	/// </summary>
	private float normalHorizontalConeSin;

	private float normalVerticalConeAngle; //!< angle of normal field of view, in degrees

	private float normalVerticalConeSin;

	private float normalSightDistance;

	/// <summary>
	/// Kept equal to normalSightDistance squared by the SightDistance setter.
	/// </summary>
	private float normalSightDistanceSqr;

	private float closeHorizontalConeAngle; //!< angle of close field of view, in degrees

	private float closeHorizontalConeSin;

	private float closeVerticalConeAngle; //!< angle of close field of view, in degrees

	private float closeVerticalConeSin;

	private float closeSightDistance;

	/// <summary>
	/// Margin passed to the hull intersection test, so hulls within this gap of each other count as
	/// touching.
	/// </summary>
	private readonly float extraTouchDistance = 0.1f;

	/// <summary>
	/// Stored squared so hearing checks compare squared distances. MaximumHearingDistance converts
	/// in both directions.
	/// </summary>
	private float maximumHearingDistanceSqr;

	private Actor owner; //!< Actor this sensors module belongs to

	private Influencee influencee;

	private bool debugBlinded;

	/// <summary>
	/// Colliders whose trigger exit was reported but not yet applied. A new OnTriggerEnter for the
	/// same collider takes it back out.
	/// </summary>
	private List<Collider> exitQueue;

	private UpdateThrottler updateThrottler;

	/// <summary>
	/// A sound must exceed this both before and after distance attenuation for the target to count
	/// as heard.
	/// </summary>
	private float minimumLoudnessToHearSound = 30f;

	/// <summary>
	/// Invoked from HeardTargetActor with the attenuated intensity whenever the raw intensity
	/// passes the threshold. This happens even if the attenuated value then falls below it.
	/// </summary>
	public Sensors.HeardSoundDelegate heardSoundDelegate;

	public event Action<float> OnNormalHorizontalConeAngleChanged;

	public event Action<float> OnNormalVerticalConeAngleChanged;

	public event Action<float> OnSightDistanceChanged;

	public List<UnityEngine.GameObject> CurrentlyVisibleObjects
	{
		get { return this.currentlyVisibleObjects; }
	}

	public List<Sensors.CachedObjectComponents> ObjectsWithinRange
	{
		get { return this.objectsWithinRange; }
	}

	public Actor Owner
	{
		get { return this.owner; }
		set { this.owner = value; }
	}

	public float SightDistance
	{
		get { return this.normalSightDistance; }
		set
		{
			// Caps the distance at the radius of this object's SphereCollider. For example, radius
			// 10 and value 15 store 10. Without that component, no cap applies.
			SphereCollider component = this.GetComponent<SphereCollider>();
			if (component != null)
			{
				if (value > component.radius)
				{
					value = component.radius;
				}
			}
			// The squared cache and the change event update only when the new value differs beyond
			// MathAux.Approx, so repeating the same value raises no event.
			if (!MathAux.Approx(this.normalSightDistance, value))
			{
				this.normalSightDistance = value;
				this.normalSightDistanceSqr = this.normalSightDistance * this.normalSightDistance;
				if (this.OnSightDistanceChanged != null)
				{
					this.OnSightDistanceChanged(this.normalSightDistance);
				}
			}
		}
	}

	public float CloseSightDistance
	{
		get { return this.closeSightDistance; }
		set { this.closeSightDistance = value; }
	}

	public float SightDistanceSqr
	{
		get { return this.normalSightDistanceSqr; }
	}

	public float HorizontalSightAngle
	{
		get { return this.normalHorizontalConeAngle; }

		set
		{
			if (!MathAux.Approx(this.normalHorizontalConeAngle, value))
			{
				this.normalHorizontalConeAngle = value;
				if (this.OnNormalHorizontalConeAngleChanged != null)
				{
					this.OnNormalHorizontalConeAngleChanged(this.normalHorizontalConeAngle);
				}
			}
		}
	}

	public float VerticalSightAngle
	{
		get { return this.normalVerticalConeAngle; }
		set
		{
			if (!MathAux.Approx(this.normalVerticalConeAngle, value))
			{
				this.normalVerticalConeAngle = value;
				if (this.OnNormalVerticalConeAngleChanged != null)
				{
					this.OnNormalVerticalConeAngleChanged(this.normalVerticalConeAngle);
				}
			}
		}
	}

	public float MaximumHearingDistance
	{
		get { return Mathf.Sqrt(this.maximumHearingDistanceSqr); }
		set { this.maximumHearingDistanceSqr = value * value; }
	}

	/// <summary>
	/// Takes full angles, stores half-angles through the property setters so change events fire,
	/// and then refreshes the sines from the stored half-angles.
	/// </summary>
	public void SetFieldOfView(float horizontalFOV, float verticalFOV)
	{
		this.HorizontalSightAngle = horizontalFOV * 0.5f;
		this.VerticalSightAngle = verticalFOV * 0.5f;
		this.normalHorizontalConeSin = Mathf.Sin(this.normalHorizontalConeAngle * Mathf.Deg2Rad);
		this.normalVerticalConeSin = Mathf.Sin(this.normalVerticalConeAngle * Mathf.Deg2Rad);
	}

	/// <summary>
	/// Same halving and sine caching as SetFieldOfView, for the close cone, without raising events.
	/// </summary>
	private void SetCloseFieldOfView(float closeHorizontalFOV, float closeVerticalFOV)
	{
		this.closeHorizontalConeAngle = closeHorizontalFOV * 0.5f;
		this.closeVerticalConeAngle = closeVerticalFOV * 0.5f;
		this.closeHorizontalConeSin = Mathf.Sin(this.closeHorizontalConeAngle * Mathf.Deg2Rad);
		this.closeVerticalConeSin = Mathf.Sin(this.closeVerticalConeAngle * Mathf.Deg2Rad);
	}

	public void SetFieldOfViews
		(float horizontalFOV,
			float verticalFOV,
			float closeHorizontalFOV,
			float closeVerticalFOV)
	{
		this.SetFieldOfView(horizontalFOV, verticalFOV);
		this.SetCloseFieldOfView(closeHorizontalFOV, closeVerticalFOV);
	}

	/// <summary>
	/// Every sight test uses this transform's position and forward as the eye, so rotating it
	/// redirects all cones.
	/// </summary>
	public void SetForward(Vector3 newEyesForward)
	{
		base.transform.rotation = Quaternion.LookRotation(newEyesForward, Vector3.up);
	}

	private void Awake()
	{
		this.objectsWithinRange = new List<Sensors.CachedObjectComponents>(32);
		this.exitQueue = new List<Collider>(32);
		this.objectsDetected = new List<Sensors.CachedObjectComponents>(32);
		this.currentlyVisibleObjects = new List<UnityEngine.GameObject>(16);
		this.timesBecameAwareOfActors = new Dictionary<Actor, float>(7);
		this.characterIntersectionResults = new Dictionary<Collider, bool>(7);
		// The shared static stagger value is passed by ref so the throttler can read and advance
		// it for all instances.
		this.updateThrottler = new UpdateThrottler(updateDelay, updateStaggerInterval, ref updateStaggerAssignValue);
	}

	/// <summary>
	/// Empties every list so a respawned instance keeps nothing from its previous life. Removing
	/// the handler before registering keeps this call and Init from adding it twice.
	/// </summary>
	private void OnSpawned()
	{
		this.objectsWithinRange.Clear();
		this.objectsDetected.Clear();
		this.timesBecameAwareOfActors.Clear();
		this.characterIntersectionResults.Clear();
		this.currentlyVisibleObjects.Clear();
		Blackboard.RemoveFromDespawnDelegate(this.OnGameObjectDespawned);
		Blackboard.RegisterForDespawnDelegate(this.OnGameObjectDespawned);
	}

	private void OnDespawned()
	{
		// Unregisters the callback that OnSpawned and Init register; the next OnSpawned
		// registers it again.
		Blackboard.RemoveFromDespawnDelegate(this.OnGameObjectDespawned);
	}

	/// <summary>
	/// Drops the object directly from every list, matching entries by GameObject, without calling
	/// RemoveFromDetectedList. So no influencer removal or awareness-rating reset happens on this
	/// path.
	/// </summary>
	private void OnGameObjectDespawned(UnityEngine.GameObject despawned)
	{
		this.objectsWithinRange.Remove(despawned);
		this.objectsDetected.Remove(despawned);
		this.currentlyVisibleObjects.Remove(despawned);

		Actor actor = despawned.GetComponent<Actor>();
		if (actor != null)
		{
			this.timesBecameAwareOfActors.Remove(actor);
			this.characterIntersectionResults.Remove(actor.GetHullCollider());
		}
	}

	private void Start()
	{
		this.Init();
	}

	private void Init()
	{
		// Requires a parent transform; the Influencee is read from the parent, not from this
		// object.
		this.influencee = base.transform.parent.GetComponent<Influencee>();
		Blackboard.RemoveFromDespawnDelegate(this.OnGameObjectDespawned);
		Blackboard.RegisterForDespawnDelegate(this.OnGameObjectDespawned);
	}

	/// <summary>
	/// Cancels any queued exit for this collider first, so an exit followed by an enter within one
	/// physics step leaves the object listed. A collider on an actor layer stands for its owning
	/// actor's GameObject, and the owner's own colliders are skipped.
	/// </summary>
	private void OnTriggerEnter(Collider other)
	{
		this.exitQueue.Remove(other);
		UnityEngine.GameObject gameObjectToBeUsedInSensorsList = other.gameObject;
		bool isActorCollider = RepubliqueCollision.IsGameObjectOnLayer(gameObjectToBeUsedInSensorsList, RepubliqueCollision.ActorLayers);
		if (isActorCollider)
		{
			if (TryGetActorParent(other, ref gameObjectToBeUsedInSensorsList))
			{
				this.TryToAddObjectToSensorsList(gameObjectToBeUsedInSensorsList, other);
			}
		}
		else
		{
			this.TryToAddObjectToSensorsList(gameObjectToBeUsedInSensorsList, other);
		}
	}

	private void TryToAddObjectToSensorsList(UnityEngine.GameObject gameObjectToBeUsedInSensorsList, Collider other)
	{
		// With AwareOfAllPointsOfInterest set, a point of interest skips the sight and sound tests
		// and is detected at once.
		if (this.owner.AwareOfAllPointsOfInterest && other.GetComponent<PointOfInterest>() != null)
		{
			if (!this.objectsDetected.Contains(gameObjectToBeUsedInSensorsList))
			{
				this.AddToDetectedList(other.gameObject);
			}
		}
		else if (!this.objectsDetected.Contains(gameObjectToBeUsedInSensorsList) && !this.objectsWithinRange.Contains(gameObjectToBeUsedInSensorsList))
		{
			this.objectsWithinRange.Add(new Sensors.CachedObjectComponents(gameObjectToBeUsedInSensorsList));
		}
	}

	/// <summary>
	/// Returns false when the collider has no actor or belongs to the owner. In that case the ref
	/// argument is left unchanged.
	/// </summary>
	private bool TryGetActorParent(Collider other, ref UnityEngine.GameObject gameObjectToBeUsedInSensorsList)
	{
		bool foundValidParent;
		Actor parent = Actor.GetActorFromCollider(other, true);
		if ((parent != null) && (parent != owner))
		{
			foundValidParent = true;
			gameObjectToBeUsedInSensorsList = parent.gameObject;
		}
		else
		{
			foundValidParent = false;
		}
		return foundValidParent;
	}

	private void OnTriggerExit(Collider other)
	{
		// Exits are deferred to FixedUpdate, and a collider already queued is not added again.
		if (!this.exitQueue.Contains(other))
		{
			this.exitQueue.Add(other);
		}
	}

	private void FixedUpdate()
	{
		// Applies every exit queued since the previous physics step, then empties the queue for
		// the next one.
		for (int i = 0; i < this.exitQueue.Count; i++)
		{
			this.InternalColliderExit(this.exitQueue[i]);
		}
		this.exitQueue.Clear();
	}

	private void InternalColliderExit(Collider other)
	{
		// A destroyed collider compares equal to null under Unity's equality. That case goes to
		// RemoveFromDetectedList(null), whose list removal matches the first detected entry whose
		// GameObject also compares equal to null.
		if (other != null)
		{
			UnityEngine.GameObject gameObjectToBeUsedInSensorsList = other.gameObject;
			bool isActorCollider = RepubliqueCollision.IsGameObjectOnLayer(gameObjectToBeUsedInSensorsList, RepubliqueCollision.ActorLayers);
			if(isActorCollider)
			{
				if(TryGetActorParent(other, ref gameObjectToBeUsedInSensorsList))
				{
					TryRemoveFromSensorsLists(gameObjectToBeUsedInSensorsList);
				}
			}
			else
			{
				TryRemoveFromSensorsLists(gameObjectToBeUsedInSensorsList);
			}
		}
		else
		{
			this.RemoveFromDetectedList(null);
		}
	}

	/// <summary>
	/// The within-range list is tried first. Only when the object is absent there does removal go
	/// through RemoveFromDetectedList, which also undoes influencer and awareness state.
	/// </summary>
	private void TryRemoveFromSensorsLists(UnityEngine.GameObject gameObjectToBeUsedInSensorsList)
	{
		if (!this.objectsWithinRange.Remove(gameObjectToBeUsedInSensorsList))
		{
			this.RemoveFromDetectedList(gameObjectToBeUsedInSensorsList);
		}
	}

	private void Update()
	{
		// Full pass on throttled frames: visibility plus promotion. On the frames in between, only
		// hearing runs.
		if (this.updateThrottler.CanUpdate(Time.deltaTime, ref updateStaggerAssignValue))
		{
			this.currentlyVisibleObjects.Clear();
			// Reverse loop so RemoveAt on a destroyed entry does not skip the next one.
			for (int i = this.objectsDetected.Count - 1; i >= 0; i--)
			{
				Sensors.CachedObjectComponents sensedObject = this.objectsDetected[i];
				UnityEngine.GameObject sensedGameObject = sensedObject.gameObject;
				if (sensedGameObject != null)
				{
					if (this.IsTargetVisible(sensedObject))
					{
						this.currentlyVisibleObjects.Add(sensedGameObject);
					}
					Actor sensedActor = sensedObject.actor;
					if (sensedActor != null)
					{
						// Hearing runs for detected actors too, only so heardSoundDelegate keeps
						// receiving their sounds; the result is ignored.
						this.HeardTargetActor(sensedActor);
					}
				}
				else
				{
					this.objectsDetected.RemoveAt(i);
				}
			}
			for (int i = this.objectsWithinRange.Count - 1; i >= 0; i--)
			{
				Sensors.CachedObjectComponents cacheObj = this.objectsWithinRange[i];
				UnityEngine.GameObject targetGameObject = cacheObj.gameObject;
				if (targetGameObject != null)
				{
					bool readyToTransferToDetectedList;
					// Promotion order is sight, then distraction perceptibility, then sound or
					// touch. A visible target is promoted without consulting the others.
					if (this.IsTargetVisible(cacheObj))
					{
						readyToTransferToDetectedList = true;
						this.currentlyVisibleObjects.Add(targetGameObject);
					}
					else
					{
						Distraction distraction = cacheObj.distraction;
						Actor targetActor = cacheObj.actor;
						if (distraction != null)
						{
							readyToTransferToDetectedList = owner.IsDistractionPerceptable(distraction);
						}
						else if (targetActor != null)
						{
							// The || short-circuits, so the hull intersection is computed only
							// when the actor was not heard.
							readyToTransferToDetectedList = this.HeardTargetActor(targetActor) ||
													IsIntersectingCharacter(cacheObj.actor);
						}
						else
						{
							readyToTransferToDetectedList = false;
						}
					}
					if (readyToTransferToDetectedList)
					{
						this.objectsWithinRange.RemoveAt(i);
						this.AddToDetectedList(targetGameObject);
					}
				}
				else
				{
					this.objectsWithinRange.RemoveAt(i);
				}
			}
		}
		else
		{
			// Between throttled passes currentlyVisibleObjects is left as it was. Only sound can
			// promote within-range actors here.
			for(int i = objectsDetected.Count - 1; i >= 0; i--)
			{
				Actor targetActor = objectsDetected[i].actor;
				if(targetActor != null)
				{
					HeardTargetActor(targetActor);
				}
			}
			for(int i = objectsWithinRange.Count - 1; i >= 0; i--)
			{
				Actor targetActor = objectsWithinRange[i].actor;
				if(targetActor != null && HeardTargetActor(targetActor))
				{
					objectsWithinRange.RemoveAt(i);
					AddToDetectedList(targetActor.gameObject);
				}
			}
		}
	}

	private void LateUpdate()
	{
		// Runs after every Update, so cached intersections never outlive the frame they were
		// computed in.
		this.characterIntersectionResults.Clear();
	}

	/// <summary>
	/// Worked example with threshold 30: intensity 50, rolloff 2 to 10, distance 6.
	/// ScaleSoundLoudnessByDistance gives 37.5, which is above 30, so the target is heard. At
	/// distance 9 the result is 50 × (1 − 49/64) ≈ 11.7, which is not heard.
	/// </summary>
	private bool HeardTargetActor(Actor targetActor)
	{
		bool heardTarget;
		AudibleFeed audibleFeed = targetActor.GetAudibleFeed();
		if(audibleFeed != null)
		{
			float initialSoundIntensity = audibleFeed.GetCurrentIntensity();
			if(initialSoundIntensity > this.minimumLoudnessToHearSound)
			{
				float intensityScaledByDistanceToSound = this.ScaleSoundLoudnessByDistance(initialSoundIntensity, targetActor.transform.position, audibleFeed.GetCurrentMinDistance(), audibleFeed.GetCurrentMaxDistance());
				if(heardSoundDelegate != null)
				{
					heardSoundDelegate(targetActor.gameObject, intensityScaledByDistanceToSound);
				}
				heardTarget = intensityScaledByDistanceToSound > minimumLoudnessToHearSound;
			}
			else
			{
				heardTarget = false;
			}
		}
		else
		{
			heardTarget = false;
		}
		return heardTarget;
	}

	/// <summary>
	/// Full intensity inside the min distance. Between min and max it falls quadratically: I × (1 −
	/// ((d − min)/(max − min))²). The result is zero at or beyond max or beyond the hearing limit.
	/// When min is not below max, it becomes a hard cutoff at min. When both are near zero, the
	/// result is always zero.
	/// </summary>
	private float ScaleSoundLoudnessByDistance(float soundIntensity, Vector3 soundPosition, float minRolloffDistance, float maxRolloffDistance)
	{
		float intensity;
		if(minRolloffDistance < maxRolloffDistance)
		{
			float sqrDistance = (soundPosition - transform.position).sqrMagnitude;
			if(sqrDistance < maximumHearingDistanceSqr)
			{
				if(sqrDistance < maxRolloffDistance * maxRolloffDistance)
				{
					if(sqrDistance > minRolloffDistance * minRolloffDistance)
					{
						float distance = Mathf.Sqrt(sqrDistance);
						float distanceBeyondMin = distance - minRolloffDistance;
						float initialSqrDistance = distanceBeyondMin * distanceBeyondMin;
						float rolloffRange = maxRolloffDistance - minRolloffDistance;
						float sqrInitialSoundIntensity = rolloffRange * rolloffRange;
						intensity = soundIntensity * (1f - initialSqrDistance / sqrInitialSoundIntensity);
					}
					else
					{
						intensity = soundIntensity;
					}
				}
				else
				{
					intensity = 0f;
				}
			}
			else
			{
				intensity = 0f;
			}
		}
		else if(minRolloffDistance > Mathf.Epsilon)
		{
			float soundSqrDistance = (soundPosition - transform.position).sqrMagnitude;
			if(soundSqrDistance < maximumHearingDistanceSqr)
			{
				if(soundSqrDistance < minRolloffDistance * minRolloffDistance)
				{
					intensity = soundIntensity;
				}
				else
				{
					intensity = 0f;
				}
			}
			else
			{
				intensity = 0f;
			}
		}
		else
		{
			intensity = 0f;
		}
		return intensity;
	}

	public List<Sensors.CachedObjectComponents> GetObjectsDetected()
	{
		return this.objectsDetected;
	}

	/// <summary>
	/// Checks only the detected list; an object merely within range returns false.
	/// </summary>
	public bool IsAwareOf(UnityEngine.GameObject objectToTest)
	{
		return objectsDetected.Contains(objectToTest);
	}

	/// <summary>
	/// Example: aware since Time.time 10, now 12, maxTime 3 gives 2 ≤ 3, so true. An actor that is
	/// not detected always yields false.
	/// </summary>
	public bool BecameAwareOfActorRecently(Actor actor, float maxTime)
	{
		bool becameAwareOfActorRecently;
		float timeBecameAwareOfActor;
		if (IsAwareOfActor(actor, out timeBecameAwareOfActor))
		{
			becameAwareOfActorRecently = (Time.time - timeBecameAwareOfActor) <= maxTime;
		}
		else
		{
			becameAwareOfActorRecently = false;
		}
		return becameAwareOfActorRecently;
	}

	public bool IsAwareOfActor(Actor actor, out float timeBecameAwareOf)
	{
		return timesBecameAwareOfActors.TryGetValue(actor, out timeBecameAwareOf);
	}

	public bool IsIntersectingCharacter(Actor otherActor)
	{
		Character.ColliderData otherCharacterHull = Character.ColliderData.GetFrom(otherActor.gameObject);
		return IsIntersectingCharacter(otherCharacterHull);
	}

	public bool IsIntersectingCharacter(Collider otherHullCollider)
	{
		Character.ColliderData otherCharacterHull = Character.ColliderData.GetFrom(otherHullCollider);
		return IsIntersectingCharacter(otherCharacterHull);
	}

	/// <summary>
	/// Missing or disabled hulls count as not intersecting, and that false is cached for the rest
	/// of the frame like any other result.
	/// </summary>
	public bool IsIntersectingCharacter(Character.ColliderData otherCharacterHull)
	{
		bool isIntersecting;
		Collider otherCollider = otherCharacterHull.GetCollider();
		if(!characterIntersectionResults.TryGetValue(otherCollider, out isIntersecting))
		{
			Character.ColliderData ownerHull = owner.ColliderData;
			if((ownerHull != null) && (otherCharacterHull != null))
			{
				if(ownerHull.Enabled && otherCharacterHull.Enabled)
				{
					isIntersecting = Character.ColliderData.Intersects(ownerHull, otherCharacterHull, extraTouchDistance);
				}
				else
				{
					isIntersecting = false;
				}
			}
			else
			{
				isIntersecting = false;
			}
			characterIntersectionResults.Add(otherCollider, isIntersecting);
		}
		return isIntersecting;
	}

	/// <summary>
	/// Reads the last pass's visible list and does not trace any ray. Its result can be up to one
	/// throttle interval old.
	/// </summary>
	public bool IsTargetVisible(UnityEngine.GameObject target)
	{
		bool objectIsVisible = false;
		if(currentlyVisibleObjects != null && currentlyVisibleObjects.Count > 0)
		{
			objectIsVisible = currentlyVisibleObjects.Contains(target);
		}
		return objectIsVisible;
	}

	private bool IsTargetVisible(Sensors.CachedObjectComponents target)
	{
		// NaN is only a placeholder. CanSeeTarget writes the distance only when it sees the
		// target, and this caller discards it.
		float ignoreValue = float.NaN;
		return IsTargetVisible(target, ref ignoreValue);
	}

	/// <summary>
	/// Three stages, cheapest first: the pivot's squared distance, then the field-of-view cone,
	/// then a linecast. The linecast skips its own range test because the range was checked here.
	/// </summary>
	private bool IsTargetVisible(Sensors.CachedObjectComponents target, ref float distanceToTargetSqr)
	{
		bool targetIsVisible = false;
		float objectDistanceFromEyesSqr = Vector3.SqrMagnitude(target.transform.position - transform.position);
		if(objectDistanceFromEyesSqr < normalSightDistanceSqr)
		{
			if(IsTargetWithinFieldOfView(target))
			{
				targetIsVisible = CanSeeTarget(target.transform, (target.actor != null) ? target.actor.ColliderData : null, ref distanceToTargetSqr, false);
			}
		}
		return targetIsVisible;
	}

	/// <summary>
	/// Actors are tested against their hull's closest pole point, with range widened by the hull
	/// radius. The close cone applies only inside the close range and within 1.75 units top-down.
	/// Spheres use their centre offset scaled by localScale, so rotation is not applied. Other
	/// colliders get only a top-down angle test on their closest bounds point.
	/// </summary>
	private bool IsTargetWithinFieldOfView(Sensors.CachedObjectComponents target)
	{
		bool isTargetWithinFieldOfView;
		Actor targetActor = target.actor;
		if(targetActor != null)
		{
			Character.ColliderData characterHull = targetActor.ColliderData;
			Vector3 targetClosestPointToMe = characterHull.ClosestPointOnPole(transform.position);
			float sqrDistanceToTarget = Vector3.SqrMagnitude(targetClosestPointToMe - transform.position);
			float characterRadius = characterHull.GetRadius();
			float maxAdjustedSightDistanceSqr = MathAux.Square(normalSightDistance + characterRadius);
			if(sqrDistanceToTarget < maxAdjustedSightDistanceSqr)
			{
				bool testeCloseFov;
				float maxAdjustedCloseSightDistanceSqr = MathAux.Square(closeSightDistance + characterRadius);
				if(sqrDistanceToTarget < maxAdjustedCloseSightDistanceSqr)
				{
					testeCloseFov = MathAux.SqrMagnitudeIgnoreY(transform.position, target.transform.position) < maxDistanceToUseCloseFovSqr;
				}
				else
				{
					testeCloseFov = false;
				}
				isTargetWithinFieldOfView = CheckCapsuleInEllipticalCone(characterHull.GetBottomPositionWorld(), characterRadius, characterHull.GetHeight(), testeCloseFov);
			}
			else
			{
				isTargetWithinFieldOfView = false;
			}
		}
		else if (target.sphereCollider != null)
		{
			Vector3 sphereCenterWorld = target.transform.position + Vector3.Scale(target.sphereCollider.center, target.transform.localScale);
			if(Vector3.SqrMagnitude(sphereCenterWorld - transform.position) < MathAux.Square(normalSightDistance + target.sphereCollider.radius))
			{
				isTargetWithinFieldOfView = CheckSphereInNormalFOV(sphereCenterWorld, target.sphereCollider.radius);
			}
			else
			{
				isTargetWithinFieldOfView = false;
			}
		}
		else if(target.collider != null)
		{
			Vector3 pointClossestToObject = target.collider.ClosestPointOnBounds(transform.position);
			if(Vector3.SqrMagnitude(pointClossestToObject - transform.position) < normalSightDistanceSqr)
			{
				isTargetWithinFieldOfView = IsFacingTargetPosition(pointClossestToObject, base.transform.position, base.transform.forward, normalHorizontalConeAngle);
			}
			else
			{
				isTargetWithinFieldOfView = false;
			}
		}
		else
		{
			isTargetWithinFieldOfView = false;
		}
		return isTargetWithinFieldOfView;
	}

	/// <summary>
	/// Heights are flattened to the XZ plane, and the comparison is strict. Example: forward
	/// (0,0,1), offset (1,0,1) gives 45°, so a limit of 45 returns false.
	/// </summary>
	public static bool IsFacingTargetPosition(Vector3 targetPosition, Vector3 fromPosition, Vector3 forward, float angleLimit)
	{
		Vector2 toVector = MathAux.ToTopDown(MathAux.DifferenceIgnoreY(targetPosition, fromPosition));
		float angle = Vector2.Angle(toVector, MathAux.ToTopDown(forward));
		return angle < angleLimit;
	}

	public bool CanSeeTarget(UnityEngine.GameObject gameObjectToTest, ref float distanceToTargetSqr)
	{
		return this.CanSeeTarget(gameObjectToTest.transform, Character.ColliderData.GetFrom(gameObjectToTest), ref distanceToTargetSqr);
	}

	public bool CanSeeTarget(UnityEngine.Transform targetTransform, Character.ColliderData characterHull, ref float distanceToTargetSqr)
	{
		return this.CanSeeTarget(targetTransform, characterHull, ref distanceToTargetSqr, true);
	}

	/// <summary>
	/// Casts from the eye to the top sphere centre of the hull, or to the pivot when there is no
	/// hull. A hit counts as sight only if the struck collider sits on the target's own GameObject,
	/// and no hit means a clear line. distanceToTargetSqr is written only on success.
	/// </summary>
	private bool CanSeeTarget(UnityEngine.Transform targetTransform, Character.ColliderData characterHull, ref float distanceToTargetSqr, bool testVisionRange)
	{
		bool seesTarget = false;
		if (debugBlinded == false && normalSightDistance > 0)
		{
			Vector3 colliderTop;
			if(characterHull != null)
			{
				colliderTop = characterHull.GetTopSphereCenterWorld();
			}
			else
			{
				colliderTop = targetTransform.position;
			}
			float targetSqrDistance = (base.transform.position - colliderTop).sqrMagnitude;
			if(testVisionRange == false || targetSqrDistance < normalSightDistanceSqr)
			{
				int raycastLayers = RepubliqueCollision.BlockActorSightLayers;
				RaycastHit hitInfo;
				bool rayHit = Physics.Linecast(base.transform.position, colliderTop, out hitInfo, raycastLayers);
				if(rayHit)
				{
					bool rayHitTarget = hitInfo.collider.gameObject == targetTransform.gameObject;
					if(rayHitTarget)
					{
						seesTarget = true;
						distanceToTargetSqr = targetSqrDistance;
					}
				}
				else
				{
					seesTarget = true;
					distanceToTargetSqr = targetSqrDistance;
				}
			}
		}
		return seesTarget;
	}

	/// <summary>
	/// Does not check for duplicates; callers do. timesBecameAwareOfActors.Add throws if the actor
	/// is already a key, so an actor must never be detected twice.
	/// </summary>
	private void AddToDetectedList(UnityEngine.GameObject obj)
	{
		this.objectsDetected.Add(new Sensors.CachedObjectComponents(obj));
		if(influencee != null)
		{
			Influencer influence = obj.GetComponent<Influencer>();
			if(influence != null)
			{
				influencee.AddInfluencer(influence);
			}
		}

		Actor actor = obj.GetComponent<Actor>();
		if (actor != null)
		{
			this.timesBecameAwareOfActors.Add(actor, Time.time);
			owner.OnAwareOfNewCharacter(actor);
		}
	}

	/// <summary>
	/// All side effects run only when an entry was actually removed: influencer release, forgetting
	/// the awareness time, and zeroing the owner's awareness rating for the object.
	/// </summary>
	private void RemoveFromDetectedList(UnityEngine.GameObject obj)
	{
		bool actuallyRemoved = objectsDetected.Remove(obj);
		if(actuallyRemoved)
		{
			if(influencee != null)
			{
				Influencer influence = obj.GetComponent<Influencer>();
				if(influence != null)
				{
					influencee.RemoveInfluencer(influence);
				}
			}

			Actor actor = obj.GetComponent<Actor>();
			if (actor != null)
			{
				this.timesBecameAwareOfActors.Remove(actor);
			}

			if(owner.AwarenessMgr != null)
			{
				owner.AwarenessMgr.SetTargetAwarenessRating(obj, 0f);
			}
		}
	}

	private void ClearDetectedList()
	{
		// Reverse loop because each call removes the entry at the end of the remaining range.
		for(int i = objectsDetected.Count - 1; i >= 0; i--)
		{
			this.RemoveFromDetectedList(objectsDetected[i].gameObject);
		}
	}

	/// <summary>
	/// Returns true if the object was within range, promoting it, or was already detected. Objects
	/// outside the trigger return false and are not added.
	/// </summary>
	public bool Inform(UnityEngine.GameObject obj)
	{
		bool objIsValid;
		if(objectsWithinRange.Contains(obj))
		{
			objIsValid = true;
			if(!objectsDetected.Contains(obj))
			{
				this.AddToDetectedList(obj);
				objectsWithinRange.Remove(obj);
			}
		}
		else
		{
			objIsValid = objectsDetected.Contains(obj);
		}
		return objIsValid;
	}

	/// <summary>
	/// First, the sphere at the capsule's bottom is tested against the horizontal cone only. Then
	/// the vertical extent is checked from the signed elevation angles of the bottom and top
	/// points. Example: eye 1.5 above the capsule bottom, 3 away, height 2. The bottom is at about
	/// 26.6° and the top at about 9.5°, so a 20° vertical half-angle passes on the top.
	/// </summary>
	private bool CheckCapsuleInEllipticalCone(Vector3 bottomOfCapsule, float radius, float height, bool close)
	{
		float coneAngle;
		float coneSin;
		float verticalFov;
		if(close)
		{
			coneAngle = closeHorizontalConeAngle;
			coneSin = closeHorizontalConeSin;
			verticalFov = closeVerticalConeAngle;
		}
		else
		{
			coneAngle = normalHorizontalConeAngle;
			coneSin = normalHorizontalConeSin;
			verticalFov = normalVerticalConeAngle;
		}
		bool bottomIsInside = SphereIsInEllipticalCone(transform.position, transform.forward, Vector3.up, bottomOfCapsule, radius, coneAngle, coneSin, closeVerticalConeAngle, closeVerticalConeSin, false);
		bool capsuleIntersectsCone;
		if(bottomIsInside)
		{
			bool capsuleIntersectsVerticalFov;
			Vector3 forwardVector = MathAux.DirectionIgnoreY(bottomOfCapsule, transform.position);
			Vector3 upVector = Vector3.Cross(forwardVector, Vector3.up);
			float bottomAngle = MathAux.AngleSignedInDegrees(forwardVector, Vector3.Normalize(bottomOfCapsule - transform.position), upVector);
			Vector3 topOfCapsule = bottomOfCapsule + Vector3.up * height;
			float topAngle = MathAux.AngleSignedInDegrees(forwardVector, Vector3.Normalize(topOfCapsule - transform.position), upVector);
			float topAngleAbs = Mathf.Abs(topAngle);
			float bottomAngleAbs = Mathf.Abs(bottomAngle);
			// Either end inside the vertical half-angle passes. Otherwise, ends on opposite sides
			// of eye level mean the capsule spans the cone, subject to the 90° bounds below.
			if(topAngleAbs < verticalFov || bottomAngleAbs < verticalFov)
			{
				capsuleIntersectsVerticalFov = true;
			}
			else if(verticalFov < 90f)
			{
				if(MathAux.HaveOppositeSigns(topAngle, bottomAngle))
				{
					if(topAngleAbs < 90f && bottomAngleAbs < 180f - topAngleAbs)
					{
						capsuleIntersectsVerticalFov = true;
					}
					else if(bottomAngleAbs < 90f && topAngleAbs < 180f - bottomAngleAbs)
					{
						capsuleIntersectsVerticalFov = true;
					}
					else
					{
						capsuleIntersectsVerticalFov = false;
					}
				}
				else
				{
					capsuleIntersectsVerticalFov = false;
				}
			}
			else
			{
				capsuleIntersectsVerticalFov = false;
			}
			capsuleIntersectsCone = capsuleIntersectsVerticalFov;
		}
		else
		{
			capsuleIntersectsCone = false;
		}
		return capsuleIntersectsCone;
	}

	private bool CheckSphereInFOV(Vector3 sphereCenterWorld, float sphereRadius, bool close)
	{
		bool intersects;
		if(!close)
		{
			intersects = CheckSphereInNormalFOV(sphereCenterWorld, sphereRadius);
		}
		else
		{
			intersects = CheckSphereInCloseFOV(sphereCenterWorld, sphereRadius);
		}
		return intersects;
	}

	private bool CheckSphereInCloseFOV(Vector3 sphereCenterWorld, float sphereRadius)
	{
		bool intersects = SphereIsInEllipticalCone(transform.position, transform.forward, transform.up, sphereCenterWorld, sphereRadius, closeHorizontalConeAngle, closeHorizontalConeSin, closeVerticalConeAngle, closeVerticalConeSin, true);
		return intersects;
	}

	private bool CheckSphereInNormalFOV(Vector3 sphereCenterWorld, float sphereRadius)
	{
		bool intersects = SphereIsInEllipticalCone(transform.position, transform.forward, transform.up, sphereCenterWorld, sphereRadius, normalHorizontalConeAngle, normalHorizontalConeSin, normalVerticalConeAngle, normalVerticalConeSin, true);
		return intersects;
	}

	/// <summary>
	/// An eye inside the sphere always counts. Otherwise the vertex is pulled back along the cone
	/// direction by radius × sin(half-angle), for example 0.5 for radius 1 at 30°, so a sphere
	/// whose edge reaches the cone passes. OrthoNormalize normalizes coneUp and reduces the second
	/// vector to its unit horizontal component, so the angles below are measured in the top-down
	/// plane.
	/// </summary>
	private static bool SphereIsInEllipticalCone(Vector3 coneVertex, Vector3 coneDirection, Vector3 coneUp, Vector3 sphereCenterWorld, float sphereRadius, float horizontalConeAngle, float horizontalConeSin, float verticalConeAngle, float verticalConeSin, bool checkVertical)
	{
		bool isInsideCone;
		Vector3 forwardVector = sphereCenterWorld - coneVertex;
		if(forwardVector.sqrMagnitude <= sphereRadius * sphereRadius)
		{
			isInsideCone = true;
		}
		else
		{
			Vector3 cameraToFrustum = coneVertex - coneDirection * (sphereRadius * horizontalConeSin);
			Vector3 cameraSphereVectorOnTopDown = sphereCenterWorld - cameraToFrustum;
			Vector3.OrthoNormalize(ref coneUp, ref cameraSphereVectorOnTopDown);
			float projectedAngle = Vector3.Angle(coneDirection, cameraSphereVectorOnTopDown);
			if(projectedAngle < horizontalConeAngle)
			{
				Vector3 vertexSphereVectorVertical = sphereCenterWorld - coneVertex;
				Vector3.OrthoNormalize(ref coneUp, ref vertexSphereVectorVertical);

				float anglePlanar = Vector3.Angle(coneDirection, vertexSphereVectorVertical);
				// Rejects spheres more than 90° plus the half-angle away from forward, measured
				// from the true vertex.
				float spherePlanarNotSightAngle = 180f - anglePlanar;
				float spherePlanarNotSightDeviation = 90f - horizontalConeAngle;
				if(spherePlanarNotSightAngle > spherePlanarNotSightDeviation)
				{
					if(!checkVertical)
					{
						isInsideCone = true;
					}
					else
					{
						// Elevation of the sphere centre above or below the horizontal direction.
						// The final vertical test repeats the pull-back using the vertical sine.
						float spherePolarAngle = Vector3.Angle(vertexSphereVectorVertical, forwardVector);
						float spherePolarNotSightAngle = 180f - spherePolarAngle;
						float spherePolarNotSightDeviation = 90f - verticalConeAngle;
						if(spherePolarNotSightAngle > spherePolarNotSightDeviation)
						{
							Vector3 cameraVerticalFrustum = coneVertex - coneDirection * (sphereRadius * verticalConeSin);
							forwardVector = sphereCenterWorld - cameraVerticalFrustum;
							cameraSphereVectorOnTopDown = sphereCenterWorld - cameraVerticalFrustum;
							Vector3.OrthoNormalize(ref coneUp, ref cameraSphereVectorOnTopDown);

							float projAngle = Vector3.Angle(cameraSphereVectorOnTopDown, forwardVector);
							isInsideCone = projAngle < verticalConeAngle;
						}
						else
						{
							isInsideCone = false;
						}
					}
				}
				else
				{
					isInsideCone = false;
				}
			}
			else
			{
				isInsideCone = false;
			}
		}

		return isInsideCone;
	}

	public void DebugBlind(bool blind)
	{
		debugBlinded = blind;
	}

	public bool DebugIsBlind()
	{
		return debugBlinded;
	}

	/// <summary>
	/// Components are looked up once at construction and then kept. Only distraction is queried
	/// again on each access, through the spawner.
	/// </summary>
	public struct CachedObjectComponents
	{
		public UnityEngine.GameObject gameObject;

		public UnityEngine.Transform transform;

		public Actor actor;

		public PointOfInterest poi;

		private IDistractionSpawner distractionSpawner;

		public Collider collider;

		private bool isSphereCollider;

		public CachedObjectComponents(UnityEngine.GameObject obj)
		{
			this.gameObject = obj;
			this.transform = obj.transform;
			this.actor = obj.GetComponent<Actor>();
			this.poi = obj.GetComponent<PointOfInterest>();
			this.collider = obj.GetComponent<Collider>();
			this.isSphereCollider = this.collider is SphereCollider;
			this.distractionSpawner = obj.GetComponent<IDistractionSpawner>();
		}

		public Distraction distraction
		{
			get { return (this.distractionSpawner != null) ? this.distractionSpawner.GetSpawnedDistraction() : null; }
		}

		public SphereCollider sphereCollider
		{
			// Non-null only when the first Collider found on the object is a SphereCollider.
			get { return this.isSphereCollider ? (SphereCollider)this.collider : null; }
		}
	}

	public delegate void HeardSoundDelegate(UnityEngine.GameObject target, float intensityScaledByDistance);
}
