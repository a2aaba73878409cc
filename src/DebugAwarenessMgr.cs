using UnityEngine;

/// <summary>
/// A text label over a guard's head showing how aware it is of the player, for tuning.
/// </summary>
public class DebugAwarenessMgr : MonoBehaviour
{
    public static bool debugAwarenessMgrOn = false;

    private AwarenessMgr awarenessMgr;
    private TextMesh textMesh;

    /// <summary>
    /// Binds the label to the awareness manager of the actor it hangs under.
    /// </summary>
    public void Init()
    {
        awarenessMgr = GetComponentInParent<AwarenessMgr>();
        textMesh = GetComponent<TextMesh>();
    }

    void Update()
    {
        Actor player = Actor.GetPlayer();
        if (awarenessMgr != null && textMesh != null && player != null)
        {
            TargetAwarenessRating rating = awarenessMgr.GetTargetAwarenessRating(player.gameObject);
            textMesh.text = rating != null ? rating.CurrentAwarenessLevel + " " + rating.Rating.ToString("0.0") : AwarenessLevel.None.ToString();
        }
    }
}
