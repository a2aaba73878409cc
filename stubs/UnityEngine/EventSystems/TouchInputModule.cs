// Stand-in for UnityEngine.EventSystems.TouchInputModule: touch input for the UI (no input here).
namespace UnityEngine.EventSystems
{
	public class TouchInputModule : BaseInputModule
	{
	}
}
