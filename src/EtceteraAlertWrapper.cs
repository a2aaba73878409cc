/*
 * Shows a native Android alert through the Etcetera plugin and turns the user's response into
 * callbacks. The constructor hooks two handlers onto the plugin's static events before showing the
 * dialog. Whichever event arrives first unhooks both handlers and reports the outcome.
 */
using System;

public class EtceteraAlertWrapper
{
  private System.Action<bool> callback;
  private System.Action canceledCallback;
  private string positiveButton;

  [Obsolete("Etcetera plugin's alert dialogs are only capable of THEME_TRADITIONAL. Please use DWAlertWrapper")]
  public EtceteraAlertWrapper(string title, string message, string positiveButton, System.Action<bool> callback, System.Action canceledCallback = null, string negativeButton = null)
  {
    this.positiveButton = positiveButton;
    this.callback = callback;
    this.canceledCallback = canceledCallback;
    EtceteraAndroidManager.alertButtonClickedEvent += new Action<string>(this.alertButtonClicked);
    EtceteraAndroidManager.alertCancelledEvent += new Action(this.alertCanceled);
    if (negativeButton == null)
      EtceteraAndroid.showAlert(title, message, positiveButton);
    else
      EtceteraAndroid.showAlert(title, message, positiveButton, negativeButton);
  }

  private void alertButtonClicked(string button)
  {
    // Both handlers are removed on either outcome; otherwise the static events would keep this
    // instance alive and fire it again for later alerts.
    EtceteraAndroidManager.alertButtonClickedEvent -= new Action<string>(this.alertButtonClicked);
    EtceteraAndroidManager.alertCancelledEvent -= new Action(this.alertCanceled);
    if (this.callback == null)
      return;
    // Matching is by label text, so true means the clicked label equals positiveButton.
    this.callback(button == this.positiveButton);
  }

  private void alertCanceled()
  {
    EtceteraAndroidManager.alertButtonClickedEvent -= new Action<string>(this.alertButtonClicked);
    EtceteraAndroidManager.alertCancelledEvent -= new Action(this.alertCanceled);
    if (this.canceledCallback != null)
      this.canceledCallback();
    else if (this.callback == null)
      return;
    else
      this.callback(false);
  }
}
