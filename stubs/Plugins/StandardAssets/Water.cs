// Stand-in for the Standard Assets water: keeps its mode; no reflection or refraction is rendered (render only).
using UnityEngine;

public class Water : MonoBehaviour
{
	public enum WaterMode
	{
		Simple = 0,
		Reflective = 1,
		Refractive = 2
	}

	public WaterMode m_WaterMode = WaterMode.Refractive;
}
