// Stand-in for UnityEngine.EventSystems.BaseInputModule: the base of the modules that feed input to the UI (no input here).
namespace UnityEngine.EventSystems
{
	public abstract class BaseInputModule : MonoBehaviour
	{
	}
}
