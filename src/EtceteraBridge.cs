/*
 * Static entry point for native platform features: alerts, rate-this-app prompts, push
 * registration, movie playback, email and text prompts. Only the email methods contain logic here;
 * the other methods, including the two composer methods that the email methods end in, have empty
 * bodies. Both email builders append the same device block (system language, device model, OS)
 * after the message text. When an attachment is given, the string array is written to a temp XML
 * file, read back as raw bytes and passed to the attachment composer. AppleAlertButtonData carries
 * a label and an optional callback for CallAppleAlert.
 */
using UnityEngine;
using System.Text;
using System.Xml.Serialization;
using System;
using System.IO;

public static class EtceteraBridge
{
    #region Constant Variables

    /// <summary>
    /// CompileCustomerServiceEmail chooses between this and the next address by its
    /// usePurchasedEmail flag, while ComposeComlaintEmail always uses this one.
    /// </summary>
    public static readonly string CUSTOMER_SERVICE_EMAIL_ADDRESS = "support.android@studio.example";
    public static readonly string CUSTOMER_SERVICE_PURCHASED_EMAIL = "support.android@studio.example";
    #endregion

    #region Apple Alert Methods

    public static void CallAppleAlert(string title, string message, params AppleAlertButtonData[] myAlertButtonData)
    {
    }

    #endregion

    #region Rate This App Methods

    public static void CallRateThisApp(string title, string message)
    {
    }

    public static void CallRateThisApp(int launchCount, float hoursBetweenPrompts, string title, string message)
    {
    }

    #endregion

    #region PushNotification Methods

    public static void RegisterForPushNotifications()
    {
    }

    #endregion

    #region Media Methods

    public static void PlayMessedMovieFile(string fileDirectory)
    {
    }

    #endregion

    #region Email Methods

    /// <summary>
    /// Returns true on every call without checking the device.
    /// </summary>
    public static bool isEmailReady { get { return true; } }

    /// <summary>
    /// The body starts with four newlines so the device data sits below blank space for the user's
    /// own text; a null attachment skips the file work and sends a plain email.
    /// </summary>
    public static void CompileCustomerServiceEmail(string[] attachment, bool usePurchasedEmail)
    {
        // compile email
        string emailAddress = usePurchasedEmail ? CUSTOMER_SERVICE_PURCHASED_EMAIL : CUSTOMER_SERVICE_EMAIL_ADDRESS;
        string emailBody = "\n\n\n\nDEVICE DATA:";
        emailBody += "\nLanguage: " + Application.systemLanguage;
        emailBody += "\nDevice: " + SystemInfo.deviceModel;
        emailBody += "\nOS: " + SystemInfo.operatingSystem;

        // compile attachment
        if (attachment != null)
        {
            // first we need to store the attachment into a file we can reference
            string fileLocation = Path.GetTempPath() + "EmailedSavedData.xml";
            // The fixed file name is reused on every call, so any file left by an earlier call is
            // deleted before a new one is created.
            if (File.Exists(fileLocation))
            {
                File.Delete(fileLocation);
            }

            using (FileStream fileStream = File.Create(fileLocation))
            {
                // Serializes the whole string array as one XML document into the temp file.
                XmlSerializer serializer = new XmlSerializer(typeof(string[]));
                serializer.Serialize(fileStream, attachment);
            }

            // never more than a few kilobytes so this should be fine
            byte[] data = new byte[0];
            // The Unicode encoding on the reader only affects character reads; ReadBytes returns
            // the file's raw bytes, here all of them, since the length is cast to int.
            using (FileStream file = File.OpenRead(fileLocation))
            {
                using (BinaryReader binaryReader = new BinaryReader(file, Encoding.Unicode))
                {
                    data = binaryReader.ReadBytes((int)file.Length);
                }
            }

            // The file name passed on is just "EmailedSavedData.xml", taken from the temp path,
            // and the body is sent as plain text.
            ShowMailComposerWithAttachment(data, "text/xml", Path.GetFileName(fileLocation), emailAddress, "[In-Game Customer Service]", emailBody, false);
        }
        else // no attachment
        {
            ShowMailComposer(emailAddress, "[In-Game Customer Service]", emailBody, false);
        }
    }

    /// <summary>
    /// Four localized strings separated by blank lines form the body, followed by the same device
    /// block as CompileCustomerServiceEmail, and it is always sent to the non-purchased address.
    /// </summary>
    public static void ComposeComlaintEmail()
    {
        string emailBody = string.Empty;
        emailBody += HardcodedLocalizedTextManager.getLocalizedString("EtceteraBridge42837744");
        emailBody += "\n\n\n";
        emailBody += HardcodedLocalizedTextManager.getLocalizedString("EtceteraBridge98577664");
        emailBody += "\n\n\n";
        emailBody += HardcodedLocalizedTextManager.getLocalizedString("EtceteraBridge97664384");
        emailBody += "\n\n\n";
        emailBody += HardcodedLocalizedTextManager.getLocalizedString("EtceteraBridge54614632");

        // compile email
        emailBody += "\n\n\n\nDEVICE DATA:";
        emailBody += "\nLanguage: " + Application.systemLanguage;
        emailBody += "\nDevice: " + SystemInfo.deviceModel;
        emailBody += "\nOS: " + SystemInfo.operatingSystem;

        ShowMailComposer(CUSTOMER_SERVICE_EMAIL_ADDRESS, "[Customer Service]", emailBody, false);
    }

    static void ShowMailComposerWithAttachment(byte[] attachmentData, string attachmentMimeType, string attachmentFilename, string toAddress, string subject, string body, bool isHTML)
    {
    }

    static void ShowMailComposer(string toAddress, string subject, string body, bool isHTML)
    {
    }

    #endregion

    #region TextPrompt Methods
    public static void CallAppleTextPrompt(string titleText, string bodyText, string defaultText, bool autoComplete, Action<string> callback, Action failureCallback = null)
    {
    }
    #endregion
}

/// <summary>
/// Label and callback are set only through the constructor; the private setters and internal
/// getters make them read-only outside this class.
/// </summary>
public class AppleAlertButtonData
{
    public AppleAlertButtonData(string myButtonLabel, Action<string> myAction = null)
    {
        buttonLabel = myButtonLabel;
        action = myAction;
    }

    internal string buttonLabel { get; private set; }
    internal Action<string> action { get; private set; }
}
