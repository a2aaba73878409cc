// Stand-in for CRI ADX2's CriAtom: the registry of cue sheets by name and the category volumes; no audio data is loaded.
using System.Collections.Generic;
using UnityEngine;

public class CriAtom : MonoBehaviour
{
	private static readonly Dictionary<string, CriAtomExAcb> s_CueSheets = new Dictionary<string, CriAtomExAcb>();
	private static readonly Dictionary<string, float> s_CategoryVolumes = new Dictionary<string, float>();

	// The game declares its own CriAtomCueSheet, which this assembly cannot see, so nothing is returned.
	public static void AddCueSheet(string name, string acbFile, string awbFile, object binder)
	{
		if (!s_CueSheets.ContainsKey(name))
		{
			s_CueSheets.Add(name, new CriAtomExAcb());
		}
	}

	public static void RemoveCueSheet(string name)
	{
		s_CueSheets.Remove(name);
	}

	public static CriAtomExAcb GetAcb(string cueSheetName)
	{
		CriAtomExAcb acb;
		return s_CueSheets.TryGetValue(cueSheetName, out acb) ? acb : null;
	}

	public static void SetCategoryVolume(string name, float volume)
	{
		s_CategoryVolumes[name] = volume;
	}
}
