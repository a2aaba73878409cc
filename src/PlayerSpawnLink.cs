using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A named place where the player spawns: where a scene transition arrives (a scene link) or a
/// checkpoint the player walks through. The current link is the one whose ID the player's spawn
/// data names, else the first link in the scene.
/// </summary>
public class PlayerSpawnLink : MonoBehaviour
{
    public static event Action<PlayerSpawnLink> OnNewPlayerSpawnLinkEncountered;

    private static readonly List<PlayerSpawnLink> enabledLinks = new List<PlayerSpawnLink>();

    [SerializeField]
    private string linkID = string.Empty;
    [SerializeField]
    private bool isSceneLink = false;
    [SerializeField]
    private bool isCheckpointSave = false;
    [SerializeField]
    private Transform spawnPoint = null;
    [SerializeField]
    private BioCam initialCamera = null;
    [SerializeField]
    private bool autoFrameHope = true;

    public string LinkID
    {
        get { return linkID; }
    }

    public bool IsSceneLink
    {
        get { return isSceneLink; }
    }

    public bool IsCheckpointSave
    {
        get { return isCheckpointSave; }
    }

    public bool AutoFrameHope
    {
        get { return autoFrameHope; }
    }

    public static PlayerSpawnLink GetCurrentPlayerSpawnLink()
    {
        PlayerSpawnSaveData spawnSaveData = GlobalSingletonWrapper<ProgressionMgr>.Instance != null
            ? GlobalSingletonWrapper<ProgressionMgr>.Instance.CurrentPlayerSpawnSaveData
            : null;
        if (spawnSaveData != null && spawnSaveData.UsePlayerSpawnLinkID)
        {
            for (int i = 0; i < enabledLinks.Count; ++i)
            {
                if (enabledLinks[i].linkID == spawnSaveData.PlayerSpawnLinkID)
                {
                    return enabledLinks[i];
                }
            }
        }
        return enabledLinks.Count > 0 ? enabledLinks[0] : null;
    }

    public Vector3 GetSpawnPosition()
    {
        return (spawnPoint != null ? spawnPoint : transform).position;
    }

    public BioCam GetInitialCamera()
    {
        return initialCamera;
    }

    /// <summary>
    /// The player reached this link: listeners (ProgressionMgr) take it as the spawn point.
    /// </summary>
    public void Encountered()
    {
        if (OnNewPlayerSpawnLinkEncountered != null)
        {
            OnNewPlayerSpawnLinkEncountered(this);
        }
    }

    private void OnEnable()
    {
        enabledLinks.Add(this);
    }

    private void OnDisable()
    {
        enabledLinks.Remove(this);
    }

    /// <summary>
    /// The player walking through a checkpoint link saves there.
    /// </summary>
    private void OnTriggerEnter(Collider other)
    {
        Actor player = Actor.GetPlayer();
        if (player != null && Actor.GetActorFromCollider(other, true) == player)
        {
            Encountered();
            if (isCheckpointSave && GlobalSingletonWrapper<SaveLoadMgr>.Instance != null)
            {
                GlobalSingletonWrapper<SaveLoadMgr>.Instance.PlayerSpawnLinkCheckpointSave();
            }
        }
    }
}
