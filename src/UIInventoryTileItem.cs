/*
 * Drives the selected and deselected look of an inventory tile. Select and Deselect swap the
 * background sprite name and tint both the background and the item texture toward NetworkMode's
 * selected or deselected colour. Awake falls back to components on the object or its children when
 * the serialized references are empty.
 */
using UnityEngine;

public class UIInventoryTileItem : MonoBehaviour
{
	private const string NAME_SPRITE_SELECTED = "weaponSlot_bg_select";
	private const string NAME_SPRITE_DESELECTED = "weaponSlot_bg";

	private const float UI_ANIM_TIME = 0.4f;

	[SerializeField] private UISprite backgroundSprite = null;
	[SerializeField] private UITexture itemTexture = null;

	public bool BackgroundEnabled
	{
		get { return backgroundSprite != null && backgroundSprite.enabled; }
	}

	public UISprite BackgroundSprite
	{
		get { return backgroundSprite; }
	}

	public bool ItemEnabled
	{
		get { return itemTexture != null && itemTexture.enabled; }
	}

	private void Awake()
	{
		if ( backgroundSprite == null )
			backgroundSprite = GetComponent<UISprite>();

		if ( itemTexture == null )
			itemTexture = GetComponentInChildren<UITexture>();
	}

	public void Select( bool immediate = false )
	{
		if ( backgroundSprite )
		{
			backgroundSprite.spriteName = NAME_SPRITE_SELECTED;
			backgroundSprite.MarkAsChanged();
		}

		SetWidgetColor( backgroundSprite, NetworkMode.COLOR_SELECTED, immediate );
		SetWidgetColor( itemTexture, NetworkMode.COLOR_SELECTED, immediate );
	}

	public void Deselect( bool immediate = false )
	{
		if ( backgroundSprite )
		{
			backgroundSprite.spriteName = NAME_SPRITE_DESELECTED;
			backgroundSprite.MarkAsChanged();
		}

		SetWidgetColor( backgroundSprite, NetworkMode.COLOR_DESELECTED, immediate );
		SetWidgetColor( itemTexture, NetworkMode.COLOR_DESELECTED, immediate );
	}

	/// <summary>
	/// Null widgets are skipped, so a tile without a texture still works. In immediate mode a
	/// zero-length tween overrides any running tween and the colour is also set directly; otherwise
	/// the colour fades over 0.4 seconds.
	/// </summary>
	private void SetWidgetColor( UIWidget widget, Color color, bool immediate )
	{
		if ( widget != null )
		{
			if ( immediate )
			{
				TweenColor.Begin( widget.gameObject, 0.0f, color );				
				widget.color = color;
			}
			else
			{
				TweenColor.Begin( widget.gameObject, UI_ANIM_TIME, color );
			}
		}
	}
}
