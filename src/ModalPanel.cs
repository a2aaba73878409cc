/// <summary>
/// The layout of a modal alert's buttons, handed to DWAlertWrapper.ShowAlert as its theme value.
/// </summary>
public static class ModalPanel
{
	public enum ModalAlignment
	{
		BOTH_BUTTONS
	}
}
