/*
 * Supplies fixed settings to the base puzzle hack for the journalism puzzle: the trivia icon for
 * both locked and unlocked states, the JournalismPuzzle hack type, and the prefab folder it loads
 * from.
 */
using UnityEngine;

public class JournalismPuzzleHack : PuzzleHack
{
	protected override UIHackWidget.HackIcon usedUnlockedIcon {
		get {
			return UIHackWidget.HackIcon.trivia;
		}
	}
	protected override UIHackWidget.HackIcon usedLockedIcon {
		get {
			return UIHackWidget.HackIcon.trivia;
		}
	}
	protected override string usedHackName {
		get {
			return HardcodedLocalizedTextManager.getLocalizedString (string.Empty);
		}
	}
	
	protected override BioHack.hackTypes usedHackType {
		get {
			return BioHack.hackTypes.JournalismPuzzle;
		}
	}
	
	protected override string prefabDirectory {
		get {
			return "Prefabs/UI/JournalismPuzzle";
		}
	}
}
