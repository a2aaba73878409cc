/*
 * Opens the Android email composer through the Etcetera plugin with a customer-service message.
 * The body starts with blank lines for the user's text and then lists device details. When an
 * attachment array is given, it is first written as XML to a file in the temporary cache, and that
 * file's path is passed to the composer.
 */
using System.IO;
using System.Xml.Serialization;
using UnityEngine;

public static class EtceteraEmailWrapper
{
  public static void CompileCustomerServiceEmail(string[] attachment, bool usePurchasedEmail)
  {
    // When usePurchasedEmail is true, the purchased-customer address is used; otherwise the
    // general customer-service address is used.
    string recipient = !usePurchasedEmail ? EtceteraBridge.CUSTOMER_SERVICE_EMAIL_ADDRESS : EtceteraBridge.CUSTOMER_SERVICE_PURCHASED_EMAIL;
    string body = "\n\n\n\nDEVICE DATA:";
    body = body + "\nLanguage: " + Application.systemLanguage;
    body = body + "\nDevice: " + SystemInfo.deviceModel;
    body = body + "\nGraphics: " + SystemInfo.graphicsDeviceName + "; " + SystemInfo.graphicsDeviceVersion;
    body = body + "\nOS: " + SystemInfo.operatingSystem;
    // Reads the app's versionCode through JNI; if any Java call throws, the exception is swallowed
    // and the body is sent without a Version line.
    try
    {
      using (AndroidJavaClass androidJavaClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
      {
        using (AndroidJavaObject activity = androidJavaClass.GetStatic<AndroidJavaObject>("currentActivity"))
        {
          using (AndroidJavaObject application = activity.Call<AndroidJavaObject>("getApplication", new object[0]))
          {
            using (AndroidJavaObject packageManager = application.Call<AndroidJavaObject>("getPackageManager", new object[0]))
            {
              using (AndroidJavaObject packageInfo = packageManager.Call<AndroidJavaObject>("getPackageInfo", new object[2]
              {
                application.Call<string>("getPackageName", new object[0]),
                0
              }))
              {
                body = body + "\nVersion: " + packageInfo.Get<int>("versionCode");
              }
            }
          }
        }
      }
    }
    catch (AndroidJavaException)
    {
    }
    body += "\n";
    if (attachment != null)
    {
      string path = Path.Combine(Application.temporaryCachePath, "EmailedSavedData.xml");
      if (File.Exists(path))
        File.Delete(path);
      // The using block closes the file before the composer receives its path.
      using (FileStream fileStream = File.Create(path))
        new XmlSerializer(typeof (string[])).Serialize(fileStream, attachment);
      EtceteraAndroid.showEmailComposer(recipient, "[In-Game Customer Service]", body, false, path);
    }
    else
      EtceteraAndroid.showEmailComposer(recipient, "[In-Game Customer Service]", body, false);
  }
}
