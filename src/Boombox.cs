using UnityEngine;

// Behavior for the boombox, which can turn on and off CounsellorBoombox
public class Boombox : ItemBasedInteractableGeneric<Boombox>
{
	/// <summary>
	/// Set when a tape is picked and cleared by PlaySelectedTape after each attempt.
	/// </summary>
	public static CollectibleItem LastClickedTape
	{
		get;
		set;
	}

	protected override void OnDestroy()
    {
        // Passing true stops the tape without recording listening stats.
        Stop(true);

        base.OnDestroy();
    }

    // if the lastClickedTape is not null, this returns true to force the COUNSELLOR_INTERACT_TAPE action.
    protected override bool ItemWasSelected()
    {
		return LastClickedTape != null;
    }

    protected override void OnInteractSuccess(Actor context)
    {
        PlaySelectedTape();
    }

    protected override void OnInteractFailure(Actor context)
    {
        // display select tape UI
        context.OpenInventoryTapeMenu();
    }

    protected override void OnExitTriggerVolumes()
    {
        Stop(false);
    }

    public override void PlayWalkToDialog(Actor contextOwner)
    {
        if (contextOwner.HasAnyItems(CommonItemFilters.GetZagerTapeItems))
        {
            contextOwner.PlayDialog("POIBoombox");
        }
    }

    public bool PlaySelectedTape()
    {
        // Plays from the boombox position with MatchPause, unlike the player-initiated overload.
        bool result = AudioTapePlayerHelper.PlayTape(LastClickedTape, this.transform.position, AudioCuePlayer.PlaySpeedMatch.MatchPause);

        // Cleared even on failure, so the next interaction opens the tape menu again.
        LastClickedTape = null;

        return result;
    }

    public void Stop(bool onDestroy)
    {
        AudioTapePlayerHelper.StopTape(onDestroy);
    }
}
