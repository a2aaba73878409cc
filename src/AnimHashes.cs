/*
 * Turns animator state, tag and parameter names into the integer ids that Animator calls accept,
 * so callers pass a precomputed int instead of a string. Every field is a static readonly set once
 * when the class is first touched, and is never changed afterwards. The enum lists interactions
 * separately from the hashes and holds no hash values itself.
 */
using UnityEngine;

/// <summary>
/// Animator state, tag and parameter ids, hashed once from their names.
/// </summary>
public static class AnimHashes
{
	/// <summary>
	/// Interactions with their own animator state; InteractAnimConverter maps each to its state.
	/// </summary>
	public enum AnimationType
	{
		/// <summary>
		/// No member has an explicit value, so each takes its declaration position: BookShelf is 0,
		/// Hiding_Locker is 1, and so on up to ChargingStation at 10. Inserting or reordering
		/// members shifts every later number. Any Unity-serialized field of this type stores that
		/// number and would then read back as a different interaction.
		/// </summary>
		BookShelf,
		Hiding_Locker,
		Plant,
		Alcove,
		Item_Locker,
		Item_Desk,
		Button_Desk,
		Startled,
		Button_High,
		Computer,
		/// <summary>
		/// A new interaction appended after this member takes 11 and leaves the existing numbers
		/// unchanged.
		/// </summary>
		ChargingStation,
	}

	/// <summary>
	/// Animator.StringToHash is case-sensitive and hashes the exact text in quotes. That text must
	/// match the name in the animator controller character for character, or the id refers to
	/// nothing the animator knows. The field name plays no part, so renaming a field keeps its id,
	/// while editing the quoted string changes it.
	/// </summary>
	public static readonly int active = Animator.StringToHash("Active");
	public static readonly int agro = Animator.StringToHash("Agro");
	public static readonly int alcoveSide = Animator.StringToHash("AlcoveSide");
	public static readonly int angle = Animator.StringToHash("Angle");
	public static readonly int canCornerPeek = Animator.StringToHash("CanCornerPeek");
	public static readonly int confiscating = Animator.StringToHash("Confiscating");
	public static readonly int cornerPeek = Animator.StringToHash("CornerPeek");
	public static readonly int cover = Animator.StringToHash("Cover");
	public static readonly int coverHeight = Animator.StringToHash("CoverHeight");
	public static readonly int coverIdle = Animator.StringToHash("CoverIdle");
	public static readonly int coverMovement = Animator.StringToHash("CoverMovement");
	public static readonly int crawling = Animator.StringToHash("Crawling");
	public static readonly int direction = Animator.StringToHash("Direction");
	public static readonly int empty = Animator.StringToHash("Empty");
	public static readonly int escort = Animator.StringToHash("Escort");
	public static readonly int escortSpeed = Animator.StringToHash("EscortSpeed");
	public static readonly int escorted = Animator.StringToHash("Escorted");
	public static readonly int escortedWalk = Animator.StringToHash("EscortedWalk");
	public static readonly int exitHidingSpot = Animator.StringToHash("ExitHidingSpot");
	public static readonly int fire = Animator.StringToHash("Fire");
	public static readonly int forceDoor = Animator.StringToHash("ForceDoor");
	public static readonly int fugitiveFound = Animator.StringToHash("FugitiveFound");
	public static readonly int gamepad = Animator.StringToHash("Gamepad");
	/// <summary>
	/// The hashed text is "IKWeight" with both capitals, even though the field is ikWeight. The
	/// controller's parameter has to be spelled this way.
	/// </summary>
	public static readonly int ikWeight = Animator.StringToHash("IKWeight");
	public static readonly int interactGeneric = Animator.StringToHash("InteractGeneric");
	public static readonly int isPlayerVisible = Animator.StringToHash("IsPlayerVisible");
	/// <summary>
	/// The id comes from the quoted "IsPlayingTraversal", not from the field's spelling. Callers
	/// must use the field name as written, and the animator sees the quoted name.
	/// </summary>
	public static readonly int isPlayingTraveresal = Animator.StringToHash("IsPlayingTraversal");
	public static readonly int lean = Animator.StringToHash("Lean");
	public static readonly int loot = Animator.StringToHash("Loot");
	public static readonly int main = Animator.StringToHash("Main");
	public static readonly int matchEnd = Animator.StringToHash("MatchEnd");
	public static readonly int moving = Animator.StringToHash("Moving");
	public static readonly int movingThumbstick = Animator.StringToHash("MovingThumbstick");
	public static readonly int noAnimation = Animator.StringToHash("NoAnimation");
	public static readonly int openAirduct = Animator.StringToHash("OpenAirduct");
	public static readonly int openAirductCurve = Animator.StringToHash("OpenAirductCurve");
	public static readonly int pairedSync = Animator.StringToHash("PairedSync");
	public static readonly int pickedUpItem = Animator.StringToHash("PickedUpItem");
	public static readonly int pickpocket = Animator.StringToHash("Pickpocket");
	public static readonly int pickpocketWalk = Animator.StringToHash("PickpocketWalk");
	public static readonly int pivotWeight = Animator.StringToHash("PivotWeight");
	public static readonly int placeMine = Animator.StringToHash("PlaceMine");
	public static readonly int poiState = Animator.StringToHash("POIState");
	public static readonly int radioIdle = Animator.StringToHash("RadioIdle");
	/// <summary>
	/// States, tags and parameters share this one hashing function and this one class. Nothing here
	/// records which kind each id is, so the caller has to hand it to the matching Animator call.
	/// </summary>
	public static readonly int random = Animator.StringToHash("Random");
	public static readonly int recovering = Animator.StringToHash("Recovering");
	public static readonly int respawn = Animator.StringToHash("Respawn");
	public static readonly int shiver = Animator.StringToHash("Shiver");
	public static readonly int spraying = Animator.StringToHash("Spraying");
	public static readonly int standingForward = Animator.StringToHash("StandingForward");
	public static readonly int standingIdle = Animator.StringToHash("StandingIdle");
	public static readonly int startled = Animator.StringToHash("Startled");
	/// <summary>
	/// The struggle animations chosen through Actor.StruggleAnimations are separate assets; this id
	/// only names an animator entry with the text StruggleEnter.
	/// </summary>
	public static readonly int struggleEnter = Animator.StringToHash("StruggleEnter");
	public static readonly int suspicious = Animator.StringToHash("Suspicious");
	public static readonly int sync = Animator.StringToHash("Sync");
	public static readonly int tasing = Animator.StringToHash("Tasing");
	public static readonly int threatLevel = Animator.StringToHash("ThreatLevel");
	public static readonly int throwing = Animator.StringToHash("Throwing");
	public static readonly int turn = Animator.StringToHash("Turn");
	public static readonly int turnCrouch = Animator.StringToHash("TurnCrouch");
	public static readonly int turnCrouchWall = Animator.StringToHash("TurnCrouchWall");
	public static readonly int turnStand = Animator.StringToHash("TurnStand");
	public static readonly int ultratech = Animator.StringToHash("Ultratech");
	public static readonly int underDesk = Animator.StringToHash("UnderDesk");
	public static readonly int unlockBoltCutters = Animator.StringToHash("UnlockBoltCutters");
	public static readonly int unscrewAirduct = Animator.StringToHash("UnscrewAirduct");
	public static readonly int useRadio = Animator.StringToHash("UseRadio");
	public static readonly int waitForPathClearance = Animator.StringToHash("WaitForPathClearance");
	public static readonly int wake = Animator.StringToHash("Wake");
	public static readonly int wakeOther = Animator.StringToHash("WakeOther");
	public static readonly int walkRunBlend = Animator.StringToHash("WalkRunBlend");
	public static readonly int warning = Animator.StringToHash("Warning");
	public static readonly int weaponEquipped = Animator.StringToHash("WeaponEquipped");
	public static readonly int weaponEquipping = Animator.StringToHash("WeaponEquipping");
	/// <summary>
	/// Fields appear in alphabetical order of their hashed names, so a new id belongs at its sorted
	/// position. Field order does not affect any value here.
	/// </summary>
	public static readonly int weaponUnequipping = Animator.StringToHash("WeaponUnequipping");
}
