/*
 * Configures a trivia puzzle hack with a localized name, the same trivia icon for locked and
 * unlocked states, the TriviaPuzzle type and a prefab directory path.
 */
using UnityEngine;

public class TriviaHack : PuzzleHack
{
    /// <summary>
    /// The localized name is looked up again on every read of this property.
    /// </summary>
    protected override string usedHackName { get { return HardcodedLocalizedTextManager.getLocalizedString("TriviaHack82053784"); } }
    protected override UIHackWidget.HackIcon usedLockedIcon { get { return UIHackWidget.HackIcon.trivia; } }
    protected override UIHackWidget.HackIcon usedUnlockedIcon { get { return UIHackWidget.HackIcon.trivia; } }
    protected override hackTypes usedHackType { get { return hackTypes.TriviaPuzzle; } }
    protected override string prefabDirectory { get { return "Prefabs/UI/TriviaPuzzle"; } }
}
