using UnityEngine;

/// <summary>
/// An effect a weapon or a grapple left on an actor, counting down until it wears off. An infinite
/// duration never wears off.
/// </summary>
[DoNotSerializePublic]
public class CombatEffect
{
    public enum EffectType
    {
        NoEffect,
        TearGas,
        SleepGas,
        Tase,
        Blind,
        Death,
    }

    public enum Status
    {
        ACTIVE,
        FINISHED,
    }

    [SerializeThis]
    private EffectType _effect;
    [SerializeThis]
    private bool _fromGrapple;
    [SerializeThis]
    private float _timeLeft;
    [SerializeThis]
    private Facing _incomingAttackFacing;

    public EffectType Effect
    {
        get { return _effect; }
    }

    public bool FromGrapple
    {
        get { return _fromGrapple; }
    }

    public float TimeLeft
    {
        get { return _timeLeft; }
        set { _timeLeft = value; }
    }

    private CombatEffect() { }

    public CombatEffect(EffectType effect, bool fromGrapple, float duration, Facing incomingAttackFacing)
    {
        Set(effect, fromGrapple, duration, incomingAttackFacing);
    }

    private void Set(EffectType effect, bool fromGrapple, float duration, Facing incomingAttackFacing)
    {
        _effect = effect;
        _fromGrapple = fromGrapple;
        _timeLeft = duration;
        _incomingAttackFacing = incomingAttackFacing;
    }

    /// <summary>
    /// Counts the time left down by one frame.
    /// </summary>
    public Status Update()
    {
        _timeLeft -= Time.deltaTime;
        return _timeLeft > 0.0f ? Status.ACTIVE : Status.FINISHED;
    }

    public float GetEffectCountdown()
    {
        return Mathf.Max(_timeLeft, 0.0f);
    }

    public bool IsUnconsciousEffect()
    {
        return IsUnconsciousEffect(_effect);
    }

    public bool IsDeathEffect()
    {
        return _effect == EffectType.Death;
    }

    public CombatEffect Copy()
    {
        return new CombatEffect(_effect, _fromGrapple, _timeLeft, _incomingAttackFacing);
    }

    /// <summary>
    /// Sleep gas, a tase and death knock the actor out; tear gas and blinding only stun.
    /// </summary>
    public static bool IsUnconsciousEffect(EffectType effect)
    {
        return effect == EffectType.SleepGas || effect == EffectType.Tase || effect == EffectType.Death;
    }

    public static CombatEffect Copy(CombatEffect effect)
    {
        return effect != null ? effect.Copy() : null;
    }

    /// <summary>
    /// Overwrites the effect in place, or creates it when there is none.
    /// </summary>
    public static void ApplyEffect(ref CombatEffect combatEffect, EffectType effect, bool fromGrapple, float duration, Facing incomingAttackFacing)
    {
        if (combatEffect == null)
        {
            combatEffect = new CombatEffect(effect, fromGrapple, duration, incomingAttackFacing);
        }
        else
        {
            combatEffect.Set(effect, fromGrapple, duration, incomingAttackFacing);
        }
    }
}
