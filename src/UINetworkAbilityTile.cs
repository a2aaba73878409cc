/*
 * Shows one ability as a tile. SetAbility loads its icon from Resources and its name, or a
 * silhouette with a blank label while the ability is locked. Clicking an unlocked tile opens a
 * copy of the image subwindow prefab with the icon and name. If the ability has a dialog cue, a
 * voice line plays and is stopped when that subwindow closes. SetAbility must run before any
 * click, since OnClick reads _ability.
 */
using UnityEngine;

public class UINetworkAbilityTile : MonoBehaviour 
{
	[SerializeField]
	private UITexture _abilityThumbnail;
	[SerializeField]
	private UILabel _label;

	/// <summary>
	/// Holds the playing voice line; it is released before a new line starts and when the subwindow
	/// closes.
	/// </summary>
	private AudioCuePlayer cuePlayer;

    private Ability _ability;

    public Ability Ability
    {
        get
        {
            return _ability;
        }
    }

	public void SetAbility(Ability ability)
	{
		// A locked ability hides its name. An unlocked one with an empty ImageName keeps whatever
		// texture the thumbnail already had.
		if ( ability.Unlocked )
		{
			if (!string.IsNullOrEmpty ( ability.ImageName ) )
			{
				_abilityThumbnail.mainTexture = Resources.Load ( "UI/AbilityIcons/" + ability.ImageName, typeof(Texture) ) as Texture;
			}
			if ( _label != null )
			{
				_label.text = ability.FriendlyName;
			}
		}
		else 
		{
			_abilityThumbnail.mainTexture = Resources.Load ( "UI/AbilityIcons/ability_silhouette", typeof(Texture) ) as Texture;
			if ( _label != null )
			{
				_label.text = string.Empty;
			}
		}
        _ability = ability;
	}

    void OnClick()
    {
        // Clicks on locked tiles, or with no subwindow prefab configured, do nothing.
        if ( _ability.Unlocked &&
             WorldProperties.Instance.UIImageSubwindow != null )
        {
			GameObject itemSubwindow = Instantiate(WorldProperties.Instance.UIImageSubwindow) as GameObject;
            UINetworkSubwindowRoot tileSubwindowRoot = itemSubwindow.GetComponent<UINetworkSubwindowRoot>();
            if (tileSubwindowRoot != null)
            {
                // Closing the subwindow stops the voice line started by this click.
                tileSubwindowRoot.OnSubwindowCloseDelegate += OnSubwindowClose;
                if ( ! string.IsNullOrEmpty ( _ability.ImageName ) )
				{
					tileSubwindowRoot.ImageTexture.mainTexture = Resources.Load ( "UI/AbilityIcons/" + _ability.ImageName, typeof(Texture) ) as Texture;
				}
				// Also fires when ImageName is empty and the prefab carries no texture of its own.
				if ( tileSubwindowRoot.ImageTexture.mainTexture == null )
				{
					Debug.LogError ( "[UINetworkAbilityTile] Could not load image (" + _ability.ImageName + ") to be displayed for ability " + _ability.FriendlyName, this );
				}
				tileSubwindowRoot.SetTextureOnOriginalAspectRatioAndFit();
                if (tileSubwindowRoot.LabelTitle != null)
                {
					tileSubwindowRoot.LabelTitle.text = _ability.FriendlyName;
                }
                if (tileSubwindowRoot.LabelDescription != null)
                {
                    tileSubwindowRoot.LabelDescription.gameObject.SetActive(false);
                }
                UINetwork.Instance.PlaySoundEffect(UINetwork.AudioCue_TileSelect);
                
            }
            else
            {
                Debug.LogError("[UIItemTile] No UINetworkSubwindowRoot component was found on UIImageSubwindow prefab.", this);
            }
            // The subwindow is parented under the UI even when its root component is missing.
            UINetworkBar.Instance.ParentToUI(itemSubwindow.transform);

			if ( ! string.IsNullOrEmpty ( _ability.DialogCue ) )
			{
				PlayDialog ( "Cooper_Abilities", _ability.DialogCue );
			}
        }
    }

    private void StopDialog()
    {
        AudioCuePlayer.StopAndRelease(ref cuePlayer);
    }

    private void PlayDialog(string dialogCueSheet, string dialogCue)
    {
        // Any earlier line is stopped first, so only one voice line from this tile plays at a
        // time.
        StopDialog();

        // The cue sheet is requested before playing and released after Hold, so it stays requested
        // across the play call.
        DialogManager.RequestCueSheet(dialogCueSheet);

        var cameraVoice = BioCamManager.Instance.CameraVoice;
        if ( cameraVoice != null )
        {
            cuePlayer = cameraVoice.PlayDialog ( dialogCueSheet, dialogCue );
        }
        else
        {
            Debug.LogError("[EnvironmentalDataPoint] Could not locate Cooper voice.", this);
            // Without the camera voice, the line falls back to DialogManager's own playback after
            // logging.
            cuePlayer = DialogManager.PlayDialog ( dialogCueSheet, dialogCue );
        }

        
        if (cuePlayer != null)
        {
            cuePlayer.Hold();
        }

        DialogManager.ReleaseCueSheet(dialogCueSheet);
    }

    private void OnSubwindowClose()
    {
        StopDialog();
    }
}
