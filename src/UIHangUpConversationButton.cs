using System;
using UnityEngine;

/// <summary>
/// The phone call's hang-up button; a click asks to end the conversation.
/// </summary>
public class UIHangUpConversationButton : MonoBehaviour
{
    public event Action HangUpConversation;

    void OnClick()
    {
        if (HangUpConversation != null)
        {
            HangUpConversation();
        }
    }
}
