/*
 * Shows two pages of controller controls, "bio" and "omni", one at a time, switched with arrow
 * buttons or the left-right "SelectX" axis of the Rewired player. Awake connects the two arrow
 * buttons to the page handlers. OnEnable resets the view to the bio page each time the object is
 * shown. Each page switch turns off the arrow that led to it and turns on the other, so at any
 * moment only one direction can be used.
 */
using UnityEngine;
using Rewired;

public class UIMainMenuPS4Controls : MonoBehaviour
{
    [SerializeField] private GameObject bioControls;
    [SerializeField] private GameObject omniControls;
    [SerializeField] private GenericUIClickButtonCallback _buttonLeft;
    [SerializeField] private GenericUIClickButtonCallback _buttonRight;
    [SerializeField] private GameObject _pageLeft;
    [SerializeField] private GameObject _pageRight;
    [SerializeField] private float _selectionChangeThreshold = 0.3f;

    private Player _input;
    /// <summary>
    /// Edge-trigger latch for the stick. It starts false, so the stick must first come back inside
    /// the threshold before the first page turn.
    /// </summary>
    private bool _canChangeValue;


    private void Awake()
    {
        _buttonLeft.RegisterCallback(OnPageLeft);
        _buttonRight.RegisterCallback(OnPageRight);
        _input = RewiredWrapper.Hope;
    }

    private void Update()
    {
        if (_input != null)
        {
            // Values with magnitude exactly equal to _selectionChangeThreshold match neither test
            // below, so they neither re-arm nor trigger. For example, with 0.3, a reading of 0.5
            // triggers once, and nothing more happens until a reading below 0.3.
            float xAxis = _input.GetAxis("SelectX");

            // reset the deadzone to allow the button to be pressed again
            if (Mathf.Abs(xAxis) < _selectionChangeThreshold)
                _canChangeValue = true;

            if (Mathf.Abs(xAxis) > _selectionChangeThreshold && _canChangeValue)
            {
                _canChangeValue = false;

                // The activeInHierarchy check ignores pushes toward the page already shown, since
                // that arrow is inactive. Invoke schedules the button component's OnClick method
                // by name, after a zero delay.
                if (xAxis > 0 && _buttonRight.gameObject.activeInHierarchy)
                    _buttonRight.Invoke("OnClick", 0.0f);
                else if (xAxis < 0 && _buttonLeft.gameObject.activeInHierarchy)
                    _buttonLeft.Invoke("OnClick", 0.0f);
            }
        }
    }

    /// <summary>
    /// Unlike the page handlers, this reset plays no sound.
    /// </summary>
    void OnEnable()
    {
        _buttonRight.gameObject.SetActive(true);
        _buttonLeft.gameObject.SetActive(false);

        _pageLeft.SetActive(false);
        _pageRight.SetActive(true);

        bioControls.SetActive(true);
        omniControls.SetActive(false);
    }


    void OnPageRight()
    {
        _buttonRight.gameObject.SetActive(false);
        _buttonLeft.gameObject.SetActive(true);

        _pageLeft.SetActive(true);
        _pageRight.SetActive(false);

        bioControls.SetActive(false);
        omniControls.SetActive(true);

        // The sound is skipped when no UIMainMenu instance exists, so the page still switches.
        if (Singleton<UIMainMenu>.Instance != null)
            Singleton<UIMainMenu>.Instance.PlaySoundEffect("UI_MAINMENU_SETTING_SFX");
    }

    void OnPageLeft()
    {
        _buttonRight.gameObject.SetActive(true);
        _buttonLeft.gameObject.SetActive(false);

        _pageLeft.SetActive(false);
        _pageRight.SetActive(true);

        bioControls.SetActive(true);
        omniControls.SetActive(false);

        if (Singleton<UIMainMenu>.Instance != null)
            Singleton<UIMainMenu>.Instance.PlaySoundEffect("UI_MAINMENU_SETTING_SFX");
    }
}
