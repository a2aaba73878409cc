/*
 * Snapshots a despawned character: its primary combat effect, position, rotation, a copy of its
 * inventory and the time the data was written. CharacterSpawner creates and reloads these when
 * guards despawn and respawn. IsCharacterUnconsciousForever is what blocks respawning and triggers
 * loot and collectible handling. The time field has no SerializeThis attribute, unlike the other
 * four.
 */
using System;
using UnityEngine;

[DoNotSerializePublic]
public class CharacterStateData
{
    [SerializeThis]
    private CombatEffect _primaryCombatEffect;
    [SerializeThis]
    private Vector3 _position;
    [SerializeThis]
    private Quaternion _rotation;
    private Double _timeDataWritten;
    [SerializeThis]
    private MasterInventory _inventory;

    #region Properties

    public CombatEffect PrimaryCombatEffect
    {
        get { return _primaryCombatEffect; }
    }

    public Vector3 Position
    {
        get { return _position; }
    }

    public Quaternion Rotation
    {
        get { return _rotation; }
    }

    public Double TimeDataWritten
    {
        get { return _timeDataWritten; }
    }

    public MasterInventory Inventory
    {
        get { return _inventory; }
    }

    #endregion

    private CharacterStateData() { }

    /// <summary>
    /// The inventory is copied into a new MasterInventory, so later changes to the source do not
    /// alter the snapshot; a null inventory stays null.
    /// </summary>
    public CharacterStateData(CombatEffect primaryCombatEffect, Vector3 currentPosition, Quaternion currentRotation, MasterInventory inventory, double currentTime)
    {
        _primaryCombatEffect = primaryCombatEffect;
        _position = currentPosition;
        _rotation = currentRotation;
        _timeDataWritten = currentTime;
        if (inventory != null)
        {
            _inventory = new MasterInventory(null, null);
            _inventory.ReplaceWithInventory(inventory, false);
        }
        else
        {
            _inventory = null;
        }
    }

    /// <summary>
    /// True only for an unconscious effect with infinite TimeLeft: an effect with 30 seconds left
    /// returns false, and no effect at all returns false.
    /// </summary>
    public bool IsCharacterUnconsciousForever()
    {
        return _primaryCombatEffect != null && _primaryCombatEffect.IsUnconsciousEffect() && float.IsInfinity(_primaryCombatEffect.TimeLeft);
    }
}
