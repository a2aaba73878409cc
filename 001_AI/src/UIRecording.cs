using UnityEngine;

public class UIRecording : MonoBehaviour
{
}
