/*
 * Shows "city, country" of the current target mark on the sibling UILabel and hides the label when
 * there is no target or it was switched off; both setters redraw at once.
 */
using UnityEngine;

/// <summary>
/// The name of the globe's mark under the pointer, or the gamepad's selection.
/// </summary>
[RequireComponent(typeof(UILabel))]
public class UIEarthTargetMarkLabel : MonoBehaviour
{
    /// <summary>
    /// Set by the latest Awake and cleared only by the object it points to, so destroying an older
    /// label leaves a newer one in place.
    /// </summary>
    private static UIEarthTargetMarkLabel instance = null;

    private UIEarthTargetMark currentTarget;
    private bool labelEnabled = true;

    public static UIEarthTargetMarkLabel Instance
    {
        get { return instance; }
    }

    public UIEarthTargetMark CurrentTarget
    {
        get { return currentTarget; }
        set
        {
            currentTarget = value;
            Refresh();
        }
    }

    void Awake()
    {
        instance = this;
        Refresh();
    }

    void OnDestroy()
    {
        if (instance == this)
        {
            instance = null;
        }
    }

    public void EnableLabel(bool enable)
    {
        labelEnabled = enable;
        Refresh();
    }

    private void Refresh()
    {
        UILabel label = GetComponent<UILabel>();
        label.enabled = labelEnabled && currentTarget != null;
        // A target with CityName "Lyon" and CountryName "France" reads "Lyon, France"; with no
        // target the text is emptied.
        label.text = currentTarget != null ? currentTarget.CityName + ", " + currentTarget.CountryName : string.Empty;
    }
}
