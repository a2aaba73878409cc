/*
 * Links several cameras so that one camera's sighting alerts a shared set of NPCs. Start
 * subscribes AlertNpcs to each non-null camera's alert event and sends each one an enable request.
 * Later enabling or disabling of this component adds or withdraws those requests. Each alert goes
 * to the actor of every listed spawner and to every directly listed actor.
 */
using UnityEngine;
using BioCamSystem;

/// <summary>
/// An object for connecting multiple BioCamAI to work as a group. That is, one BioCamAI which detects a target will alert every related NPC and BioCamAI.
/// </summary>
public class BioCamAIGroup : MonoBehaviour
{
    [SerializeField]
    private BioCamAI[] cams;

    [SerializeField]
    private BaseNPCSpawner[] npcs;

    [SerializeField]
    private Actor[] nonSpawnerNpcs;

    /// <summary>
    /// In Unity, OnEnable runs before Start. This flag stops that first OnEnable from sending a
    /// second enable request on top of the one Start sends.
    /// </summary>
    private bool hasRunStart = false;

    private void Start()
    {
        for (int i = 0; i < cams.Length; i++)
        {
            if (cams[i] != null)
            {
                cams[i].OnAlertNPC += AlertNpcs;
                cams[i].EnableCounter.Request(true);
            }
        }
        hasRunStart = true;
    }

    private void OnEnable()
    {
        if (hasRunStart)
        {
            EnableAIControl(true);
        }
    }

    private void OnDisable()
    {
        EnableAIControl(false);
    }

    private void EnableAIControl(bool enable)
    {
        for (int i = 0; i < cams.Length; i++)
        {
            if (cams[i] != null)
            {
                cams[i].EnableCounter.Request(enable);
            }
        }
    }

    private void AlertNpcs(Actor target, BioCamAI alerter)
    {
        for (int i = 0; i < npcs.Length; i++)
        {
            // Every spawner entry must be non-null. A spawner whose SpawnedActor is null is
            // skipped by AlertNpc's own null check.
            AlertNpc(npcs[i].SpawnedActor, target, alerter);
        }
        for (int i = 0; i < nonSpawnerNpcs.Length; i++)
        {
            AlertNpc(nonSpawnerNpcs[i], target, alerter);
        }
    }

    private void AlertNpc(Actor npc, Actor target, BioCamAI alerter)
    {
        if (npc != null && npc.enabled && npc.AwarenessMgr != null && !npc.IsIncapacitated())
        {
            // When the NPC's sensors accept the target, the NPC jumps to its maximum awareness of
            // the target, marked as informed. Otherwise it is sent to investigate the position of
            // the camera that raised the alert.
            if (npc.Sensors.Inform(target.gameObject))
            {
                npc.AwarenessMgr.SetTargetAwarenessRating(target.gameObject, npc.AwarenessMgr.MaxRating, SenseTypes.Informed);
            }
            else
            {
                npc.SetInvestigationTarget(alerter.gameObject);
            }
        }
    }
}
