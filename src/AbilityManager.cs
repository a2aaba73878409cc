/*
 * Lazily created singleton that builds one Ability per AbilityType value and stores it at the
 * index equal to that value's integer. It subscribes to each ability's unlock event to record
 * analytics and count unlocks for the current episode. CreateInstance must run first; until then
 * Instance is null and IsAbilityUnlocked returns false. GetAbilityXmlItems is the shared XML
 * reader that Ability constructors call to fill their display fields, using either the localized
 * or the plain text asset.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml;

public class AbilityManager 
{
    public const string AbilitiesDirectory = "xml/Abilities";

    private Ability[] _allAbilities;
    
    private AbilityManager()
    {
        // The array length is the number of enum values, and GetAbility later reads slot
        // (int)abilityType, so a lookup finds the right object only when the values run 0 to n-1.
        _allAbilities = new Ability[System.Enum.GetValues(typeof(AbilityType)).Length];

        for (int i = 0; i < System.Enum.GetValues(typeof(AbilityType)).Length; i++)
        {
            _allAbilities[i] = CreateAbility((AbilityType)i);

            // CreateAbility returns null for any type without a case; such slots stay null and get
            // no handler.
            if (_allAbilities[i] != null)
            {
                _allAbilities[i].OnUnlock += OnAbilityUnlock;
            }
        }
    }

    void OnAbilityUnlock(Ability ability)
    {
        if (ability != null)
        {
            // Track having a new ability
            Actor player = Actor.GetPlayer();
            if (player != null)
            {
                var plamgr = player.GetComponent<ProgressionLoadoutMgr>();
                if (plamgr != null)
                {
                    // Tracking happens only when the player, the loadout component and a type not
                    // yet in its unlocked list are all present; otherwise the unlock goes
                    // unrecorded.
                    if (!plamgr.UnlockedAbilities.Contains(ability.AbilityType))
                    {
                        AnalyticsManager.NewEvent("Design:Ability:Unlock:" + ability.FriendlyName);
                        ProgressionMgr.StatTracker.CurrentEpisode.AbilitiesUnlocked++;
                    }
                }
            }
        }
    }

    private static AbilityManager instance = null;

    public static AbilityManager Instance
    {
        get { return instance; }
    }

    public Ability[] AllAbilities
    {
        get { return _allAbilities; }
    }

    public static AbilityManager CreateInstance()
    {
        if (instance == null)
        {
            // The first call constructs every ability, and each construction parses the ability
            // XML; later calls return the same object.
            instance = new AbilityManager();
        }
        return instance;
    }

    public void LockAllAbilities()
    {
        int abilityCount = System.Enum.GetValues(typeof(AbilityType)).Length;
        for (int i = 0; i < abilityCount; i++)
        {
            Ability ability = GetAbility((AbilityType)i);
            if (ability != null)
            {
                ability.Lock();
            }
        }
    }

    public void UnlockAllAbilities()
    {
        for (int i = 0; i < System.Enum.GetValues(typeof(AbilityType)).Length; i++)
        {
            Ability ability = GetAbility((AbilityType)i);
            if (ability != null)
            {
                ability.Unlock();
            }
        }
    }

    public void UnlockAbilities(List<AbilityType> abilities)
    {
        if (abilities != null && abilities.Count > 0)
        {
            for (int i = 0; i < abilities.Count; i++)
            {
                // notify is passed as false for batch unlocks; a null or empty list does nothing.
                UnlockAbility(abilities[i], false); 
            }
        }
    }

    public void UnlockAbility(AbilityType abilityType, bool notify = true)
    {
        Ability ability = GetAbility(abilityType);
        if (ability != null)
        {

            ability.Unlock(notify);
        }
    }

    public Ability GetAbility(AbilityType abilityType)
    {
        int index = (int)abilityType;
        // Indices at or past the array length return null instead of throwing.
        if (index < _allAbilities.Length)
        {
            return _allAbilities[index];
        }
        else
        {
            return null;
        }
    }

    public static bool IsAbilityUnlocked(AbilityType type)
    {
        if (Instance != null)
        {
            Ability ability = Instance.GetAbility(type);
            if (ability != null)
            {
                return ability.Unlocked;
            }
        }

        return false;
    }

    public static Ability CreateAbility(AbilityType abilityType)
    {
        // Each call returns a new object, so callers outside the constructor get an instance that
        // is not the one stored in AllAbilities.
        switch (abilityType)
        {
            case AbilityType.PatrolViz:
                return new PatrolVizAbility();
            case AbilityType.Overload:
                return new OverloadAbility();
            case AbilityType.Iris:
                return new IrisAbility();
            case AbilityType.Scan:
                return new ScanAbility();
            case AbilityType.Wiretap:
                return new WiretapAbility();
            case AbilityType.Read:
                return new ReadAbility();
            case AbilityType.Inspect:
                return new InspectAbility();
            case AbilityType.ReduceThreatLevel:
                return new ReduceThreatLevelAbility();
            case AbilityType.XRay:
                return new XRayAbility();
            case AbilityType.Uncensor:
                return new UncensorAbility();
            case AbilityType.BMI:
                return new BMIAbility();
            case AbilityType.Silence:
                return new SilenceAbility();
            case AbilityType.Spy:
                return new SpyAbility();
            case AbilityType.Lock:
                return new LockAbility();
            case AbilityType.DevAudio:
                return new DevAudioAbility();
            case AbilityType.Disarm:
                return new DisarmAbility();
            case AbilityType.Ping:
                return new PingAbility();
            case AbilityType.Delay:
                return new DelayAbility();
            case AbilityType.ExtraTime:
                return new ExtraTimeAbility();
            case AbilityType.BatterySiphon:
                return new BatterySiphonAbility();
            default:
                return null;
        }
    }

    public static Dictionary<string, string> GetAbilityXmlItems(string  abilityName, bool localized)
    {
        var retVal = new Dictionary<string, string>();

        if (!string.IsNullOrEmpty(abilityName))
        {
            var _xmlDocument = new XmlDocument();
            // With no resolver, external DTDs and entities are not fetched while parsing.
            _xmlDocument.XmlResolver = null;
            
            TextAsset asset;
            if (localized)
            {
                // The localized path loads through the localization utility, and the other branch
                // loads the raw resource at the same directory path.
                asset = LocalizationSerializationUtil.LoadLocalizedTextAsset(AbilitiesDirectory);
            }
            else
            {
                asset = (TextAsset)Resources.Load(AbilitiesDirectory);
            }

            // The whole file is parsed on every call, once per ability that loads its data.
            _xmlDocument.LoadXml(asset.text);
            var abilitiesNodes = _xmlDocument.GetElementsByTagName(abilityName);
            if (abilitiesNodes.Count > 0)
            {
                // Only the first element whose tag equals the enum name is read; for example,
                // "XRay" reads the first <XRay> element.
                var abilityNode = abilitiesNodes[0];

                var children = abilityNode.ChildNodes;
                // Only the nine recognized child names are copied and others are ignored; a
                // repeated child name makes Dictionary.Add throw ArgumentException.
                foreach (XmlNode childNode in children)
                {
                    if (string.Equals(childNode.Name, "friendlyname"))
                    {
                        retVal.Add ("friendlyname", childNode.InnerText);
                    }
                    if (string.Equals(childNode.Name, "abilityname"))
                    {
                        retVal.Add ("abilityname", childNode.InnerText);
                    }
                    if (string.Equals(childNode.Name, "ordernumber"))
                    {
                        retVal.Add ("ordernumber", childNode.InnerText);
                    }
                    if (string.Equals(childNode.Name, "currencyCostToBuy"))
                    {
                        retVal.Add ("currencyCostToBuy", childNode.InnerText);
                    }
                    if (string.Equals(childNode.Name, "minimumHackerLevel"))
                    {
                        retVal.Add ("minimumHackerLevel", childNode.InnerText);
                    }
                    if (string.Equals(childNode.Name, "videoName"))
                    {
                        retVal.Add ("videoName", childNode.InnerText);
                    }
                    if (string.Equals(childNode.Name, "smallVideoName"))
                    {
                        retVal.Add ("smallVideoName", childNode.InnerText);
                    }
                    if (string.Equals(childNode.Name, "imageName"))
                    {
                        retVal.Add ("imageName", childNode.InnerText);
                    }
                    if (string.Equals(childNode.Name, "dialogCue"))
                    {
                        retVal.Add ("dialogCue", childNode.InnerText);
                    }
                }
            }
        }
        // An empty dictionary comes back when the name is empty or no element matches, so Ability
        // fields stay null.
        return retVal;
    }
}
