// Stand-in for NGUI's UIRoot: the top of a UI hierarchy and the virtual screen height it lays out for.
using UnityEngine;

public class UIRoot : MonoBehaviour
{
	public enum Scaling
	{
		Flexible,
		Constrained,
	}

	public Scaling scalingStyle = Scaling.Constrained;
	public int manualHeight = 720;

	// Constrained keeps the manual height whatever the screen; Flexible uses the screen's height.
	public int activeHeight
	{
		get { return scalingStyle == Scaling.Constrained ? manualHeight : Screen.height; }
	}
}
