using UnityEngine;

/// <summary>
/// The network-mode effects of one NPC: the BaseNPCFX components under it, shown for the abilities
/// the player has unlocked.
/// </summary>
public class NPCNetworkModeFX : MonoBehaviour
{
    [SerializeField]
    private Actor actor;

    public Actor Actor
    {
        get
        {
            if (actor == null)
            {
                actor = GetComponentInParent<Actor>();
            }
            return actor;
        }
    }

    public void ShowUnlockedFX()
    {
        BaseNPCFX[] effects = GetComponentsInChildren<BaseNPCFX>();
        for (int i = 0; i < effects.Length; i++)
        {
            effects[i].Actor = Actor;
            effects[i].Show();
        }
    }

    public void HideUnlockedFX()
    {
        BaseNPCFX[] effects = GetComponentsInChildren<BaseNPCFX>();
        for (int i = 0; i < effects.Length; i++)
        {
            effects[i].Hide();
        }
    }
}
