using UnityEngine;

public class ReverbProperties : MonoBehaviour
{
    #region Variables

    public AudioReverbPreset preset = AudioReverbPreset.Off;

    #endregion

    #region Unity Methods

    private void Start()
    {
        // Runs once in Start. If several of these start in one scene, the last one to run sets the
        // preset.
        if ( Camera.main != null)
        {
            // Add AudioReverb Component to the main camera
            AudioReverbFilter audioReverb = Camera.main.transform.GetComponent<AudioReverbFilter>();

            // An existing filter is reused. A new one is added only when the main camera also
            // holds an AudioListener; otherwise nothing changes.
            if ( audioReverb != null)
            {
                // AudioReverb Filter has been found on the camera
                // We just need to update it
                audioReverb.reverbPreset = preset;
            }
            else if (Camera.main.transform.GetComponent<AudioListener>())
            {
                // No Audio Reverb Filter found on the camera. We need to add one.
                audioReverb = Camera.main.transform.gameObject.AddComponent<AudioReverbFilter>();
                audioReverb.reverbPreset = preset;
            }
        }
    }

    #endregion
}
