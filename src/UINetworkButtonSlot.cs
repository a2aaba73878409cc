/*
 * One slot in a sliding button menu. The owner sets offsets and tween settings, then calls
 * SetLocalPositionVariables. Show and Hide then move the slot with iTween between those local
 * positions, in unscaled time and staggered by index. SetSpriteAndAmmo builds sprite names from a
 * prefix, the slot id and the ammo count. Clicks go to OnSlotClick with ButtonID unless the slot
 * is hiding, and a handler that returns true tints the button yellow.
 */
using UnityEngine;

public class UINetworkButtonSlot : MonoBehaviour
{
    protected const string FILE_PREFIX_DIGITAL_ICON = "1";

    [SerializeField]
    private UISprite _buttonSprite;

    [SerializeField] 
    private UISprite _ammoSprite;

    [SerializeField]
    private UISprite _ammoBorder;

    [SerializeField]
    private UIPCHotkey _pcHotkey;

    private Vector3 _localPositionEnd;

    private Vector3 _localPositionStart;

    private float _initialTweenDelay;

    private Vector2 _startingTweenOffset;

    private Vector2 _endingTweenOffset;

    private float _tweenDelay;

    private float _tweenDuration;

    private iTween.EaseType _tweenEaseType;

    private int _uiButtonID;

    /// <summary>
    /// True after Hide or OnDisable and false after Show; while true, clicks are ignored.
    /// </summary>
    private bool _hiding;

    /// <summary>
    /// The handler returns true when it acted on the click, which tints the button.
    /// </summary>
    public delegate bool ClickEventHandler(int uiItemId);
    public event ClickEventHandler OnSlotClick;

    public UISprite ButtonSprite
    {
        get
        {
            return _buttonSprite;
        }
        set
        {
            _buttonSprite = value;
        }
    }

    public Vector2 StartingTweenOffset
    {
        get
        {
            return _startingTweenOffset;
        }
        set
        {
            _startingTweenOffset = value;
        }
    }

    public Vector2 EndingTweenOffset
    {
        get
        {
            return _endingTweenOffset;
        }
        set
        {
            _endingTweenOffset = value;
        }
    }

    public float TweenDelay
    {
        get
        {
            return _tweenDelay;
        }
        set
        {
            _tweenDelay = value;
        }
    }

    public float TweenDuration
    {
        get
        {
            return _tweenDuration;
        }
        set
        {
            _tweenDuration = value;
        }
    }

    public iTween.EaseType TweenEaseType
    {
        get
        {
            return _tweenEaseType;
        }
        set
        {
            _tweenEaseType = value;
        }
    }

    public int ButtonID
    {
        get
        {
            return _uiButtonID;
        }
        set
        {
            _uiButtonID = value;
        }
    }

    /// <summary>
    /// Durations and delays start at zero, so Show and Hide move instantly until the owner sets
    /// them.
    /// </summary>
    private void Awake()
    {
        _initialTweenDelay = 0.0f;
        _tweenDelay = 0.0f;
        _tweenDuration = 0.0f;
    }

    /// <summary>
    /// Rebuilds the positions, snaps the slot back to its start, marks it hiding and stops running
    /// tweens, so the next Show slides in from the start.
    /// </summary>
    private void OnDisable()
    {
        SetLocalPositionVariables();
        _hiding = true;
        iTween.Stop(gameObject);
    }

    /// <summary>
    /// Must be called after the offsets are set and before Show or Hide; passing false updates the
    /// targets without moving the slot.
    /// </summary>
    public void SetLocalPositionVariables(bool resetLocalPosition = true)
    {
        _localPositionStart = new Vector3(_startingTweenOffset.x, _startingTweenOffset.y, 0.0f);
        _localPositionEnd = new Vector3(_endingTweenOffset.x, _endingTweenOffset.y, 0.0f);
        if (resetLocalPosition)
        {
            transform.localPosition = _localPositionStart;
        }

    }

    /// <summary>
    /// Example with prefix "w", id 2 and silhouettes on: ammo 0 gives sprite "w2_silhouette" with
    /// the hotkey and ammo hidden; ammo 3 gives "w2" and ammo sprite "bullet1_3". The atlas
    /// therefore needs a bullet sprite for each count that can be shown.
    /// </summary>
    public void SetSpriteAndAmmo(string spriteNamePrefix, int uiItemSlotId, int ammoQuantity, bool useSilhouette = true)
    {
        ButtonID = uiItemSlotId;

        _pcHotkey.gameObject.SetActive(ammoQuantity > 0);

        if ( ammoQuantity <= 0 &&
             useSilhouette )
        {
            _buttonSprite.spriteName = spriteNamePrefix + uiItemSlotId + "_silhouette";
        }
        else
        {
            _buttonSprite.spriteName = spriteNamePrefix + uiItemSlotId;
        }
        _buttonSprite.MakePixelPerfect();

        if ( _ammoSprite != null )
        {
            if (ammoQuantity > 0)
            {
                _ammoSprite.gameObject.SetActive(true);
                if ( _ammoBorder != null )
                {
                    _ammoBorder.gameObject.SetActive(true);
                }
                _ammoSprite.spriteName = "bullet1_" + ammoQuantity;

            }
            else
            {
                _ammoSprite.gameObject.SetActive(false);
                if (_ammoBorder != null)
                {
                    _ammoBorder.gameObject.SetActive(false);
                }
            }
        }
    }

    public void SetPCHotkeyType( RepubliqueKeyBindingIdentifier weaponKeyBindingID )
    {
        _pcHotkey.HotkeyType = weaponKeyBindingID;
        _pcHotkey.RefreshKeyBindText();
    }

    /// <summary>
    /// Show resets the tint to white, clearing the yellow left by a click. Its delay grows with
    /// index: with a _tweenDelay of 0.05, index 3 starts after 0.15 s.
    /// </summary>
    public void Show(int index = 0)
    {
        gameObject.SetActive(true);
        _hiding = false;
        if (_buttonSprite != null)
        {
            _buttonSprite.color = Color.white;
        }
        iTween.MoveTo(gameObject, iTween.Hash("position", _localPositionEnd, "time", _tweenDuration, "islocal", true, "delay", _initialTweenDelay + (index * _tweenDelay), "easetype", _tweenEaseType, "ignoretimescale", true));
    }

    /// <summary>
    /// Hide only slides the slot back; the object stays active at its start position.
    /// </summary>
    public void Hide(int index = 0)
    {
        _hiding = true;
        iTween.MoveTo(gameObject, iTween.Hash("position", _localPositionStart, "time", _tweenDuration, "islocal", true, "delay", _initialTweenDelay + (index * _tweenDelay), "easetype", _tweenEaseType, "ignoretimescale", true));
    }

    private void OnClick()
    {
        if (OnSlotClick != null && !_hiding)
        {
            bool processed = OnSlotClick(ButtonID);

            if (processed && ButtonSprite != null)
            {
                ButtonSprite.color = Color.yellow;
            }
        }
    }

}
