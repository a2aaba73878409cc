/*
 * ScriptableObject asset holding a list of archived save locations, which starts empty.
 */
using UnityEngine;
using System.Collections.Generic;

public class RegisteredSaveHolder : ScriptableObject{

	public List<ArchivedSaveLocation>	_saveLocations;

	public RegisteredSaveHolder()
	{
		_saveLocations = new List<ArchivedSaveLocation> ();
	}
}
