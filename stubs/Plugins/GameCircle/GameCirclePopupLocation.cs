// Stand-in for Amazon GameCircle's popup placement setting.
public enum GameCirclePopupLocation
{
	BOTTOM_CENTER
}
