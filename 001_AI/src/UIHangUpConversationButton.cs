using UnityEngine;

public class UIHangUpConversationButton : MonoBehaviour
{
}
