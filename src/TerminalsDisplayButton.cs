/*
 * Turns a terminal display tile into a clickable control that zooms the terminals screen onto its
 * parent panel's id. On console platforms, hovering also fades a selection sprite. Clicks and
 * hovers are ignored while the controller reports a zoomed screen. The fade is a named iTween
 * tween, so each hover change stops the previous one first, and disabling the object clears the
 * sprite.
 */
using UnityEngine;

public class TerminalsDisplayButton : MonoBehaviour {

	[SerializeField]
	TerminalsDisplayPanel parentPanel;

	[SerializeField]
	TerminalsStateController terminalsStateController;

	[SerializeField]
	UISprite _selectionSprite;

    [SerializeField]
    private float _selectionAlphaStart = 0.8f;
    [SerializeField]
    private float _selectionAlphaEnd = 0.2f;
    [SerializeField]
    private float _selectionAlphaDuration = 0.5f;

    /// <summary>
    /// Clears the highlight so it is not left showing when the object is disabled.
    /// </summary>
    private void OnDisable()
    {
        if( _selectionSprite != null )
        {
            _selectionSprite.alpha = 0.0f;
        }
    }

    /// <summary>
    /// Zooming only starts from the list view, so a click while already zoomed does nothing.
    /// </summary>
    void OnClick () {
		if(!terminalsStateController.isZoomedOnScreen)
		{
			terminalsStateController.ChangeToZoomView(parentPanel.id);			
            terminalsStateController.PlaySoundEffect("UI_BEAST_ZOOMIN");
        }
	}

    void OnHover( bool isHovering )
    {
        if (!terminalsStateController.isZoomedOnScreen && PlatformVersioningSystem.BuildPlatformUtil.IsConsolePlatform())
        {
            if( _selectionSprite != null )
            {
                // Stopping the named tween first keeps an older fade from overwriting the value
                // set below.
                iTween.StopByName( gameObject, "12alpha21" );

                if (isHovering)
                {
                    // Fades once on unscaled time, by default from 0.8 down to 0.2 over 0.5 s, and
                    // then holds at the end value until hover ends.
                    iTween.ValueTo(gameObject, iTween.Hash("name", "12alpha21", "from", _selectionAlphaStart, "to", _selectionAlphaEnd, "time", _selectionAlphaDuration, "onupdate", "UpdateSelectionSpriteAlpha", "ignoretimescale", true));
                }
                else
                {
                    UpdateSelectionSpriteAlpha(0f);
                }
            }
        }
    }

    /// <summary>
    /// iTween reaches this method by the name given in "onupdate", so renaming it breaks the fade.
    /// </summary>
    void UpdateSelectionSpriteAlpha(float alpha )
    {
        if (_selectionSprite != null)
        {
            _selectionSprite.alpha = alpha;
        }
    }
}
