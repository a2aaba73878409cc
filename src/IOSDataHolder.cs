/*
 * Exposes app and service configuration strings from the same Resources prefab that
 * GameCenterIDsList reads, loaded lazily through the instance property.
 */
using UnityEngine;

public class IOSDataHolder : MonoBehaviour
{
	#region Primary Singleton Elements
	public static IOSDataHolder instance
	{
		get
		{
			// Same lazy load as GameCenterIDsList: the component is read off the prefab asset, and
			// a missing prefab sets a flag that makes every later access log an error.
			if(_instance == null)
			{
				GameObject prefab = Resources.Load("iOSFeatures/iOSDataHolder") as GameObject;
				if(prefab != null)
				{
					_instance = prefab.GetComponent<IOSDataHolder>();	
				}
				else
				{
					instanceNotFound = true;
					_instance = new IOSDataHolder();
				}
			}
			if(instanceNotFound)
			{
				Debug.LogError("[GameCenterIDsList] instance not found");
			}
			return _instance;
		}
	}
	private static IOSDataHolder _instance;
	private static bool instanceNotFound = false;
	#endregion
	
	public string appID;
	public string urbanAirshipAppKey;
	public string urbanAirshipAppSecret;
	
	public string loggerIPFileURL;
}
