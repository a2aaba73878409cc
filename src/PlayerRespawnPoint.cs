using System;
using UnityEngine;

/// <summary>
/// A place the player is put back at; OnRespawn tells the listeners (the autosave) that the
/// player was put back.
/// </summary>
public class PlayerRespawnPoint : MonoBehaviour
{
    public static event Action OnRespawn;

    [SerializeField]
    private Transform spawnTransform = null;

    public Transform SpawnTransform
    {
        get { return spawnTransform != null ? spawnTransform : transform; }
    }

    /// <summary>
    /// Puts the player at this point; false without a player.
    /// </summary>
    public bool RespawnPlayer()
    {
        Actor player = Actor.GetPlayer();
        if (player == null)
        {
            return false;
        }
        player.transform.position = SpawnTransform.position;
        player.transform.rotation = SpawnTransform.rotation;
        if (OnRespawn != null)
        {
            OnRespawn();
        }
        return true;
    }
}
