// Stand-in for Prime31 Etcetera for Android: the system alert and mail composer; no device, so nothing appears.
public static class EtceteraAndroid
{
	public static void showAlert(string title, string message, string positiveButton, string negativeButton = null)
	{
	}

	public static void showEmailComposer(string toAddress, string subject, string text, bool isHTML, string attachmentFilePath = null)
	{
	}
}
