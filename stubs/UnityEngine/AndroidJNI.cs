// Stand-in for UnityEngine.AndroidJNI: there is no Java VM, so thread attachment does nothing.
namespace UnityEngine
{
	public static class AndroidJNI
	{
		public static int AttachCurrentThread()
		{
			return 0;
		}

		public static int DetachCurrentThread()
		{
			return 0;
		}
	}
}
