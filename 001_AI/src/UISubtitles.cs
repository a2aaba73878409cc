using UnityEngine;

public class UISubtitles : MonoBehaviour
{
}
