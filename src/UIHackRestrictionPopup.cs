/*
 * Show activates the popup and fills its label and sprite from the first configured message whose
 * type matches, adding the hacker level for a level restriction. The client passed to Show is
 * called when the close button is clicked. Close forgets that client and hides the popup.
 */
using System;
using UnityEngine;

/// <summary>
/// The popup of a hack widget that tells why the hack failed: which restriction stands in the way,
/// with the hacker level needed for a level restriction. Its close button tells the widget.
/// </summary>
public class UIHackRestrictionPopup : MonoBehaviour
{
    [Serializable]
    public class RestrictionMessage
    {
        public UIHackWidget.UsageRestrictionItemTypes type;
        public string messageLocId;
        public string spriteName;
    }

    [SerializeField]
    private RestrictionMessage[] messages = new RestrictionMessage[0];
    [SerializeField]
    private UILabel messageLabel = null;
    [SerializeField]
    private UISprite restrictionSprite = null;
    [SerializeField]
    private GenericUIClickButtonCallback closeButton = null;

    /// <summary>
    /// Held from Show until Close; while it is null a close click does nothing.
    /// </summary>
    private IUIHackRestrictionPopupClient client;

    void Awake()
    {
        if (closeButton != null)
        {
            // The button only notifies the client; hiding is left to a Close call.
            closeButton.RegisterCallback(HandleCloseButton);
        }
    }

    public void Show(UIHackWidget.UsageRestrictionItemTypes type, BioHack hack, IUIHackRestrictionPopupClient client)
    {
        this.client = client;
        gameObject.SetActive(true);

        // With no matching message the popup still shows, its label and sprite left as they were.
        for (int i = 0; i < messages.Length; ++i)
        {
            if (messages[i].type != type)
            {
                continue;
            }

            if (messageLabel != null)
            {
                string text = HardcodedLocalizedTextManager.getLocalizedString(messages[i].messageLocId);
                if (type == UIHackWidget.UsageRestrictionItemTypes.HACK_LEVEL && hack != null)
                {
                    // The level follows after a space, so a required level of 3 ends the text with
                    // " 3"; without a hack nothing is added.
                    text += " " + hack.HackerLevel;
                }
                messageLabel.text = text;
            }
            if (restrictionSprite != null)
            {
                restrictionSprite.spriteName = messages[i].spriteName;
            }
            return;
        }
    }

    public void Close()
    {
        client = null;
        gameObject.SetActive(false);
    }

    private void HandleCloseButton()
    {
        if (client != null)
        {
            client.HandleOnRestrictionClose();
        }
    }
}
