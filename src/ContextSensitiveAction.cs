using System;
using UnityEngine;

/// <summary>
/// Contains collider information about an object that wants a player to do something.
/// </summary>
public class ContextSensitiveAction : MonoBehaviour {
    /// <summary>
    /// Different types of context-sensitive actions. Please update when necessary.
    /// </summary>
    public enum ActionType {
        /// <summary>
        /// Unity serializes these as their numbers, so changing a value changes what existing
        /// assets mean.
        /// </summary>
        Invalid = 0,

        Cover = 3,

        ShortCover = 16,
        TallCover = 17,
        CrawlCover = 18
    }

    public const float SHORT_COVER_HEIGHT_STANDARD = 1.0f;
    public const float TALL_COVER_HEIGHT_STANDARD = 1.8f;

    [Tooltip("Type of cover.")]
    [SerializeField]
    private ActionType actionType = ActionType.Invalid;
    public ActionType CSAType { get { return actionType; } set { actionType = value; } }

    /// <summary>
    /// All four cover types count. Invalid does not.
    /// </summary>
    public bool IsCover {
        get {
            return actionType == ActionType.Cover || actionType == ActionType.ShortCover
                || actionType == ActionType.TallCover || actionType == ActionType.CrawlCover;
        }
    }

    private bool IsValid {
        get {
            return IsCover;
        }
    }

}
