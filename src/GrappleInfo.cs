using UnityEngine;

/// <summary>
/// The shared record of one capture struggle between an initiator and a defender: who wins, the
/// weapons each side fires, and where each is placed for the paired animation.
/// </summary>
public class GrappleInfo
{
    /// <summary>
    /// Seconds over which both actors are moved from their start to their end alignment.
    /// </summary>
    public const float SlerpTime = 0.4f;

    public struct Alignment
    {
        public Vector3 position;
        public Vector3 heading;

        public Alignment(Vector3 position, Vector3 heading)
        {
            this.position = position;
            this.heading = heading;
        }
    }

    public class Participant
    {
        private readonly Actor actor;
        private WeaponItem weaponItem;

        public Participant(Actor actor)
        {
            this.actor = actor;
            NonWeaponAttackEffect = CombatEffect.EffectType.NoEffect;
        }

        public Actor Actor
        {
            get { return actor; }
        }

        public WeaponItem WeaponItem
        {
            get { return weaponItem; }
        }

        public Weapon Weapon
        {
            get { return weaponItem != null ? weaponItem.Weapon : null; }
        }

        public int ShotsToBeFired { get; set; }
        public int ShotsAlreadyFired { get; set; }

        public int ShotsRemaining
        {
            get { return ShotsToBeFired - ShotsAlreadyFired; }
        }

        public CombatEffect.EffectType NonWeaponAttackEffect { get; set; }

        public Alignment LerpStart { get; set; }
        public Alignment LerpEnd { get; set; }

        public void SetWeapon(WeaponItem item)
        {
            weaponItem = item;
        }

        /// <summary>
        /// The paired clip marks each shot with the fire curve.
        /// </summary>
        public bool CheckFiring()
        {
            Animator animator = actor.GetAnimator();
            return animator != null && animator.GetFloat(AnimHashes.fire) > 0.1f;
        }

        public Weapon.AnimationType GetWeaponAnimationType()
        {
            return Weapon != null ? Weapon.GetAnimationType() : Weapon.AnimationType.NONE;
        }

        public CombatEffect.EffectType GetAttackEffect()
        {
            return Weapon != null ? Weapon.EffectType : NonWeaponAttackEffect;
        }
    }

    private readonly Participant initiator;
    private readonly Participant defender;
    private Participant winner;

    public GrappleInfo(Actor initiatorActor, Actor defenderActor)
    {
        initiator = new Participant(initiatorActor);
        defender = new Participant(defenderActor);
        CurrentSlerpTime = 0.0f;
    }

    public Participant Initiator
    {
        get { return initiator; }
    }

    public Participant Defender
    {
        get { return defender; }
    }

    public Participant Winner
    {
        get { return winner; }
    }

    public Actor InitiatorActor
    {
        get { return initiator.Actor; }
    }

    public Actor DefenderActor
    {
        get { return defender.Actor; }
    }

    public Actor WinningActor
    {
        get { return winner != null ? winner.Actor : null; }
    }

    public Actor LosingActor
    {
        get { return winner != null ? GetOtherActor(winner.Actor) : null; }
    }

    public float CurrentSlerpTime { get; set; }

    public void SetWinner(Actor actor)
    {
        winner = GetInfo(actor);
    }

    /// <summary>
    /// Null for an actor that takes no part in this grapple.
    /// </summary>
    public Participant GetInfo(Actor actor)
    {
        if (actor == initiator.Actor)
        {
            return initiator;
        }

        return actor == defender.Actor ? defender : null;
    }

    public Actor GetOtherActor(Actor actor)
    {
        if (actor == initiator.Actor)
        {
            return defender.Actor;
        }

        return actor == defender.Actor ? initiator.Actor : null;
    }

    /// <summary>
    /// Picks the paired states from the winner's winning set and the loser's losing set, and hands
    /// them back as the initiator's and the defender's.
    /// </summary>
    public bool GetAnimationHashes(out int initiatorAnimHash, out int defenderAnimHash)
    {
        Participant loser = winner == initiator ? defender : initiator;

        int winnerAnimHash = AnimHashes.noAnimation;
        int loserAnimHash = AnimHashes.noAnimation;
        bool found = winner != null && winner.Actor.StruggleAnimations != null && loser.Actor.StruggleAnimations != null
            && StruggleAnimationCollectionSO.GetAnimationHashes(winner.Actor.StruggleAnimations, loser.Actor.StruggleAnimations,
                winner.GetWeaponAnimationType(), loser.GetWeaponAnimationType(),
                winner.GetAttackEffect(), loser.GetAttackEffect(),
                out winnerAnimHash, out loserAnimHash);

        initiatorAnimHash = winner == initiator ? winnerAnimHash : loserAnimHash;
        defenderAnimHash = winner == initiator ? loserAnimHash : winnerAnimHash;
        return found;
    }

    /// <summary>
    /// Drops the weapons and the result. The two actors stay known, so each can still find the
    /// other afterwards.
    /// </summary>
    public void Dispose()
    {
        initiator.SetWeapon(null);
        defender.SetWeapon(null);
        winner = null;
        CurrentSlerpTime = 0.0f;
    }

    /// <summary>
    /// The integer the struggle-enter animation takes: 1 turns the defender around first.
    /// </summary>
    public static int GetStruggleTurnaroundAnimationValue(bool backFacing)
    {
        return backFacing ? 1 : 0;
    }
}
