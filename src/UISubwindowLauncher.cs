/*
 * Instantiates the image window from its own prefab or the world's, loads its picture, and hooks
 * its close to stop the voice line and call onClose. It then places the window under the HUD and
 * starts the cue.
 */
using System;
using UnityEngine;

/// <summary>
/// Opens the image window over the HUD for an item or an event, with a voice line that stops when
/// the window closes.
/// </summary>
public class UISubwindowLauncher : MonoBehaviour
{
    [SerializeField]
    private GameObject subwindowPrefab = null;

    private AudioCuePlayer cuePlayer;

    public UINetworkSubwindowRoot LaunchSubwindow(string texturePath, string cueName, string cueSheet, Action onClose)
    {
        GameObject prefab = subwindowPrefab != null ? subwindowPrefab : (WorldProperties.Instance != null ? WorldProperties.Instance.UIImageSubwindow : null);
        if (prefab == null)
        {
            return null;
        }

        GameObject window = (GameObject)Instantiate(prefab);
        UINetworkSubwindowRoot root = window.GetComponent<UINetworkSubwindowRoot>();
        if (root != null)
        {
            if (!string.IsNullOrEmpty(texturePath))
            {
                root.ImageTexture.mainTexture = Resources.Load(texturePath, typeof(Texture)) as Texture;
                // Resizes after the texture is set, since the fit reads the new texture's size: a
                // 400x300 frame and an 800x400 picture give 400x200.
                root.SetTextureOnOriginalAspectRatioAndFit();
            }
            root.OnSubwindowCloseDelegate += () =>
            {
                // Reads the cuePlayer field when the window closes, not when the cue started.
                AudioCuePlayer.StopAndRelease(ref cuePlayer);
                if (onClose != null)
                {
                    onClose();
                }
            };
        }

        if (UINetworkBar.Instance != null)
        {
            UINetworkBar.Instance.ParentToUI(window.transform);
        }

        if (!string.IsNullOrEmpty(cueName))
        {
            // Stops any earlier cue first, so the launcher plays one at a time; AddRef pairs with
            // the StopAndRelease on close.
            AudioCuePlayer.StopAndRelease(ref cuePlayer);
            cuePlayer = AudioCuePlayer.PlayAudioCue(cueSheet, cueName, Vector3.zero);
            AudioCuePlayer.AddRef(cuePlayer);
        }
        return root;
    }
}
