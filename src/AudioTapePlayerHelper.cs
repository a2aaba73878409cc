/*
 * Plays collectible tapes as dialog cues through one lazily created singleton component. PlayTape
 * creates the component if needed, and Play then stops any current tape and starts the tape's cue
 * at a position. Update polls that cue each frame and, once it has finished or stopped, runs Stop
 * and may save a checkpoint. Stop reports how far the tape got, releases the cue and lets the
 * device sleep again. The cue player, the last tape and its chapter are the state kept between
 * these calls.
 */
using UnityEngine;

// manages playing tapes through CounsellorBoombox
public class AudioTapePlayerHelper : MonoBehaviour
{
    public static bool TapeActive
    {
        get
        {
            // This is true only while a cue is held, which is from a successful Play until Stop
            // releases it.
            return instance != null && instance.cuePlayer != null;
        }
    }

    private AudioCuePlayer cuePlayer = null;
    private CollectibleItem lastTapePlayed = null;
    private ProgressionDatabase.EChapter lastPlayedTapeOwnerChapter;
    private SleepBlocker sleepBlocker = null;

    private static AudioTapePlayerHelper instance = null;

    private static void EnsureInstance()
    {
        if (instance == null)
        {
            // AddComponent runs Awake at once, and Awake assigns instance, so PlayTape can use
            // instance on the next line.
            new GameObject("[o=o] tape player").AddComponent<AudioTapePlayerHelper>();
        }
    }

    private void Awake()
    {
        cuePlayer = null;
        sleepBlocker = new SleepBlocker();
        lastTapePlayed = null;

        // If more than one helper exists, the most recently awakened one becomes the instance.
        instance = this;
    }

    private void OnDestroy()
    {
        // This only clears the static when this object is the registered instance, so destroying a
        // stray copy keeps the live one.
        if (this == instance)
        {
            instance = null;
        }

        // Passing true skips the stats, so tearing down does not record a playback event.
        Stop(true);
    }

    private void Update()
    {
        // stop tape
        if (cuePlayer != null && cuePlayer.IsFinishedOrStopped())
        {
            Stop(false);

            // autosave
            if (Boombox.GetAvailableInteractable() != null && SaveLoadMgr.AllowAutosaving())
            {
                SaveLoadMgr.Instance.NoCooldownCheckpointSave();
            }
        }
    }

    private void HandleStats()
    {
        // A length above zero guards the division; for example, time 30 and length 120 gives 0.25.
        if (cuePlayer != null && cuePlayer.GetLength() > 0)
        {
            float percent = (float) cuePlayer.GetTime() / (float) cuePlayer.GetLength();

            AnalyticsManager.NewEvent("Design:Collect:TapeStopped:" + lastTapePlayed.BaseItem.ID, percent);

            ProgressionMgr.StatTracker.OnTapeStopped(lastPlayedTapeOwnerChapter, cuePlayer.CueName, percent);
        }
    }

    private void Stop(bool onDestroy)
    {
        if (cuePlayer != null)
        {
            if (!onDestroy)
            {
                HandleStats();
            }

            AudioCuePlayer.StopAndRelease(ref cuePlayer);
        }

        // Sleep is allowed again even when no cue was playing, so Stop can be called at any time.
        sleepBlocker.AllowSleep();
    }

    public static void StopTape(bool onDestroy)
    {
        if (instance != null)
        {
            instance.Stop(onDestroy);
        }
    }

    // special case for when the player initiates a tape, rather than a cue set on Trigger.Enter
    public static bool PlayTape(CollectibleItem audioTape)
    {
        // For tapes the player starts, the cue plays at the camera voice position and always
        // continues.
        return PlayTape(audioTape, BioCamManager.Instance.CameraVoice.transform.position, AudioCuePlayer.PlaySpeedMatch.AlwaysContinue);
    }

    public static bool PlayTape(CollectibleItem audioTape, Vector3 position, AudioCuePlayer.PlaySpeedMatch playSpeedMatch)
    {
        EnsureInstance();

        return instance.Play(audioTape, position, playSpeedMatch);
    }

    private bool Play(CollectibleItem audioTape, Vector3 position, AudioCuePlayer.PlaySpeedMatch playSpeedMatch)
    {
        bool result = false;

        if (audioTape != null)
        {
            // A tape that is interrupted is stopped with stats recorded before the new cue
            // replaces it.
            Stop(false);

            DialogManager.RequestCueSheet(audioTape.BaseItem.InventoryDialogSheet);

            cuePlayer = DialogManager.PlayDialog(audioTape.BaseItem.InventoryDialogSheet, audioTape.BaseItem.InventoryDialogCue, position, playSpeedMatch, DialogEngine.SubtitleDisplayOption.Standard, null);

            // The release pairs with the request above, whether or not PlayDialog returned a
            // player.
            DialogManager.ReleaseCueSheet(audioTape.BaseItem.InventoryDialogSheet);

            if (cuePlayer != null)
            {
                AnalyticsManager.NewEvent("Design:Collect:TapeStart:" + audioTape.BaseItem.ID);

                ProgressionMgr.StatTracker.OnTapePlayed(audioTape);

                lastTapePlayed = audioTape;

                cuePlayer.Hold();
                sleepBlocker.BlockSleep();

                result = true;
            }

            // The notification is cleared and the chapter is recorded even when playback failed to
            // start.
            UINetworkNotifyList.ClearNotificationForItem(audioTape.BaseItem.ID);

            lastPlayedTapeOwnerChapter = audioTape.AssociatedChapter;
        }

        return result;
    }
}
