// Stand-in for NGUI's UIButton: a clickable object whose sprite shows its normal image; input reaches it only by message.
using UnityEngine;

public class UIButton : MonoBehaviour
{
	// The object whose sprite the button sets; its own object when empty.
	public GameObject tweenTarget;

	[SerializeField] string mNormalSprite;

	UISprite targetSprite
	{
		get { return (tweenTarget != null ? tweenTarget : gameObject).GetComponent<UISprite>(); }
	}

	public string normalSprite
	{
		get
		{
			if (string.IsNullOrEmpty(mNormalSprite))
			{
				UISprite sprite = targetSprite;
				if (sprite != null)
					return sprite.spriteName;
			}
			return mNormalSprite;
		}
		set
		{
			mNormalSprite = value;
			UISprite sprite = targetSprite;
			if (sprite != null)
				sprite.spriteName = value;
		}
	}

	// A button with a collider is usable while the collider is on; one without, while it is enabled.
	public bool isEnabled
	{
		get
		{
			if (!enabled)
				return false;
			Collider col = GetComponent<Collider>();
			return col == null || col.enabled;
		}
		set
		{
			Collider col = GetComponent<Collider>();
			if (col != null)
				col.enabled = value;
			else
				enabled = value;
		}
	}
}
