/*
 * Binds static Java helper classes for the widget and forwards group, list entry, clear and
 * populate requests to them over JNI. Initialize must run first, because the other methods call
 * through the class references it stores.
 */
using UnityEngine;

public class HeroWidgetWrapper
{
	static AndroidJavaClass HeroWidgetPopulator;
	static AndroidJavaClass HeroWidgetListActivity;
	
	static public void Initialize()
	{
		Debug.Log("Initializing Hero Widget");
		// Attaches the calling thread to the Java VM before any Java class is touched.
		AndroidJNI.AttachCurrentThread();
		
		HeroWidgetPopulator 		= new AndroidJavaClass("com.bratara.HeroUnityLib.HeroWidgetPopulator");
		HeroWidgetListActivity 		= new AndroidJavaClass("com.bratara.HeroUnityLib.HeroWidgetListActivity");
		
		using (AndroidJavaClass UnityPlayer = new AndroidJavaClass( "com.unity3d.player.UnityPlayer" ))
		{
			using (AndroidJavaObject currentActivity = UnityPlayer.GetStatic<AndroidJavaObject>("currentActivity"))
			{
				HeroWidgetPopulator.CallStatic("initailizePopulator");
				// The current Unity activity is handed to the Java side while its reference is
				// still held by the using block.
				HeroWidgetListActivity.CallStatic("initializeHeroWidget", currentActivity);
			}
		}

		// After the Java side is set up, a HeroWidgetReceiver object is created and kept across
		// scene loads.
		var gameObject = new GameObject("HeroWidgetReceiver");
		gameObject.AddComponent<HeroWidgetReceiver>();
		GameObject.DontDestroyOnLoad(gameObject);
	}
	
	static public int CreateNewGroup(string name)
	{
		return HeroWidgetPopulator.CallStatic<int>("createNewGroup", new object[] { name });
	}
	
	/// <summary>
	/// The group name, text array and uri array are passed in that order as the Java method's
	/// arguments, and its int result is returned unchanged.
	/// </summary>
	static public int CreateNewListEntry(string groupName, string[] text, string[] uris)
	{
		return HeroWidgetPopulator.CallStatic<int>("createNewListEntry", new object[] { groupName, text, uris });
	}

	static public void ClearWidget()
	{
		HeroWidgetPopulator.CallStatic("clearWidget");
	}
	
	static public int PopulateWidget()
	{
		return HeroWidgetPopulator.CallStatic<int>("populateWidget");
	}
}
