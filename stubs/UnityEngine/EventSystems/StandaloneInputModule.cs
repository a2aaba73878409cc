// Stand-in for UnityEngine.EventSystems.StandaloneInputModule: mouse, keyboard and pad input for the UI (no input here).
namespace UnityEngine.EventSystems
{
	public class StandaloneInputModule : BaseInputModule
	{
	}
}
