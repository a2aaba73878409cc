using System;
using UnityEngine;

/// <summary>
/// The player's status icon on the HUD: it shows what the player is doing, as the player reports it
/// through OnUpdateStatusUI, with the running variant when the action is run.
/// </summary>
public class UIStatus : MonoBehaviour
{
    public enum Action
    {
        NONE,
        IDLE,
        WALKING,
        INPUT_BLOCKED,
        ESCAPING,
        STEALING,
        VENT,
        OPEN_DOOR,
        INTERACTING_GENERIC,
        PICK_UP_ITEM_GENERIC,
        COVERING_WALK,
        COVERING_RUN,
        HIDING_GENERIC,
        HIDING_ALCOVE,
        HIDING_LOCKER,
        HIDING_WATERCOOLER,
        HIDING_LEAVE,
        ITEMCONTAINER_DESKBOX,
        ITEMCONTAINER_LOCKER,
        ITEMCONTAINER_WALLBOX,
        ATTACKING_TASE,
        ATTACKING_SPRAY,
        ATTACKING_SLEEP_GRENADE,
        ATTACKING_TEAR_GRENADE
    }

    public enum ActionModifier
    {
        NONE,
        RUN
    }

    [Serializable]
    public class ActionIcon
    {
        public Action action;
        public string spriteName;
        public string runSpriteName;
    }

    [SerializeField]
    private UISprite statusIcon = null;
    [SerializeField]
    private ActionIcon[] actionIcons = new ActionIcon[0];

    private Actor player;

    void Update()
    {
        // The player can spawn after the HUD, so the subscription waits for it.
        if (player == null)
        {
            player = Actor.GetPlayer();
            if (player != null)
            {
                player.OnUpdateStatusUI += HandleUpdateStatus;
            }
        }
    }

    void OnDestroy()
    {
        if (player != null)
        {
            player.OnUpdateStatusUI -= HandleUpdateStatus;
            player = null;
        }
    }

    private void HandleUpdateStatus(Action action, ActionModifier modifier)
    {
        if (statusIcon == null)
        {
            return;
        }

        for (int i = 0; i < actionIcons.Length; ++i)
        {
            if (actionIcons[i].action == action)
            {
                bool run = modifier == ActionModifier.RUN && !string.IsNullOrEmpty(actionIcons[i].runSpriteName);
                statusIcon.spriteName = run ? actionIcons[i].runSpriteName : actionIcons[i].spriteName;
                statusIcon.enabled = true;
                return;
            }
        }
        statusIcon.enabled = false;
    }
}
