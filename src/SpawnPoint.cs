using UnityEngine;

/// <summary>
/// A door or window through which a character enters or leaves the level. The outside alignment
/// is where the enter clip starts, the inside alignment where it ends and where the exit starts.
/// </summary>
public class SpawnPoint : MonoBehaviour
{
    [SerializeField] private Transform alignmentInside = null;
    [SerializeField] private Transform alignmentOutside = null;
    [SerializeField] private string enterAnimName = "";
    /// <summary>
    /// Value of the ExitLevel integer parameter that picks this point's exit clip.
    /// </summary>
    [SerializeField] private int exitAnimParamValue = 0;

    private int enterAnimNameHash;

    public int EnterAnimNameHash
    {
        get { return enterAnimNameHash; }
    }

    public int ExitAnimParamValue
    {
        get { return exitAnimParamValue; }
    }

    void Awake()
    {
        enterAnimNameHash = Animator.StringToHash(enterAnimName);
    }

    public Transform GetAlignmentInside()
    {
        return alignmentInside;
    }

    public Transform GetAlignmentOutside()
    {
        return alignmentOutside;
    }
}
