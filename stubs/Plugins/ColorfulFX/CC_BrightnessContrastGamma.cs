// Stand-in for Colorful FX's brightness/contrast/gamma camera effect: keeps its settings; no image is changed (render only).
using UnityEngine;

public class CC_BrightnessContrastGamma : MonoBehaviour
{
	public float redCoeff;
}
