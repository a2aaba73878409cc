using UnityEngine;

/// <summary>
/// The icon over the player of what it can do where it stands, with a second icon when there is a
/// second thing to do. It follows the player on screen.
/// </summary>
public class UICharacterIcon : MonoBehaviour
{
    private static UICharacterIcon instance = null;

    [SerializeField]
    private UISprite primaryIcon = null;
    [SerializeField]
    private UISprite secondaryIcon = null;
    [SerializeField]
    private UIAnchorToWorldObject anchor = null;

    private bool visible;

    public static UICharacterIcon Instance
    {
        get { return instance; }
    }

    public bool Visible
    {
        get { return visible; }
    }

    void Awake()
    {
        instance = this;
        HideIcon();
    }

    void OnDestroy()
    {
        if (instance == this)
        {
            instance = null;
        }
    }

    public void ShowIcon(string spriteName, bool secondary = false)
    {
        UISprite icon = secondary ? secondaryIcon : primaryIcon;
        if (icon == null)
        {
            return;
        }

        icon.spriteName = spriteName;
        icon.enabled = true;
        visible = true;

        Actor player = Actor.GetPlayer();
        if (anchor != null && player != null)
        {
            anchor.TargetTransform = player.transform;
        }
    }

    public void HideIcon()
    {
        if (primaryIcon != null)
        {
            primaryIcon.enabled = false;
        }
        if (secondaryIcon != null)
        {
            secondaryIcon.enabled = false;
        }
        visible = false;
    }
}
