/*
 * In gamepad mode, this turns Cancel or Confirm on the Rewired player into a click that plays a
 * sound and returns the terminals to the list view, and hides this button's sprite. Input is
 * ignored while static phone events report a call ringing or answered, or while any PhoneCall
 * found on enable reports a connected call. After a hang-up, one frame is skipped so the same
 * button press is not also taken as a click. Outside gamepad mode, none of these steps run.
 */
using UnityEngine;
using Rewired;

public class TerminalsNextButton : MonoBehaviour
{
    private Rewired.Player hopeInput;

    private bool isPhoneCallActiveOrRinging = false;
    private bool waitAFrameForInput;

    private UISprite sprite;
    private PhoneCall[] phoneCalls;

    void Awake()
    {
        if (InGameOptions.Instance.GamepadMode)
        {
            hopeInput = RewiredWrapper.Hope;
            sprite = GetComponent<UISprite>();
            if (sprite != null)
            {
                sprite.enabled = false;
            }
        }
    }

    void OnEnable()
    {
        if (InGameOptions.Instance.GamepadMode)
        {
            isPhoneCallActiveOrRinging = false;

            waitAFrameForInput = false;

            // The list is cached once per enable, so PhoneCall objects created later are not
            // checked by IsOnPhoneCall.
            phoneCalls = FindObjectsOfType<PhoneCall>();

            // OnDisable and OnDestroy both unregister; removing a handler that is not attached has
            // no effect, so the double removal is harmless.
            RegisterEvents();
        }
    }

    void OnDisable()
    {
        if (InGameOptions.Instance.GamepadMode)
        {
            UnregisterEvents();
        }
    }

    void OnDestroy()
    {
        if (InGameOptions.Instance.GamepadMode)
        {
            UnregisterEvents();
        }
    }

    void RegisterEvents()
    {
        UIPhoneCall.PhoneAnswered += OnUIPhoneCallAnswer;
        UIPhoneCall.PhoneHungUp += OnUIPhoneCallHangUp;

        PhoneCall.PhoneStartRinging += OnPhoneCallStartRinging;
    }

    void UnregisterEvents()
    {
        UIPhoneCall.PhoneAnswered -= OnUIPhoneCallAnswer;
        UIPhoneCall.PhoneHungUp -= OnUIPhoneCallHangUp;

        PhoneCall.PhoneStartRinging -= OnPhoneCallStartRinging;
    }

    void OnUIPhoneCallAnswer(UIPhoneCall ui, PhoneCall phoneCall)
    {
        isPhoneCallActiveOrRinging = true;
    }

    void OnUIPhoneCallHangUp(UIPhoneCall ui, PhoneCall phoneCall)
    {
        isPhoneCallActiveOrRinging = false;

        waitAFrameForInput = true;
    }

    void OnPhoneCallStartRinging(PhoneCall phoneCall)
    {
        // Ringing and answering both set the flag, and only a hang-up or OnEnable clears it.
        isPhoneCallActiveOrRinging = true;
    }

    void Update()
    {
        if (InGameOptions.Instance.GamepadMode && hopeInput != null && !isPhoneCallActiveOrRinging && !IsOnPhoneCall())
        {
            // Exactly one Update after a hang-up is skipped before input counts again.
            if (waitAFrameForInput)
            {
                waitAFrameForInput = false;
            }
            else if (hopeInput.GetButtonDown("Cancel") || hopeInput.GetButtonDown("Confirm"))
            {
                OnClick();
            }
        }
    }

    bool IsOnPhoneCall()
    {
        // phoneCalls is filled in OnEnable only in gamepad mode, which Update checks before
        // calling this.
        for(int i = 0; i < phoneCalls.Length; i++)
        {
            if(phoneCalls[i].IsCallConnected())
            {
                return true;
            }
        }

        return false;
    }

    void OnClick()
    {
        if (TerminalsStateController.Instance != null)
        {
            TerminalsStateController.Instance.PlaySoundEffect("UI_BEAST_INTRO");
            TerminalsStateController.Instance.ChangeToListView();
        }
    }
}
