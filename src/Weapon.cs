/*
 * Provides the base behaviour for held weapons: holster state, firing, ammo checks, sounds, noise
 * and prefab loading. A subclass's Awake sets its own flags and must call Init before Start, which
 * relies on the cue sheet requester that Init creates. SetOwner must also run before firing,
 * because the ammo checks and the noise both go through the owner. Fire and CinematicFire consume
 * ammo, hand off to the subclass, then post rumble, play effects and sound, and record the use.
 * Each Update ends the shot once neither the animation nor the particles are playing. StopFire
 * then either discards a single-shot weapon or carries out a holster that was put off during
 * firing.
 */
using UnityEngine;
using System.Collections.Generic;

public abstract class Weapon : MonoBehaviour
{
    public const string PREFAB_DIRECTORY = "Weapons/";
	public const string POOL_NAME = "Weapons";

    public enum AnimationType
    {
        /// <summary>
        /// NONE is -1 and Melee is 0, so Spray, Throw and Range take 1, 2 and 3.
        /// </summary>
        NONE = -1,
        Melee = 0,
        Spray,
        Throw,
        Range
    }

    protected AnimationType animationType;
 
    [SerializeField] protected float range = 1.0f;
    protected float maxDistanceToStayInCover = 2.0f;

    [SerializeField] protected float incapacitationDuration = 10.0f;

    [SerializeField] protected ParticleSystem fireParticles;
    [SerializeField] protected Animation fireAnimation;
    [SerializeField] private string cueSheet;
    [SerializeField] protected string fireSuccessCue;
    [SerializeField] protected string fireFailCue;
    [SerializeField] protected string unholsterCue;
    [SerializeField] protected string holsterCue;
    [SerializeField] protected float fireSoundLoudness = 60.0f;
    [SerializeField] protected float fireSoundMinRolloff = 1.0f;
    [SerializeField] protected float fireSoundMaxRolloff = 5.0f;

    /// <summary>
    /// Squared copies are set once in Init from range and maxDistanceToStayInCover, e.g. 1 becomes
    /// 1 and 2 becomes 4. Later changes to the source values do not update them.
    /// </summary>
    protected float rangeSqr;
    protected float maxSqrDistanceToStayInCover;

    [SerializeField] protected CombatEffect.EffectType effectType;

    protected bool singleShotWeapon;
    /// <summary>
    /// Holds a holster request made while firing; StopFire carries it out and Unholster cancels it.
    /// </summary>
    protected bool shouldHolster;
    protected bool playEffectWhenHolstering;
    protected bool holstered;
    protected bool firing;

    private CueSheetRequester cueSheetRequester;

    public float Range { get { return range; } }
    public float RangeSqr { get { return rangeSqr; } }
    public float MaxSqrDistanceToStayInCover { get { return maxSqrDistanceToStayInCover; } }
    public bool Holstered { get { return holstered; } }
    public float IncapacitationDuration { get { return incapacitationDuration; } }
    public bool WaitingToHolster { get { return shouldHolster; } }
    public CombatEffect.EffectType EffectType { get { return effectType; } }

    protected Actor owner;

    [SerializeField] protected Renderer model;

    protected Actor explicitTarget;

    private BaseItem associatedBaseItem;

    /// <summary>
    /// Shared by every weapon and keyed by the full resource path; it is created on the first Load.
    /// </summary>
    private static Dictionary<string, Object> loadedWeaponPrefabs;

    protected Weapon()
    {
    }

	protected void Init()
	{
		// Falls back to a Renderer on the same object when none is assigned.
		if (model ==	null)
		{
			model = GetComponent<Renderer>();
		}

        firing = false;
        rangeSqr = range * range;
        shouldHolster = false;
        playEffectWhenHolstering = false;
        // Weapons start holstered with the model hidden until Unholster shows it.
        holstered = true;

        if (model != null)
        {
            model.enabled = false;
        }

        maxSqrDistanceToStayInCover = maxDistanceToStayInCover * maxDistanceToStayInCover;

        cueSheetRequester = new AudioCueSheetRequester(cueSheet, false);
	}

    protected virtual void Start()
    {
        cueSheetRequester.Request();
    }

    protected virtual void OnDisable()
    {
        if ((fireAnimation != null) && fireAnimation.isPlaying)
        {
            // Rewind followed by Sample snaps the object back to the animation's first frame, so a
            // disabled weapon does not keep a mid-fire pose.
            fireAnimation.Rewind();
            fireAnimation.Sample();
        }
    }

    protected virtual void OnDestroy()
    {
        cueSheetRequester.Release();
    }

    public void SetBaseItemAssociation(BaseItem baseItem)
    {
        associatedBaseItem = baseItem;
    }

    public BaseItem GetBaseItemAssociation()
    {
        return associatedBaseItem;
    }

    public bool CanBeUsed()
    {
        WeaponItem associatedItem = GetAssociatedItem();
        return CanBeUsed(associatedItem);
    }

    private bool CanBeUsed(WeaponItem associatedItem)
    {
        return (associatedItem != null) && associatedItem.CanFire();
    }

    private WeaponItem GetAssociatedItem()
    {
        return owner.GetUsableWeaponItem(associatedBaseItem);
    }

#region updates
    private void Update()
    {
        UpdateFiringFlag();
        WeaponUpdate();
    }

    protected virtual void UpdateFiringFlag()
    {
        if (firing)
        {
            bool animating = (fireAnimation != null) && fireAnimation.isPlaying;
            bool particlesFiring = (fireParticles != null) && fireParticles.isPlaying;
            // A weapon with neither an animation nor particles stops on the first Update after it
            // fires.
            if (!animating && !particlesFiring)
            {
                StopFire();
            }
        }
    }

    protected virtual void WeaponUpdate()
    {
    }
    #endregion

    public void StopFire()
    {
		// Clearing the target here also stops subclasses from re-aiming at it in WeaponUpdate.
		explicitTarget = null;
		firing = false;
        if (fireParticles != null)
        {
            fireParticles.Stop();
        }
        if (fireAnimation != null)
        {
            fireAnimation.Rewind();
            fireAnimation.Sample();
            fireAnimation.Stop();
        }

        // Single-shot weapons are discarded after each shot, which hides and holsters them. Other
        // weapons only holster if a request arrived while they were firing.
        if (singleShotWeapon)
        {
            PlayDiscardEffect();
        }
        else if (shouldHolster)
        {
            Holster(playEffectWhenHolstering);
        }
    }

    public void Holster(bool playEffects)
    {
        // While firing, holstering is only recorded, together with whether to play effects. It
        // runs once StopFire ends the shot.
        if (firing)
        {
            shouldHolster = true;
            playEffectWhenHolstering = playEffects;
        }
        else
        {
            shouldHolster = false;
            if (!holstered)
            {
                holstered = true;
                if (playEffects)
                {
                    PlayHolsterEffects(true);
                }
            }
			// The model is hidden even when the weapon was already holstered.
			model.enabled = false;
        }
    }

    public void Unholster(bool playEffects)
    {
        shouldHolster = false;
        if (holstered)
        {
            holstered = false;
            if (playEffects)
            {
                PlayHolsterEffects(false);
            }
        }
		// Showing the model is unconditional, so calling this while already unholstered just
		// re-shows it.
		model.enabled = true;
    }

    protected virtual void PlayHolsterEffects(bool holster)
    {
        if (holster)
        {
            PlaySound(holsterCue);
        }
        else
        {
            PlaySound(unholsterCue);
        }
    }

    public virtual void OnAmmoLoaded()
    {
    }

    public bool IsFiring()
    {
        return firing;
    }

    public AnimationType GetAnimationType()
    {
        return animationType;
    }

    public virtual bool CanSwitchWeapons()
    {
        return !firing;
    }

    public virtual void AlignWithWeaponSocket(Transform weaponSocket)
    {
        transform.position = weaponSocket.position;
        transform.rotation = weaponSocket.rotation;
        // The world pose is copied before parenting, so the weapon lines up with the socket and
        // then moves with it.
        transform.parent = weaponSocket;
    }

    #region firing
    public bool Fire(Vector3 attackTarget, Actor targetActor, Facing facingFromTargetsPerspective)
    {
        bool succeeded;

        WeaponItem associatedItem = GetAssociatedItem();
        // The owner's usable item for the associated base item must exist and report that it can
        // fire. Otherwise nothing is fired and false is returned.
        if (CanBeUsed(associatedItem))
        {
            // Setting firing before StartFire means the shot is already under way when the
            // subclass runs, and Holster calls made from here on are deferred.
            firing = true;
            succeeded = true;

            explicitTarget = targetActor;

            // Ammo is spent before the subclass deals damage.
            associatedItem.Fire();
            StartFire(attackTarget, facingFromTargetsPerspective);
            if (InGameOptions.Instance.GamepadMode)
            {
                RewiredWrapper.PostRumbleRequest(GetRumbleRequest());
            }
            PlayParticleEffect();
            PlayFireSound(true);
            MakeNoise();

            ProgressionMgr.StatTracker.CurrentEpisode.OnUseWeapon(effectType);
        }
        else
        {
            succeeded = false;
        }

        return succeeded;
    }

    protected abstract void StartFire(Vector3 attackTarget, Facing facingFromTargetsPerspective);
    protected abstract IRumbleRequest GetRumbleRequest();

    protected virtual void PlaySound(string cueName)
    {
        AudioCuePlayer.PlayAudioCue(cueSheet, cueName, transform.position);
    }

    private void PlayFireSound(bool success)
    {
        if (success)
        {
            PlaySound(fireSuccessCue);
        }
        else
        {
            PlaySound(fireFailCue);
        }
    }

    public bool CinematicFire(Actor targetActor, bool success, bool useAmmo)
    {
        bool succeeded;

        // When useAmmo is false no item check is made and the fire always goes ahead. In that case
        // success only chooses between the success and fail sound cues.
        if (useAmmo)
        {
            WeaponItem associatedItem = GetAssociatedItem();
            if (CanBeUsed(associatedItem))
            {
                succeeded = true;
                associatedItem.Fire();
            }
            else
            {
                succeeded = false;
            }
        }
        else
        {
            succeeded = true;
        }

        if (succeeded)
        {
            explicitTarget = targetActor;
            firing = true;
            succeeded = true;

            StartCinematicFire(success);
            if (InGameOptions.Instance.GamepadMode)
            {
                RewiredWrapper.PostRumbleRequest(GetRumbleRequest());
            }
            PlayParticleEffect();
            PlayFireSound(success);
            MakeNoise();

            ProgressionMgr.StatTracker.CurrentEpisode.OnUseWeapon(effectType);
        }
        else
        {
            succeeded = false;
        }

        return succeeded;
    }

    protected abstract void StartCinematicFire(bool succes);

    protected virtual void PlayParticleEffect()
    {
        if (fireParticles != null)
        {
            fireParticles.Play();
        }
        if (fireAnimation != null)
        {
            fireAnimation.Play();
        }
    }

    protected void MakeNoise()
    {
        // A loudness at or below Mathf.Epsilon, including zero, makes a silent weapon that adds no
        // sound for listeners.
        if (fireSoundLoudness > Mathf.Epsilon)
        {
            AudibleFeed audibleFeed = owner.GetAudibleFeed();
            if (audibleFeed != null)
            {
                audibleFeed.AddSound(fireSoundLoudness, fireSoundMinRolloff, fireSoundMaxRolloff);
            }
        }
    }
	#endregion

    public void SetOwner(Actor newOwner)
    {
        owner = newOwner;
    }

	protected virtual void OnEmptied()
	{
	}

    protected virtual void PlayDiscardEffect()
    {
        model.enabled = false;
        Holster(false);
    }

	static public Weapon Load(string assetName)
    {
        if (loadedWeaponPrefabs == null)
        {
            loadedWeaponPrefabs = new Dictionary<string, Object>();
        }

        // Asset name "X" resolves to "Weapons/X" under a Resources folder.
        string weaponPath = PREFAB_DIRECTORY + assetName;
        Object weaponObject = null;
        if (loadedWeaponPrefabs.ContainsKey(weaponPath))
        {
            weaponObject = loadedWeaponPrefabs[weaponPath];
        }

        // A cached null counts as a miss, so an asset that failed to load is looked up again on
        // every call.
        if (weaponObject == null)
        {
            weaponObject = Resources.Load(weaponPath);
            loadedWeaponPrefabs[weaponPath] = weaponObject;
        }

        Weapon weapon;
        if (weaponObject != null)
        {
            // Each call instantiates a new copy from the cached prefab. The result is null when
            // the prefab is missing or has no Weapon component.
            GameObject instantiatedObject = (GameObject)Object.Instantiate(weaponObject);
            if (instantiatedObject != null)
            {
                weapon = instantiatedObject.GetComponent<Weapon>();
            }
            else
            {
                weapon = null;
            }
        }
        else
        {
            weapon = null;
        }
        return weapon;
    }
}
