// Stand-in for NGUI's UIAnchor: marks an object that NGUI keeps at a side of the screen; nothing is laid out here.
using UnityEngine;

public class UIAnchor : MonoBehaviour
{
}
