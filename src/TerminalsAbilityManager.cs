using UnityEngine;

/// <summary>
/// The abilities a terminal sells, one per display panel, and the one being looked at.
/// </summary>
public class TerminalsAbilityManager : MonoBehaviour
{
    /// <summary>
    /// One ability on sale: its place on the terminal, its price and the hacker level it needs.
    /// An empty place has no ability and is not valid.
    /// </summary>
    public class Ability
    {
        public readonly int id;
        public readonly int cost;
        public readonly int unlockLevel;
        private readonly global::Ability ability;
        private readonly bool unlocked;

        public Ability(global::Ability ability, int id, int cost, int unlockLevel, bool unlocked)
        {
            this.ability = ability;
            this.id = id;
            this.cost = cost;
            this.unlockLevel = unlockLevel;
            this.unlocked = unlocked;
        }

        public global::Ability Definition
        {
            get { return ability; }
        }

        public bool Valid
        {
            get { return ability != null; }
        }

        public bool Unlocked
        {
            get { return unlocked || (ability != null && ability.Unlocked); }
        }

        public string ImageName
        {
            get { return ability.ImageName; }
        }

        public string FriendlyName
        {
            get { return ability.FriendlyName; }
        }

        public string VideoName
        {
            get { return ability.VideoName; }
        }

        public string SmallVideoName
        {
            get { return ability.SmallVideoName; }
        }
    }

    public static Ability currentAbility;

    private Ability[] abilitysList = new Ability[0];

    public Ability[] AbilitysList
    {
        get { return abilitysList; }
    }

    /// <summary>
    /// An empty place of the list stands as an invalid ability at its index.
    /// </summary>
    public void InitializeAbilitySelection(Ability[] abilities)
    {
        abilitysList = new Ability[abilities.Length];
        for (int i = 0; i < abilities.Length; ++i)
        {
            abilitysList[i] = abilities[i] ?? new Ability(null, i, 0, 0, false);
        }
        currentAbility = null;
    }

    void OnDestroy()
    {
        currentAbility = null;
    }
}
