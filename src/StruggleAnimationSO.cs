/*
 * Describes one paired struggle as a winner part and a loser part. Each part has an Animator state
 * name, a weapon animation type and the opponent effect it applies against. Fulfills tests a
 * matchup, and GetStateHashes yields both parts' hashes.
 */
using System;
using UnityEngine;

public class StruggleAnimationSO : ScriptableObject
{
    [SerializeField]
    private PartnerAnimation winner;

    [SerializeField]
    private PartnerAnimation loser;

    public bool Fulfills(   Weapon.AnimationType winnerWeapon, Weapon.AnimationType loserWeapon, 
                            CombatEffect.EffectType winnerEffect, CombatEffect.EffectType loserEffect)
    {
        // The effects are crossed: the winner part's VersusEffect is compared with the loser's
        // effect, and the loser part's with the winner's.
        return winner.AnimType == winnerWeapon && winner.VersusEffect == loserEffect
                && loser.AnimType == loserWeapon && loser.VersusEffect == winnerEffect;
    }

    public void GetStateHashes(out int winnerState, out int loserState)
    {
        winnerState = winner.StateHash;
        loserState = loser.StateHash;
    }

    [System.Serializable]
    public class PartnerAnimation
    {
        [SerializeField]
        private string stateName;

        public string StateName => stateName;

        [SerializeField]
        private Weapon.AnimationType animType;

        public Weapon.AnimationType AnimType => animType;

        [SerializeField]
        private CombatEffect.EffectType versusEffect;

        public CombatEffect.EffectType VersusEffect => versusEffect; // This is the effect that the opponent has equipped

        /// <summary>
        /// Hashed on first read and cached, so a later change to stateName on the same instance is
        /// not reflected.
        /// </summary>
        public int StateHash => stateHash ?? (stateHash = Animator.StringToHash(stateName)).Value;

        private int? stateHash = null;
    }
}
