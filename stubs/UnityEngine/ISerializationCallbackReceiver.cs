// Stand-in for UnityEngine.ISerializationCallbackReceiver: told after a script's serialized values are in place.
namespace UnityEngine
{
	public interface ISerializationCallbackReceiver
	{
		void OnBeforeSerialize();

		void OnAfterDeserialize();
	}
}
