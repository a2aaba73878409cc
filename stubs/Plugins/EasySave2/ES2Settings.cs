// Stands in for Easy Save 2's ES2Settings: where a path is looked up (save folder or the shipped Resources folder).
public class ES2Settings
{
	public enum SaveLocation
	{
		File,
		Resources
	}

	public SaveLocation saveLocation = SaveLocation.File;
}
