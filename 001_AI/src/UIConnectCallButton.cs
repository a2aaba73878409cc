using UnityEngine;

public class UIConnectCallButton : MonoBehaviour
{
}
