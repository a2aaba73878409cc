/*
 * A serializable pair made of a save folder and its short name, both empty until set.
 */
using System;

[Serializable]
public class ArchivedSaveLocation
{
	public string _folderLocation;
	public string _pathShortName;

	public ArchivedSaveLocation()
	{
		_folderLocation = string.Empty;
		_pathShortName = string.Empty;
	}
}
