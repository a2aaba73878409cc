/*
 * View hack that switches the active camera to the BioCam it belongs to. Startup and clicks are
 * refused while that camera's AI is locked, and the fail sound plays instead. The icon and both
 * colors follow the AI state, checked in the order detecting, locked, enabled, then none.
 */
using UnityEngine;

[DoNotSerializePublic]
public class CameraHack : BioHack
{
	BioCam bioCam;
		
	protected override void InitCustom()
	{
		hackType		= hackTypes.View;
		// Zero cooldown, and the hack cannot be cancelled once started.
		hackCooldownTime = 0;
		canCancel		= false;

		// Null when the bio object is not a BioCam. Activation then only plays the fail sound.
		bioCam = bioObject as BioCam;
		
		if(overrideIcons == false)
		{		
			unlockedIcon = UIHackWidget.HackIcon.viewCamera;
			lockedIcon = UIHackWidget.HackIcon.viewCamera;
		}
	}
	
	protected override string GetDefaultSuccessCue()
	{
		return defaultCameraSuccessCue;
	}
	
	protected override void HandleActivateHack()
	{	
		if (bioCam != null)
		{
			BioCamManager.Instance.SwitchToBioCam(bioCam,true,true);
		}
		else
		{
			PlayFailSound();
		}
	}
	
	protected override bool CustomCanTransitionToStartup()
	{
		// Startup is allowed unless an AI exists and is locked, so a camera without an AI always
		// passes.
		if(bioCam == null || bioCam.Ai == null || !bioCam.Ai.Locked)
		{
			return true;
		}
		else
		{
			PlayFailSound();
			return false;
		}
	}
	
	#region MOUSE DETECTION
	/// <summary>
	/// Clicks repeat the lock check from CustomCanTransitionToStartup together with CanUseHack. On
	/// failure the widget shows a generic failure and the high-level fail event fires.
	/// </summary>
	protected override void OnClicked()
	{
		// CAMERA HACKED INFO
		if (CanUseHack() && (bioCam == null || bioCam.Ai == null || !bioCam.Ai.Locked))
		{
			OnClickedInternalBaseHack();
		} 
		else  
		{
			PlayFailSound();
			OnHackUnsuccessful();
			HandleOnHackFailHighLevelEvent();
		}
	}
		
	protected override void OnHackUnsuccessful()
	{
		hackWidget.FailedHack(UIHackWidget.UsageRestrictionItemTypes.GENERIC);
	}
	#endregion

	public override void GetHackIcon(out UIHackWidget.HackIcon icon, out Color color)
	{
		Color nulleNetMatColor;
		// Only the icon and the widget color are needed here, so the net-material color is
		// discarded.
		GetIconsAndColors(out icon, out color, out nulleNetMatColor);
	}
	
	public override Color GetHackIconColor()
	{
		UIHackWidget.HackIcon nulledIcon;
		Color nulledNetMatColor;
		Color colorForIcon;
		GetIconsAndColors(out nulledIcon, out colorForIcon, out nulledNetMatColor);
		
		return colorForIcon;
	}
	
	public override Color GetNetMatColor()
	{
		UIHackWidget.HackIcon nulledIcon;
		Color colorForNetMat;
		Color nulledWidgetColor;
		GetIconsAndColors(out nulledIcon, out nulledWidgetColor, out colorForNetMat);
		
		return colorForNetMat;
	}
	
	/// <summary>
	/// Single source for the icon, widget color and net-material color, so the three public getters
	/// always agree. Checks run in priority order: detecting beats locked, and locked beats
	/// enabled. E.g. an AI that is both detecting and locked shows the alert icon with no-access
	/// colors.
	/// </summary>
	private void GetIconsAndColors(out UIHackWidget.HackIcon icon, out Color widgetColor, out Color netMatColor)
	{
		if (bioCam != null && bioCam.Ai != null)
		{
			if(bioCam.Ai.DetectingNow)
			{
				icon = UIHackWidget.HackIcon.ViewCameraAlert;
				
				widgetColor = WorldProperties.Instance.colorNoAccessWidget;
				netMatColor = WorldProperties.Instance.colorBioObjectNoAccess;
			}
			else if (bioCam.Ai.Locked)
			{
				icon = UIHackWidget.HackIcon.viewCameraLocked;
				
				widgetColor = WorldProperties.Instance.colorCameraAI;
				netMatColor = WorldProperties.Instance.colorCameraAI;
			}
			else if (bioCam.Ai.enabled)
			{
				icon = UIHackWidget.HackIcon.viewCameraEvil;
				
				widgetColor = WorldProperties.Instance.colorCameraAI;
				netMatColor = WorldProperties.Instance.colorCameraAI;
			}
			else
			{
				// A disabled AI is shown the same way as a camera with no AI.
				icon = UnlockedIcon;
				
				widgetColor = WorldProperties.Instance.colorCameraWidget;
				netMatColor = WorldProperties.Instance.colorCamera;
			}
		}
		else
		{
			icon = UnlockedIcon;
			
			widgetColor = WorldProperties.Instance.colorCameraWidget;
			netMatColor = WorldProperties.Instance.colorCamera;
		}
	}	
}
