/*
 * Runs a hex-tile puzzle whose tiles are the child hex components. Start remembers the first
 * selected hex, places the player on it, plays every tile's show animation and reveals the player
 * and decoration after one second. Each tap goes through CheckAfterTap, which locks tapping, moves
 * the player and broadcasts the new turn number. After 0.6 seconds every hex runs its gimmick, and
 * 0.3 seconds later tapping is unlocked and the board is judged won or stuck. Manager must be
 * assigned before a win or deadlock reaches it.
 */
using UnityEngine;
using System.Collections;

public class PrinterPuzzleMaterialGame : MonoBehaviour {

    public PrinterPuzzleMaterialManager Manager { get; set; }

    [SerializeField]
    PrinterPuzzleMaterialPlayer player;

    [SerializeField]
    Transform decoration;

    public PrinterPuzzleMaterialHex selectedHex;
    /// <summary>
    /// Captured in Start so Reset can return the selection to the starting hex.
    /// </summary>
    PrinterPuzzleMaterialHex initSelectedHex;

    PrinterPuzzleMaterialHex[] hexs;

    int turnNumber;

    void Start()
    {
        turnNumber = 0;
        initSelectedHex = selectedHex;
        player.transform.position = selectedHex.transform.position;
        // Includes inactive-free child hexes only at Start, so hexes added later are never part of
        // turns or checks.
        hexs = transform.GetComponentsInChildren<PrinterPuzzleMaterialHex>();
        foreach (PrinterPuzzleMaterialHex h in hexs)
        {
            h.ShowAnimation();
        }

        player.gameObject.SetActive(false);
        decoration.gameObject.SetActive(false);
        StartCoroutine(InvokeAfterTime(ShowPlayer, 1f));
    }
    void ShowPlayer()
    {
        player.gameObject.SetActive(true);
        decoration.gameObject.SetActive(true);
    }

    public void Initialize()
    {
        foreach (PrinterPuzzleMaterialHex h in hexs)
        {
            h.Initialize();
        }
        selectedHex.ChangeState(PrinterPuzzleMaterialHex.State.Selected);
    }

    public void CheckAfterTap()
    {
        AllHexsCanTapTemporary(false);
        player.Motion(selectedHex.transform.position);
        // Pre-increment means the first turn broadcasts 1, and hexes without OnTurnUp are simply
        // skipped.
        BroadcastMessage("OnTurnUp", ++turnNumber, SendMessageOptions.DontRequireReceiver);

        StartCoroutine(InvokeAfterTime(Gimmick, 0.6f));
    }

	void PlayerMotion ()
	{
        player.Motion(selectedHex.transform.position);
	}

	public void PlayerMotion (Vector3 target)
	{
        player.Motion(target);
	}

    void Gimmick()
    {
        foreach (PrinterPuzzleMaterialHex h in hexs)
        {
            h.Gimmick();
        }
        StartCoroutine(InvokeAfterTime(CheckTappableAndCompleteFlag, 0.3f));
    }
    /// <summary>
    /// Tap lock is lifted first, then each hex reports how many moves it offers; a zero total with
    /// an unfinished board means deadlock.
    /// </summary>
    public void CheckTappableAndCompleteFlag()
    {
        AllHexsCanTapTemporary(true);

        int tappableHexs = 0;
        foreach (PrinterPuzzleMaterialHex h in hexs)
        {
            tappableHexs += h.CheckTappableOrNot();
        }

        //check game complete
        int checkCount = 0;
        foreach (PrinterPuzzleMaterialHex h in hexs)
        {
            if(h.state == PrinterPuzzleMaterialHex.State.Selected)
            {
                checkCount++;
            }
            else if(h.state == PrinterPuzzleMaterialHex.State.Coloring)
            {
                checkCount++;
            }
            // The win check runs inside the loop, so it fires at the last hex only when every hex
            // is Selected or Coloring, e.g. 7 of 7, and returns before the deadlock check.
            if(checkCount >= hexs.Length)
            {
                GameCompleted();
                return;
            }
        }

        //check sequence error
        if(tappableHexs == 0)
        {
            SequenceError();
        }
    }

    void AllHexsCanTapTemporary(bool b)
    {
        foreach(PrinterPuzzleMaterialHex h in hexs)
        {
            h.canTapTemporary = b;
        }
    }

    void SequenceError()
    {
        Manager.Deadlock();
    }
    /// <summary>
    /// Restores the starting selection and re-runs each hex's tappability check, discarding the
    /// counts.
    /// </summary>
    void Reset()
    {
        selectedHex = initSelectedHex;
        Initialize();
        foreach (PrinterPuzzleMaterialHex h in hexs)
        {
            h.CheckTappableOrNot();
        }
    }
    void GameCompleted()
    {
        foreach (PrinterPuzzleMaterialHex h in hexs)
        {
            if(h != null)
            {
                h.HideAnimation();
            }
        }
        decoration.gameObject.SetActive(false);
        player.Complete();
        StartCoroutine(InvokeAfterTime(NextGame, 2f));
        AudioCuePlayer.PlayAudioCue("UI_CH2_3DPRINT", "UI_CH2_3DPrintMaterial_Win", Vector3.zero, AudioCuePlayer.PlaySpeedMatch.AlwaysContinue);
    }
    void NextGame()
    {
        Manager.LevelCompleted();
    }

    /// <summary>
    /// Uses real time, so these delays ignore Time.timeScale and still elapse while the game is
    /// paused.
    /// </summary>
    IEnumerator InvokeAfterTime(System.Action callback, float duration)
    {
        float endTime = Time.realtimeSinceStartup + duration;
        while (Time.realtimeSinceStartup < endTime)
            yield return null;

        if (callback != null)
            callback();
    }
}
