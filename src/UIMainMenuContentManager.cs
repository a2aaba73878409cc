/*
 * Base for main menu screens. Show runs the OnShow hook and then activates each related object;
 * Hide optionally runs OnHide and then deactivates them, and both skip null entries. The default
 * OnHide deactivates this object, so subclasses that override it must deactivate the object
 * themselves, either at once or after an animation.
 */
using UnityEngine;

public class UIMainMenuContentManager : MonoBehaviour
{
    #region Private Fields
    [SerializeField]
    private GameObject[] _relatedObjects = null;
    #endregion

    #region Public Properties
    public float showDuration = 0;
    public float hideDuration = 0;
    #endregion

    #region Public Methods
    void Show()
    {
        OnShow();

        if(_relatedObjects != null)
        {
            foreach(GameObject gameObject_ in _relatedObjects)
            {
                if(gameObject_ != null)
                {
                    gameObject_.SetActive(true);
                }
            }
        }
    }

    protected virtual void OnShow()
    {

    }

    internal void Hide()
    {
        Hide(true);
    }
    
    /// <summary>
    /// Passing false deactivates only the related objects and skips any OnHide work, including
    /// deactivating this object.
    /// </summary>
    internal void Hide(bool callOnHide)
    {
        if (callOnHide)
        {
            OnHide();
        }
        
        if (_relatedObjects != null)
        {
            foreach(GameObject gameObject_ in _relatedObjects)
            {
                if(gameObject_ != null)
                {
                    gameObject_.SetActive(false);
                }
            }
        }
    }

    protected virtual void OnHide()
    {
        this.gameObject.SetActive(false);
    }
    #endregion
}
