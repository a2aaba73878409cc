/*
 * Holds one ability's unlock state and its display data: friendly name, video, small video, image
 * and dialog cue. The constructors set or resolve the AbilityType and then fill those fields
 * through AbilityManager.GetAbilityXmlItems. Unlock raises OnUnlock only when the ability goes
 * from locked to unlocked, while Lock clears the flag without raising any event.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Ability
{
    public const string AbilitiesDialogCueSheet = "Cooper_Abilities";
    //
    // Events
    //
    public event UnlockHandler OnUnlock;

    //
    // Properties
    //
    public bool Unlocked
    {
        get
        {
            return unlocked;
        }
    }

    public string FriendlyName
    {
        get
        {
            return _friendlyName;
        }
    }

    public string VideoName
    {
        get
        {
            return _videoName;
        }
    }

    public string SmallVideoName
    {
        get
        {
            return _smallVideoName;
        }
    }

    public string ImageName
    {
        get
        {
            return _imageName;
        }
    }

    public string DialogCue
    {
        get
        {
            return _dialogCue;
        }
    }

    /// <summary>
    /// Virtual with a private setter, so subclasses can fix the type by overriding the getter,
    /// while the base class stores whatever the protected constructor passes in.
    /// </summary>
    public virtual AbilityType AbilityType
    {
        get;
        private set;
    }

    //
    // Static Methods
    //
    internal static IEnumerable<Ability> LoadAllAbilitiesNotLocalized()
    {
        // Find Enums
        foreach (int type in System.Enum.GetValues(typeof(AbilityType)))
        {
            AbilityType abilityType = (AbilityType)type;
            // None doesn't count
            if (abilityType != AbilityType.None)
            {
                // A plain base Ability with localized false, so the data comes from the
                // non-localized resource; the iterator is lazy, so each enumeration builds new
                // objects and reads the XML again.
                Ability newAbility = new Ability(abilityType, false);
                yield return newAbility;
            }
        }
    }

    /// <summary>
    /// The type is assigned before LoadXmlData so the lookup uses the requested enum name.
    /// </summary>
    protected Ability(AbilityType abilityType, bool localized)
    {
        AbilityType = abilityType;
        LoadXmlData(AbilityType, localized);
    }

    protected Ability()
    {
        // Reading the virtual property here dispatches to a subclass override; for XRayAbility it
        // yields XRay, so the XRay element is loaded.
        LoadXmlData(AbilityType);
    }

    protected void LoadXmlData(AbilityType abilityType, bool localized = true)
    {
        Dictionary<string, string> abilityData = null;
        abilityData = AbilityManager.GetAbilityXmlItems(abilityType.ToString(), localized);

        if (abilityData != null)
        {
            // A key missing from the dictionary makes TryGetValue write null into the field, so
            // absent XML children leave the matching property null.
            abilityData.TryGetValue("friendlyname", out _friendlyName);
            abilityData.TryGetValue("videoName", out _videoName);
            abilityData.TryGetValue("smallVideoName", out _smallVideoName);
            abilityData.TryGetValue("imageName", out _imageName);
            abilityData.TryGetValue("dialogCue", out _dialogCue);
        }
    }
    
    public void Lock()
    {
        unlocked = false;
    }

    public void Unlock(bool notify = true)
    {
        // Repeated calls on an unlocked ability change nothing and raise no second event.
        if (!unlocked)
        {
            unlocked = true;
            
            if (OnUnlock != null)
            {
                OnUnlock(this);
            }
        }
    }

    //
    // Nested Types
    //
    public delegate void UnlockHandler(Ability abilityUnlocked);

    //
    // Fields
    //
    [SerializeField]
    private bool unlocked;
    [SerializeField]
    protected string _friendlyName;
    [SerializeField]
    protected string _videoName;
    [SerializeField]
    protected string _smallVideoName;
    [SerializeField]
    protected string _imageName;
    [SerializeField]
    protected string _dialogCue;
}
