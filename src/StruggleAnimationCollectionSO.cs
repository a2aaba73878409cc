/*
 * Chooses a paired struggle animation for two combatants. A candidate must be in the winner's
 * winning list and the loser's losing list and must match both weapons and both effects. One
 * candidate is picked at random and its two state hashes are returned.
 */
using System.Collections.Generic;
using UnityEngine;

public class StruggleAnimationCollectionSO : ScriptableObject
{
    [SerializeField]
    private StruggleAnimationSO[] winningAnimations = default;

    [SerializeField]
    private StruggleAnimationSO[] losingAnimations = default;

    /// <summary>
    /// Static scratch buffer shared by all calls and emptied before each call returns.
    /// </summary>
    static private List<StruggleAnimationSO> cachedList = new List<StruggleAnimationSO>(4);

    static public bool GetAnimationHashes(StruggleAnimationCollectionSO winnerAnims, StruggleAnimationCollectionSO loserAnims,
                                            Weapon.AnimationType winerWeapon, Weapon.AnimationType loserWeapon, 
                                            CombatEffect.EffectType winnerEffect, CombatEffect.EffectType loserEffect,
                                            out int winnerAnimHash, out int loserAnimHash)
    {
        for(int i = 0; i < winnerAnims.winningAnimations.Length; ++i)
        {
            // Membership is checked against the loser's losing array, so an asset listed on only
            // one side is never chosen.
            if(CamoArrayUtil.Contains(loserAnims.losingAnimations, winnerAnims.winningAnimations[i])
                && winnerAnims.winningAnimations[i].Fulfills(winerWeapon, loserWeapon, winnerEffect, loserEffect))
            {
                cachedList.Add(winnerAnims.winningAnimations[i]);
            }
        }

        bool success = cachedList.Count > 0;

        if(success)
        {
            // The integer overload of Random.Range excludes the maximum, so each index from 0 to
            // Count-1 is equally likely.
            StruggleAnimationSO selected = cachedList[Random.Range(0, cachedList.Count)];
            selected.GetStateHashes(out winnerAnimHash, out loserAnimHash);
        }
        else
        {
            // With no candidate, both hashes are set to AnimHashes.noAnimation and false is
            // returned.
            winnerAnimHash = AnimHashes.noAnimation;
            loserAnimHash = AnimHashes.noAnimation;
        }

        cachedList.Clear();

        return success;
    }
}
