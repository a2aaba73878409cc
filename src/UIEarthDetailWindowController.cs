/*
 * Holds the details of one place and fades them in on Open. Initialize fills the window and clears
 * any queued line. PlayDialogOnOpen must follow it and come before Open for a line to play.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// The window with the details of a place on the globe: its name, country, coordinates, subject and
/// picture. It fades in when opened, with the line given to play then.
/// </summary>
[RequireComponent(typeof(UIPanel))]
public class UIEarthDetailWindowController : MonoBehaviour
{
    [SerializeField]
    private UILabel cityLabel = null;
    [SerializeField]
    private UILabel countryLabel = null;
    [SerializeField]
    private UILabel coordinatesLabel = null;
    [SerializeField]
    private UILabel subjectLabel = null;
    [SerializeField]
    private UITexture picture = null;
    [SerializeField]
    private float showTime = 0.5f;

    private string dialogCueSheet;
    private string dialogCue;
    private bool isShowingAnimation;

    public bool IsShowingAnimation
    {
        get { return isShowingAnimation; }
    }

    public void Initialize(string cityName, string countryName, string coordinates, string subject, string textureFileName)
    {
        cityLabel.text = cityName;
        countryLabel.text = countryName;
        coordinatesLabel.text = coordinates;
        subjectLabel.text = subject;
        // The texture is null when nothing of that name loads from Resources.
        picture.mainTexture = Resources.Load(textureFileName, typeof(Texture)) as Texture;
        // Clears a line queued for an earlier place, so it does not play for this one.
        dialogCueSheet = null;
        dialogCue = null;
    }

    public void PlayDialogOnOpen(string cueSheet, string cue)
    {
        dialogCueSheet = cueSheet;
        dialogCue = cue;
    }

    public void Open()
    {
        // The object is activated first, since a coroutine cannot start on an inactive one.
        gameObject.SetActive(true);
        StartCoroutine(ShowAnimation());
        if (!string.IsNullOrEmpty(dialogCue))
        {
            DialogManager.PlayDialog(dialogCueSheet, dialogCue, Vector3.zero);
        }
    }

    public void Close()
    {
        // Deactivating stops the fade coroutine before it clears the flag, so it is cleared here.
        isShowingAnimation = false;
        gameObject.SetActive(false);
    }

    private IEnumerator ShowAnimation()
    {
        isShowingAnimation = true;
        // The zero-length tween snaps alpha to 0, so each fade starts from invisible.
        TweenAlpha.Begin(gameObject, 0f, 0f);
        TweenAlpha.Begin(gameObject, showTime, 1f);
        yield return new WaitForSeconds(showTime);
        isShowingAnimation = false;
    }
}
