/*
 * Cycles a list of configured overload levels each time the hack fires, turning the host object
 * into a noise distraction. Activation plays the current level, which reuses one Distraction
 * component for every level and re-initialises it with that level's settings, then shows and
 * animates the level's objects. The level index then advances and wraps to the start. Deactivation
 * silences the distraction and hides every level's objects. Cue sheets requested for each non-null
 * level at init are released for the same levels at cleanup.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

[RequireComponent(typeof(Collider))]
[RequireComponent(typeof(BioObject))]
public class OverloadHack : BioHack, IDistractionSpawner
{
    /// <summary>
    /// HasAbilityToUse checks this ability before the hack can be offered.
    /// </summary>
    private const AbilityType  REQUIRED_ABILITY = AbilityType.Overload;

    [SerializeField]
    private List<OverloadLevel>  levels;
    /// <summary>
    /// Index of the level the next activation plays; it stays within 0..levels.Count-1 because
    /// CheckOverloadLevels wraps it.
    /// </summary>
    private int                  atLevel;

    /// <summary>
    /// Created on first activation and kept for later ones, so it is null until then.
    /// </summary>
    private Distraction          spawnedDistraction;


    protected override void InitCustom()
    {
        hackStartTime   = 0.5f;
        hackType        = hackTypes.Overload;
        hackName        = "OVERLOAD";

        for (int i = 0; i < levels.Count; ++i)
        {
            if (levels[i] != null)
            {
                // Each requested sheet is paired with a ReleaseCueSheet call for the same level in
                // CleanupCustom.
                CueSheetManager.RequestCueSheet(levels[i].ActivateSoundSheet);
            }
        }

        if (!overrideIcons)
        {
            unlockedIcon = UIHackWidget.HackIcon.distraction;
            lockedIcon   = UIHackWidget.HackIcon.distraction;
        }

        // Once started, the overload cannot be cancelled by the player.
        canCancel = false;
        canExecuteOutsideOmniOrDuringCameraSwitch = true;

    }


    protected override string GetDefaultSuccessCue() => "UI_Hack_Computer_Success";

    protected override void CleanupCustom()
    {
        for (int i = 0; i < levels.Count; ++i)
        {
            if (levels[i] != null)
            {
                CueSheetManager.ReleaseCueSheet(levels[i].ActivateSoundSheet);
            }
        }
    }

    protected override void HandleActivateHack()
    {
        this.PlaySuccessSound();
        // The success sound plays before the level effect, then the index moves to the next level.
        this.CheckOverloadLevels();
    }


    /// <summary>
    /// Returns null until the hack has been activated at least once.
    /// </summary>
    public Distraction GetSpawnedDistraction() => this.spawnedDistraction;


    protected override void HandleDeactivateHack()
    {
        if (this.spawnedDistraction != null)
        {
            // The component itself is kept so the next activation can re-initialise it.
            this.spawnedDistraction.DisableDistraction();
        }

        if (levels != null)
        {
            for (int i = 0; i < levels.Count; ++i)
            {
                levels[i].ActivateObjects(false);
            }
        }
    }


    /// <summary>
    /// Plays the current level, then advances the index and wraps it; with 3 levels and atLevel 2,
    /// level 2 plays, atLevel becomes 3 and is reset to 0.
    /// </summary>
    private void CheckOverloadLevels()
    {
        if (levels != null)
        {
            PlayOverloadEffect(levels[atLevel]);

            if (atLevel < levels.Count)
            {
                ++atLevel;
            }

            if (atLevel >= levels.Count)
            {
                atLevel = 0;
            }
        }
    }


    /// <summary>
    /// Does nothing when there is no bioObject, so no distraction is created or objects shown in
    /// that case.
    /// </summary>
    public void PlayOverloadEffect(OverloadLevel level)
    {
        if (bioObject != null)
        {
            if (spawnedDistraction == null)
            {
                // Adding the component only once means every level drives the same Distraction
                // rather than stacking new ones.
                spawnedDistraction = gameObject.AddComponent<Distraction>();
            }

            // Init must come before the objects are shown, so the distraction carries this level's
            // radius, reaction and sounds.
            level.InitDistraction(spawnedDistraction);
            level.ActivateObjects(true);
        }
    }


    protected override bool HasAbilityToUse()
    {
        // Stays false when the ability manager or the ability record is missing.
        bool                 result       = false;
        AbilityManager       abilityMgr   = AbilityManager.Instance;

        if (abilityMgr != null)
        {
            Ability              ability     = abilityMgr.GetAbility(REQUIRED_ABILITY);

            if (ability != null)
            {
                result       = ability.Unlocked;
            }
        }
        return result;
    }

    protected override Color GetHackColorBasedOnAccessibleState(bool state)
    {
        // The same distraction colour is used whether or not the hack is accessible.
        return WorldProperties.Instance.colorDistraction;
    }

    public override Color GetNetMatColor()
    {
        return WorldProperties.Instance.colorDistraction;
    }


    [Serializable]
    public class OverloadLevel
    {
        public float NoiseRadius { get { return noiseRadius; } }
        public string ActivateSoundSheet { get { return activateSoundSheet; } }

        [SerializeField]
        private Distraction.ReactionType        reactionType;

        [SerializeField]
        private float                           noiseRadius = 8.25f;

        [SerializeField]
        private float                           lookAtTime = 3;

        [SerializeField]
        private Actor.Mood                      moodType = Actor.Mood.SUSPICIOUS;

        [SerializeField]
        GameObject[]                            Objects;

        [SerializeField]
        private List<CharacterDetectionTrigger> triggers;

        [SerializeField]
        private SuspicionGauge.SuspicionWeight suspicionWeight;

        [SerializeField]
        private string                          activateSoundSheet;

        [SerializeField]
        private string                         activateSoundCue;

        [SerializeField]
        private string                         deactivateSoundCue;

        [SerializeField]
        private Transform                      soundPosition;


        public void InitDistraction(Distraction distraction)
        {
            // The stored reaction type goes through ConvertLegacyAnimationSetting before it is
            // handed to the distraction.
            distraction.Init(   noiseRadius, 
                                triggers, 
                                lookAtTime, 
                                Distraction.ConvertLegacyAnimationSetting(reactionType), 
                                moodType,
                                suspicionWeight,
                                activateSoundSheet,
                                activateSoundCue,
                                deactivateSoundCue,
                                soundPosition);
        }

        /// <summary>
        /// Shows or hides each object's renderer and plays or stops its Animation, for every entry
        /// in Objects.
        /// </summary>
        public void ActivateObjects(bool activate)
        {
            for (int i = 0; i < Objects.Length; ++i)
            {
                Renderer    render  = Objects[i].GetComponent<Renderer>();
                Animation   anim    = Objects[i].GetComponent<Animation>();

                // Objects without a Renderer or Animation are skipped for that part only.
                if (render)
                {
                    render.enabled  = activate;
                }

                if (anim != null)
                {
                    if (activate)
                    {
                        anim.Play();
                    }
                    else
                    {
                        anim.Stop();
                    }
                }
            }
        }
    }
}
