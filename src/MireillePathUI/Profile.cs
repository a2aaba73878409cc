/*
 * The delete path sets the erased flag, hides the delete modal and the record content, and plays
 * the erased dialog, then calls Manager.OnAllComplete only once that dialog ends. The save path
 * plays a click, hides the save modal and calls OnAllComplete at once. The erased flag is the only
 * state kept here, read through AllowExitOnProfile.
 */
using UnityEngine;
using UnityEngine.UI;

namespace MireillePathUI
{
    /// <summary>
    /// The profile found by the search, with its criminal record tab. Erasing the record (or
    /// keeping it) ends the search terminal, done; once erased, the profile can't be left another
    /// way.
    /// </summary>
    public class Profile : MonoBehaviour
    {
        [SerializeField]
        private CanvasGroup gamepadTabsButtonGroup = null;
        [SerializeField]
        private RectTransform criminalRecords = null;
        [SerializeField]
        private RectTransform recordContent = null;
        [SerializeField]
        private RectTransform deleteModal = null;
        [SerializeField]
        private RectTransform saveModal = null;
        [SerializeField]
        private MireillePathUIAudioPlayer audioPlayer = null;

        private bool recordErased;

        public CanvasGroup GamepadTabsButtonGroup
        {
            get { return gamepadTabsButtonGroup; }
        }

        public RectTransform CriminalRecords
        {
            get { return criminalRecords; }
        }

        public bool AllowExitOnProfile
        {
            get { return !recordErased; }
        }

        public void OnDeleteCriminalRecord()
        {
            // A second delete press is ignored, so the sounds do not replay and OnAllComplete is
            // not handed to CallWhenDoneTalking twice.
            if (recordErased)
            {
                return;
            }

            // Set before the audio and UI calls, so AllowExitOnProfile reads false from here on.
            recordErased = true;
            audioPlayer.PlaySoundEffect(SoundEffects.DELETE_YES_SFX);
            deleteModal.gameObject.SetActive(false);
            if (recordContent != null)
            {
                recordContent.gameObject.SetActive(false);
            }

            audioPlayer.PlayDialog(Dialog.CueSuffix.CRIMINAL_RECORD_ERASED);
            audioPlayer.CallWhenDoneTalking(Singleton<Manager>.Instance.OnAllComplete);
        }

        public void OnSaveCriminalRecord()
        {
            audioPlayer.PlaySoundEffect(SoundEffects.CLICK_SFX);
            // The save modal may be left unassigned; hiding it is then skipped, but completion
            // still happens.
            if (saveModal != null)
            {
                saveModal.gameObject.SetActive(false);
            }
            Singleton<Manager>.Instance.OnAllComplete();
        }
    }
}
