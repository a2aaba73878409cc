/*
 * Fades the title index screen's UIPanel in and out with iTween. OnShow tweens alpha from 0 to 1
 * linearly over showDuration, and OnHide tweens it from 1 to 0 with ease-in-quad over
 * hideDuration, deactivating the object when the hide tween completes. Start wires up the studio
 * logo button if it is assigned.
 */
using UnityEngine;

public class UIMainMenuIndex : UIMainMenuContentManager
{
    #region Private fields
    [SerializeField]
    private UISprite gameCenterIcon = null;
    [SerializeField]
    private GenericUIClickButtonCallback pellelorLogo = null;
    #endregion

    #region Unity Methods
    private void Start()
    {
        if (pellelorLogo != null)
        {
            pellelorLogo.RegisterCallback(HandlePellelorLogoButton);
        }
    }
    #endregion

    #region Override Methods
    protected override void OnShow()
    {
        // iTween finds the onupdate and oncomplete methods by name on this game object, so
        // renaming OnUpdateShow, OnCompleteShow, OnUpdateHide or OnCompleteHide silently breaks
        // these callbacks.
        iTween.ValueTo
            (
                gameObject,
                iTween.Hash
                (
                    "from", 0,
                    "to", 1,
                    "time", showDuration,
                    "delay", 0,
                    "onupdate", "OnUpdateShow",
                    "oncomplete", "OnCompleteShow",
                    "easetype", iTween.EaseType.linear
                )
            );
    }

    private void OnUpdateShow(float val)
    {
        // The UIPanel is looked up on every tween step, so one must be on this object.
        this.GetComponent<UIPanel>().alpha = val;
    }

    private void OnCompleteShow()
    {

    }

    protected override void OnHide()
    {
        iTween.ValueTo
            (
                gameObject,
                iTween.Hash
                (
                    "from", 1,
                    "to", 0,
                    "time", hideDuration,
                    "delay", 0,
                    "onupdate", "OnUpdateHide",
                    "oncomplete", "OnCompleteHide",
                    "easetype", iTween.EaseType.easeInQuad
                )
            );
    }

    private void OnUpdateHide(float val)
    {
        this.GetComponent<UIPanel>().alpha = val;
    }

    private void OnCompleteHide()
    {
        gameObject.SetActive(false);
    }
    #endregion

    #region Private Methods
    private void HandlePellelorLogoButton()
    {
        Application.OpenURL("http://www.studio.example");
    }
    #endregion
}
