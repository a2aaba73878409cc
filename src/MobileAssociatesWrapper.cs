/*
 * Wraps Amazon's Mobile Associates Java API through Unity's JNI bridge. Initialize must run first:
 * on the Android UI thread it stores the AssociatesAPI class in a static field and initializes it
 * with a config. OpenLink later uses that field to open the retail page for a product ID.
 */
using UnityEngine;

public class MobileAssociatesWrapper : MonoBehaviour
{
  private static AndroidJavaClass AssociatesAPI;

  public static void Initialize()
  {
    AndroidJNI.AttachCurrentThread();
    AndroidJavaObject unityActivity = new AndroidJavaClass("com.unity3d.player.UnityPlayer").GetStatic<AndroidJavaObject>("currentActivity");
    unityActivity.Call("runOnUiThread", new object[1]
    {
      new AndroidJavaRunnable(() =>
      {
        MobileAssociatesWrapper.AssociatesAPI = new AndroidJavaClass("com.amazon.device.associates.AssociatesAPI");
        AndroidJavaObject androidJavaObject = new AndroidJavaObject("com.amazon.device.associates.AssociatesAPI$Config", new object[2]
        {
          "YOUR_ASSOCIATES_APP_KEY",
          unityActivity
        });
        MobileAssociatesWrapper.AssociatesAPI.CallStatic("initialize", new object[1]
        {
          androidJavaObject
        });
      })
    });
  }

  /// <summary>
  /// If this is called before the UI-thread runnable from Initialize has run, AssociatesAPI is
  /// still null and the call throws.
  /// </summary>
  public static void OpenLink(string productID)
  {
    AndroidJavaObject androidJavaObject = new AndroidJavaObject("com.amazon.device.associates.OpenProductPageRequest", new object[1]
    {
      productID
    });
    MobileAssociatesWrapper.AssociatesAPI.CallStatic<AndroidJavaObject>("getLinkService", new object[0]).Call("openRetailPage", new object[1]
    {
      androidJavaObject
    });
  }
}
