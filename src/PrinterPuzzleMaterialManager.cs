/*
 * Runs a sequence of sub-puzzle prefabs under a stage, loading them one at a time by resource
 * path, and shows progress on a wire model and a solid model. Each completed level moves the
 * deform amount and the wire colour toward their final values. After the last level the solid
 * fades to opaque and the completion callback reports true. A deadlock shows a retry menu, and a
 * reset reloads the current level and fades that menu out.
 */
using UnityEngine;
using System.Collections;

public class PrinterPuzzleMaterialManager : MonoBehaviour, IPrinterPuzzleSubPuzzle<PrinterPuzzleMaterialManager.GameParameters>
{
    public struct GameParameters
    {
        public GameParameters(string[] myPuzzlePrefabs)
        {
            puzzlePrefabs = myPuzzlePrefabs;
        }

        public string[] puzzlePrefabs { get; private set; }
    }
    #region パズル初期化

    [SerializeField]
    string[] puzzleList;
    /// <summary>
    /// Replaces any inspector list with the caller's prefab paths and stores both callbacks. The
    /// list in place when Start runs decides the first level.
    /// </summary>
    public void InitializePuzzle(PrinterPuzzleMaterialManager.GameParameters completionParameters,
       System.Action<bool> completionStateCallback, System.Action myClosedCallback)
    {
        puzzleList = completionParameters.puzzlePrefabs;
        closedCallback = myClosedCallback;
        completionCallback = completionStateCallback;
    }


    System.Action<bool> completionCallback;

    #endregion
    System.Action closedCallback;

    [SerializeField]
    Transform gameStage;

    [SerializeField]
    UIWidget underMenuUI;

    [SerializeField]
    Renderer wire;

    [SerializeField]
    Renderer solid;

    PrinterPuzzleMaterialGame game;
    int currentLevelIndex;

    [SerializeField]
    Color beforColor = new Color(0.1f, 0.11f, 0.12f, 1);

    [SerializeField]
    Color afterColor = new Color(0, 0, 0, 1);

    float deform = 1.0f;

    float rootHeight = 1.0f;
    // Use this for initialization
    void Start()
    {
        // Clears leftover games under the stage so that only the freshly loaded level remains.
        foreach(PrinterPuzzleMaterialGame preexisting_obj in gameStage.GetComponentsInChildren<PrinterPuzzleMaterialGame>())
        {
            Destroy(preexisting_obj.gameObject);
        }
        
        // Loaded levels are scaled into stage units by dividing by half of this height.
        rootHeight = GetComponent<UIRoot>().activeHeight;
        LoadCurrentLevel();
        wire.enabled = true;
        solid.enabled = true;
        wire.material.SetColor("_Color", beforColor);
        solid.material.SetColor("_Color", afterColor);
        underMenuUI.gameObject.SetActive(false);

        AudioStreamController.RequestStream("UI_CH2_3DPrintMaterial_Amb", false, 0, true);
        AudioStreamController.RequestStream("MUS_CH2_3DPrinter02", true, 0, true);
    }

    public void LevelCompleted()
    {
        Destroy(game.gameObject);
        currentLevelIndex++;
        // The deform shrinks by one share of the list per level, starting from 1.05. With 4 levels
        // it goes 0.8, 0.55, 0.3 and then 0.05.
        float val = 1.05f - ((float)currentLevelIndex / puzzleList.Length);
        iTween.ValueTo(solid.gameObject, iTween.Hash(
                 "from", deform,
                 "to", val,
                 "time", 1.0f,
                 "delay", 0.0f,
                 "onUpdate", "OnShapeChanging",
                 "onUpdateTarget", this.gameObject,
                 "easetype", iTween.EaseType.easeInOutQuad,
                 "ignoretimescale", true)
            );
        // Stored immediately, so a level finished before the tween ends starts its next tween from
        // this target rather than from the value on screen.
        deform = val;

        // A blend of the two colours weighted by levels done. With 4 levels and 1 done, it is one
        // quarter afterColor and three quarters beforColor.
        Color col = (afterColor * currentLevelIndex + beforColor * (puzzleList.Length - currentLevelIndex)) / puzzleList.Length;
        iTween.ColorTo(wire.gameObject, iTween.Hash(
                "color",col,
                 "time", 2.0f,
                 "delay", 0.0f,
                 "easetype", iTween.EaseType.linear,
              "ignoretimescale", true));

        // Reaching the list length ends the game instead of loading an index past the end.
        if (currentLevelIndex >= puzzleList.Length)
        {
            CompleteGame();
        }
        else
        {
            LoadCurrentLevel();
        }
    }

    private void LoadCurrentLevel()
    {
        var game_obj = Object.Instantiate(Resources.Load(puzzleList[currentLevelIndex])) as GameObject;
        var myParent = game_obj.transform;
        myParent.parent = gameStage;
        // Position and scale are divided by half the root height, so a root height of 2 leaves
        // them unchanged and 4 halves them.
        myParent.localScale /= (rootHeight / 2);
        myParent.localPosition /= (rootHeight / 2);
        game = myParent.GetComponent<PrinterPuzzleMaterialGame>();
        game.Manager = this;

        AudioCuePlayer.PlayAudioCue("UI_CH2_3DPRINT", "UI_CH2_3DPrintMaterial_Start", Vector3.zero, AudioCuePlayer.PlaySpeedMatch.AlwaysContinue);
    }
    /// <summary>
    /// Called by the ValueTo tween on each update with the interpolated deform, which is applied
    /// equally on all three axes to both models.
    /// </summary>
    void OnShapeChanging(float val)
    {
        wire.GetComponent<KvantGenericDeformer>().deformAmount = Vector3.one * val;
        solid.GetComponent<KvantGenericDeformer>().deformAmount = Vector3.one * val;
    }

    /// <summary>
    /// Destroys every game under the stage, reloads the same level index, and fades the retry menu
    /// from 1 to 0, hiding it when the fade completes.
    /// </summary>
    public void ResetGame()
    {
        AudioCuePlayer.PlayAudioCue("UI_CH2_3DPRINT", "UI_CH2_3DPrintMaterial_Retry", Vector3.zero, AudioCuePlayer.PlaySpeedMatch.AlwaysContinue);

        PrinterPuzzleMaterialGame[] games = gameStage.GetComponentsInChildren<PrinterPuzzleMaterialGame>();
        foreach (var child in games)
        {
            Destroy(child.gameObject);
        }
        LoadCurrentLevel();

        iTween.ValueTo(this.gameObject, iTween.Hash(
  "from", 1.0f,
  "to", 0.0f,
  "time", 0.5f,
  "delay", 0.0f,
  "onUpdate", "OnChangeAlpha",
  "onComplete", "OnCompleteAlpha",
  "easetype", iTween.EaseType.easeOutQuad,
  "ignoretimescale", true)
);
    }

    public void CloseGame()
    {
        if (closedCallback != null)
            closedCallback();
    }
    void CompleteGame()
    {
        StartCoroutine(CompleteGameCoroutine(2.0f));

    }

    IEnumerator CompleteGameCoroutine(float duration)
    {
        // Raises only the alpha to 1 over the duration in real time. The end colour is then set
        // exactly, because the last frame may stop short of it.
        Renderer solidRenderer = solid.GetComponent<Renderer>();
        Color originalColor = solidRenderer.material.color;
        Color endColor = originalColor;
        endColor.a = 1.0f;

        float startTime = Time.realtimeSinceStartup;
        while (Time.realtimeSinceStartup < (startTime + duration))
        {
            solidRenderer.material.color = Color.Lerp(originalColor, endColor, (Time.realtimeSinceStartup - startTime) / duration);
            yield return null;
        }

        solidRenderer.material.color = endColor;

        if (completionCallback != null)
            completionCallback(true);

    }

    /// <summary>
    /// Plays the fail cue, shows the retry menu and fades it in from its current alpha to 1.
    /// </summary>
    public void Deadlock()
    {
        AudioCuePlayer.PlayAudioCue("UI_CH2_3DPRINT", "UI_CH2_3DPrintMaterial_Fail", Vector3.zero, AudioCuePlayer.PlaySpeedMatch.AlwaysContinue);
        underMenuUI.gameObject.SetActive(true);
        iTween.ValueTo(this.gameObject, iTween.Hash(
   "from", underMenuUI.alpha,
   "to", 1.0f,
   "time", 0.5f,
   "delay", 0.0f,
   "onUpdate", "OnChangeAlpha",
   "easetype", iTween.EaseType.easeOutQuad,
   "ignoretimescale", true)
);
    }

    void OnChangeAlpha(float val)
    {
        underMenuUI.alpha = val;
    }

    void OnCompleteAlpha()
    {
        underMenuUI.gameObject.SetActive(false);
    }


    /// <summary>
    /// Stops both audio streams that Start requested.
    /// </summary>
    void OnDestroy()
    {
        wire = null;
        solid = null;
        game = null;
        underMenuUI = null;
        gameStage = null;

        AudioStreamController.RequestStream("UI_CH2_3DPrintMaterial_Amb", false, 0, false);
        
        AudioStreamController.RequestStream("MUS_CH2_3DPrinter02", true, 0, false);
    }
}
