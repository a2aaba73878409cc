/*
 * Runs one PIN entry at a time. OpenPanel builds the panel from the world's prefab, or from a bare
 * object, replacing any panel still open, and sets the digit each key shows. PressKey appends the
 * digit of the pressed key, and once the entry is as long as the code, the whole entry is compared
 * and one outcome callback runs. Update counts the timer down and, outside Basic, reshuffles the
 * keys every shuffleDelay seconds.
 */
using System;
using UnityEngine;

/// <summary>
/// The PIN keypad: Basic keys show 0 to 9, the other modes shuffle random digits (Impossible never
/// shows the next needed one). The panel closes on success, failure or timeout.
/// </summary>
public class UIPincodePanel : MonoBehaviour
{
    public enum PincodeMode
    {
        Basic,
        Impossible,
        Corrupted
    }

    private const int KeyCount = 10;

    private static UIPincodePanel openPanel;

    [SerializeField]
    private UILabel entryLabel;
    [SerializeField]
    private UILabel timerLabel;
    [Tooltip("The labels of the ten keys, in key order.")]
    [SerializeField]
    private UILabel[] keyLabels;

    private string code;
    private PincodeMode mode;
    private float timeLeft;
    private float shuffleDelay;
    private int maxShuffleWithoutTargetDigit;
    private Action onSuccess;
    private Action onFail;
    private Action onTimeout;

    private readonly int[] keyDigits = new int[KeyCount];
    private string entered = string.Empty;
    private float shuffleTimeLeft;
    private int shufflesWithoutTarget;

    public static UIPincodePanel OpenPanel(string code, PincodeMode mode, float timer, float shuffleDelay, int maxShuffleWithoutTargetDigit,
        Action success, Action fail, Action timeout)
    {
        if (openPanel != null)
        {
            Destroy(openPanel.gameObject);
        }
        GameObject prefab = WorldProperties.Instance != null ? WorldProperties.Instance.LoadUIPincodePanel() : null;
        GameObject panelObject = prefab != null ? (GameObject)Instantiate(prefab) : new GameObject("UIPincodePanel");
        UIPincodePanel panel = panelObject.GetComponent<UIPincodePanel>();
        if (panel == null)
        {
            panel = panelObject.AddComponent<UIPincodePanel>();
        }
        openPanel = panel;
        panel.code = code;
        panel.mode = mode;
        panel.timeLeft = timer;
        panel.shuffleDelay = shuffleDelay;
        panel.maxShuffleWithoutTargetDigit = maxShuffleWithoutTargetDigit;
        panel.onSuccess = success;
        panel.onFail = fail;
        panel.onTimeout = timeout;
        for (int i = 0; i < KeyCount; i++)
        {
            panel.keyDigits[i] = i;
        }
        // Basic keeps key i on digit i; the other modes shuffle at once, aiming at the code's
        // first digit since nothing is entered yet.
        if (mode != PincodeMode.Basic)
        {
            panel.Shuffle();
        }
        panel.Refresh();
        return panel;
    }

    public void PressKey(int keyIndex)
    {
        if (!enabled)
        {
            return;
        }
        entered += keyDigits[keyIndex].ToString();
        Refresh();
        // A wrong digit is not caught early: a 4-digit code is judged only after the fourth press.
        if (entered.Length >= code.Length)
        {
            Finish(entered == code ? onSuccess : onFail);
        }
    }

    private void Update()
    {
        // Unscaled time keeps the timer and the shuffles running while the time scale is zero.
        timeLeft -= Time.unscaledDeltaTime;
        if (timeLeft <= 0f)
        {
            Finish(onTimeout);
            return;
        }
        if (mode != PincodeMode.Basic)
        {
            shuffleTimeLeft -= Time.unscaledDeltaTime;
            if (shuffleTimeLeft <= 0f)
            {
                Shuffle();
            }
        }
        Refresh();
    }

    private void Shuffle()
    {
        shuffleTimeLeft = shuffleDelay;
        // The digit the next press needs; once the entry is full the index stays on the last
        // digit. Expects a non-empty code made of the characters 0 to 9.
        int target = code[Mathf.Min(entered.Length, code.Length - 1)] - '0';
        // Corrupted forces the target once maxShuffleWithoutTargetDigit shuffles in a row lacked
        // it: with 2, the misses count 1 and 2, and the third shuffle is forced.
        bool forceTarget = mode == PincodeMode.Corrupted && shufflesWithoutTarget >= maxShuffleWithoutTargetDigit;
        bool showsTarget = false;
        for (int i = 0; i < KeyCount; i++)
        {
            // Each key is drawn on its own, so digits can repeat or be missing.
            int digit = UnityEngine.Random.Range(0, KeyCount);
            if (mode == PincodeMode.Impossible && digit == target)
            {
                // Impossible moves the target to the next digit, with 9 wrapping to 0, so it never
                // shows.
                digit = (digit + 1) % KeyCount;
            }
            keyDigits[i] = digit;
            showsTarget |= digit == target;
        }
        if (forceTarget && !showsTarget)
        {
            keyDigits[UnityEngine.Random.Range(0, KeyCount)] = target;
            showsTarget = true;
        }
        shufflesWithoutTarget = showsTarget ? 0 : shufflesWithoutTarget + 1;
    }

    private void Refresh()
    {
        if (entryLabel != null)
        {
            entryLabel.text = entered;
        }
        if (timerLabel != null)
        {
            // Rounds up: 2.3 seconds left shows as 3.
            timerLabel.text = Mathf.CeilToInt(Mathf.Max(0f, timeLeft)).ToString();
        }
        if (keyLabels != null)
        {
            for (int i = 0; i < keyLabels.Length && i < KeyCount; i++)
            {
                keyLabels[i].text = keyDigits[i].ToString();
            }
        }
    }

    private void Finish(Action outcome)
    {
        // The static slot is cleared before the callback, so an outcome can open a new panel
        // without this one clearing it afterwards. Disabling stops Update and PressKey for the
        // rest of the frame, before Destroy takes effect.
        if (openPanel == this)
        {
            openPanel = null;
        }
        Destroy(gameObject);
        enabled = false;
        if (outcome != null)
        {
            outcome();
        }
    }
}
