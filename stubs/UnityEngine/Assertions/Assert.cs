// Stands in for UnityEngine.Assertions.Assert: the namespace the game imports; nothing in it is called.
namespace UnityEngine.Assertions
{
	public static class Assert
	{
	}
}
