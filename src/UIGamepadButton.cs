using UnityEngine;

/// <summary>
/// The picture of the gamepad button bound to an action, on an NGUI sprite. Poke redraws it after
/// the action or the controller changed; without an action or a picture for it, it hides.
/// </summary>
[RequireComponent(typeof(UISprite))]
public class UIGamepadButton : MonoBehaviour
{
    public string ActionName;

    /// <summary>
    /// When set, the sprite takes the size of the picture.
    /// </summary>
    public bool AdjustSpriteSize;

    [SerializeField]
    private Rewired.Pole polarity = Rewired.Pole.Positive;

    void OnEnable()
    {
        Poke();
    }

    public void Poke()
    {
        UISprite sprite = GetComponent<UISprite>();
        string graphic = null;

        RewiredWrapper wrapper = RewiredWrapper.Instance;
        if (!string.IsNullOrEmpty(ActionName) && wrapper != null && wrapper.Configuration != null
            && wrapper.Configuration.buttonGraphics != null && wrapper.LastActiveJoystick != null)
        {
            ButtonGraphicsMap map = wrapper.Configuration.buttonGraphics;
            graphic = map.GetGraphic(ActionName, polarity, wrapper.LastActiveJoystick);
            UIAtlas atlas = map.GetAtlas(wrapper.LastActiveJoystick);
            if (atlas != null)
            {
                sprite.atlas = atlas;
            }
        }

        sprite.enabled = enabled && !string.IsNullOrEmpty(graphic);
        if (sprite.enabled)
        {
            sprite.spriteName = graphic;
            if (AdjustSpriteSize)
            {
                sprite.MakePixelPerfect();
            }
        }
    }
}
