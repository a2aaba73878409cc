using System;
using UnityEngine;

/// <summary>
/// The terminal's screen: from the list of abilities on sale it zooms on one, which can be bought
/// with money at a high enough hacker level. It reads and spends the player's money through the
/// delegates its security screen gives it, and tells that screen when it opens and closes.
/// </summary>
[RequireComponent(typeof(TerminalsAbilityManager))]
public class TerminalsStateController : MonoBehaviour
{
    private static TerminalsStateController instance = null;
    private static Func<float> getRealtimeDeltaTime;

    public event Action Closed;

    [SerializeField]
    private TerminalsHeaderController header = null;
    [SerializeField]
    private string audioCueSheet = null;
    [SerializeField]
    private string dataBrokerDialogCueSheet = null;

    public bool isZoomedOnScreen;

    private Func<int> getMoney;
    private Func<int, bool> adjustMoney;
    private Func<int> getHackerLevel;
    private Action<GameObject, bool> onCreateOrDestroy;
    private SecurityScreens ownerSecurityScreen;
    private TerminalsAbilityManager abilityManager;
    private bool closed;

    public static TerminalsStateController Instance
    {
        get { return instance; }
    }

    public static float RealTimeDeltaTime
    {
        get { return getRealtimeDeltaTime != null ? getRealtimeDeltaTime() : Time.unscaledDeltaTime; }
    }

    public SecurityScreens OwnerSecurityScreen
    {
        get { return ownerSecurityScreen; }
        set { ownerSecurityScreen = value; }
    }

    void Awake()
    {
        instance = this;
        abilityManager = GetComponent<TerminalsAbilityManager>();
    }

    public void SetDelegates(Func<int> getMoney, Func<int, bool> adjustMoney, Func<int> getHackerLevel, Func<float> getRealtimeDeltaTime, Action<GameObject, bool> onCreateOrDestroy)
    {
        this.getMoney = getMoney;
        this.adjustMoney = adjustMoney;
        this.getHackerLevel = getHackerLevel;
        TerminalsStateController.getRealtimeDeltaTime = getRealtimeDeltaTime;
        this.onCreateOrDestroy = onCreateOrDestroy;
    }

    /// <summary>
    /// The screen is told once the terminal has been filled, the frame after it was made.
    /// </summary>
    void Start()
    {
        if (onCreateOrDestroy != null)
        {
            onCreateOrDestroy(gameObject, true);
        }
    }

    void Update()
    {
        if (header != null)
        {
            if (header.moneyLabel != null && getMoney != null)
            {
                header.moneyLabel.text = getMoney().ToString();
            }
            if (header.hackkingLevelLabel != null && getHackerLevel != null)
            {
                header.hackkingLevelLabel.text = getHackerLevel().ToString();
            }
        }
    }

    void OnDestroy()
    {
        Close();
        if (instance == this)
        {
            instance = null;
        }
    }

    public void ChangeToZoomView(int id)
    {
        TerminalsAbilityManager.currentAbility = abilityManager.AbilitysList[id];
        isZoomedOnScreen = true;
        BroadcastMessage("HideOnZoom");
        BroadcastMessage("ShowZoomView");
        if (header != null)
        {
            header.DipHeader(TerminalsHeaderController.CloseButtonType.arrow);
        }
    }

    public void ChangeToListView()
    {
        isZoomedOnScreen = false;
        BroadcastMessage("HideOnZoomOut");
        BroadcastMessage("ShowListView");
        if (header != null)
        {
            header.ShowHeader();
            header.DipHeader(TerminalsHeaderController.CloseButtonType.close);
        }
    }

    /// <summary>
    /// Gives (or with a negative amount, takes) money; false when there isn't enough to take.
    /// </summary>
    public bool AdjustMoney(int amount)
    {
        return adjustMoney != null && adjustMoney(amount);
    }

    /// <summary>
    /// Buys the ability zoomed on: it needs the money and the hacker level; the header shakes the
    /// one that is short. True when bought.
    /// </summary>
    public bool TryBuyCurrentAbility()
    {
        TerminalsAbilityManager.Ability ability = TerminalsAbilityManager.currentAbility;
        if (ability == null || !ability.Valid || ability.Unlocked)
        {
            return false;
        }

        if (getHackerLevel != null && getHackerLevel() < ability.unlockLevel)
        {
            if (header != null)
            {
                header.LessHackkingLevel();
            }
            return false;
        }

        if (getMoney == null || getMoney() < ability.cost || !AdjustMoney(-ability.cost))
        {
            if (header != null)
            {
                header.LessMoney();
            }
            return false;
        }

        AbilityManager.Instance.UnlockAbility(ability.Definition.AbilityType);
        return true;
    }

    /// <summary>
    /// Zoomed on an ability, the close button goes back to the list; otherwise it closes the
    /// terminal.
    /// </summary>
    public void OnCloseButton()
    {
        if (isZoomedOnScreen)
        {
            ChangeToListView();
        }
        else
        {
            Destroy(gameObject);
        }
    }

    public void PlaySoundEffect(string audioCue)
    {
        AudioCuePlayer.PlayAudioCue(audioCueSheet, audioCue, Vector3.zero, AudioCuePlayer.PlaySpeedMatch.AlwaysContinue);
    }

    public void PlayDataBrokerDialog(string dialogCue)
    {
        DialogManager.PlayDialog(dataBrokerDialogCueSheet, dialogCue, Vector3.zero);
    }

    private void Close()
    {
        if (closed)
        {
            return;
        }

        closed = true;
        if (Closed != null)
        {
            Closed();
        }
        if (onCreateOrDestroy != null)
        {
            onCreateOrDestroy(gameObject, false);
        }
    }
}
