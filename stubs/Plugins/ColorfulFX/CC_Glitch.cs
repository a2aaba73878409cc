// Stand-in for Colorful FX's glitch camera effect: a component to enable or disable; no image is changed (render only).
using UnityEngine;

public class CC_Glitch : MonoBehaviour
{
}
