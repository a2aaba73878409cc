/*
 * Flashes an icon in place. Play sets the sprite, resets the scale to 0.75 and the panel alpha to
 * 1, then runs two iTween animations over duration: one grows the scale to 1 and one drives the
 * alpha from 1 to 0 through OnUpdate. When the scale tween completes, the object is deactivated.
 */
using UnityEngine;

[RequireComponent(typeof(UIPanel))]
public class UINetworkCenterIcon : MonoBehaviour
{
	[SerializeField]
	private UISprite icon;
	
    public float duration = 0.5f;
    private float initSize = 0.75f;
	
	public void Play(string button)
    {
		if (icon != null)
		{
			icon.spriteName = button;
		}
		transform.localScale = Vector3.one * initSize;
		UIPanel panel = GetComponent<UIPanel>();
		if (panel != null)
		{
			panel.alpha = 1;
		}
		else
		{
			Debug.LogError("[NetworkCenterIcon] There is no UIPanel assigned on " + name);
		}
		
		
		// Stops any earlier tweens, so calling Play again restarts the flash cleanly.
		iTween.Stop(gameObject);
		iTween.ScaleTo(gameObject, iTween.Hash( 
											"scale", Vector3.one, 
											"islocal", true,
											"time", duration,
											"delay", 0,
											"oncomplete", "OnComplete",
											"ignoretimescale", true,
											"easetype", iTween.EaseType.easeOutQuad
											) );
        // The easeInExpo curve keeps the icon nearly opaque for most of the duration, then fades
        // it quickly at the end.
        iTween.ValueTo(gameObject, iTween.Hash(				
										"from", 1,
										"to", 0,
										"time", duration,
										"delay", 0,
										"onupdate", "OnUpdate",
										"ignoretimescale", true,
										"easetype", iTween.EaseType.easeInExpo
										) );
    }

    
    void OnUpdate(float val)
    {
		UIPanel panel = GetComponent<UIPanel>();
		if (panel != null)
		{
			panel.alpha = val;
		}
    }


    /// <summary>
    /// Called by iTween by name through the "oncomplete" entry of the scale tween.
    /// </summary>
    void OnComplete()
    {
        gameObject.SetActive(false);
    }
}
