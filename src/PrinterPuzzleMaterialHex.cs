using System.Collections;
using UnityEngine;

/// <summary>
/// One tile of a printer material level. The figure stands on the Selected tile; tapping a free
/// tile next to it moves the figure there and colours the tile it left. The level is won once every
/// tile is coloured or selected, and lost when no free tile is left next to the figure.
/// </summary>
public class PrinterPuzzleMaterialHex : MonoBehaviour
{
    public enum State
    {
        Normal,
        Selected,
        Coloring,
        Blocked
    }

    public enum GimmickType
    {
        None,
        Toggle
    }

    public State state;

    /// <summary>
    /// Cleared by the level while a move plays out, so no tap is taken in between.
    /// </summary>
    public bool canTapTemporary = true;

    [SerializeField]
    private State initialState = State.Normal;
    [Tooltip("Toggle: a free tile turns blocked, and a blocked one free, after every move.")]
    [SerializeField]
    private GimmickType gimmick = GimmickType.None;
    [SerializeField]
    private UIWidget tileWidget;
    [SerializeField]
    private Color normalColor = Color.white;
    [SerializeField]
    private Color tappableColor = Color.green;
    [SerializeField]
    private Color selectedColor = Color.yellow;
    [SerializeField]
    private Color coloringColor = Color.blue;
    [SerializeField]
    private Color blockedColor = Color.gray;
    [SerializeField]
    private float animationTime = 0.5f;

    private PrinterPuzzleMaterialGame game;
    private bool tappable;
    private Vector3 shownScale = Vector3.one;

    private PrinterPuzzleMaterialGame Game
    {
        get
        {
            if (game == null)
            {
                game = GetComponentInParent<PrinterPuzzleMaterialGame>();
            }
            return game;
        }
    }

    private void Awake()
    {
        shownScale = transform.localScale;
    }

    public void Initialize()
    {
        ChangeState(initialState);
    }

    public void ChangeState(State newState)
    {
        state = newState;
        tappable = false;
        RefreshColor();
    }

    /// <summary>
    /// Works out whether the figure can move here now; 1 if so, else 0.
    /// </summary>
    public int CheckTappableOrNot()
    {
        PrinterPuzzleMaterialHex selected = Game != null ? Game.selectedHex : null;
        tappable = state == State.Normal && selected != null && selected != this && IsNextTo(selected);
        RefreshColor();
        return tappable ? 1 : 0;
    }

    public void Gimmick()
    {
        if (gimmick == GimmickType.Toggle)
        {
            if (state == State.Normal)
            {
                ChangeState(State.Blocked);
            }
            else if (state == State.Blocked)
            {
                ChangeState(State.Normal);
            }
        }
    }

    /// <summary>
    /// NGUI's click on the tile.
    /// </summary>
    private void OnClick()
    {
        if (!canTapTemporary || !tappable || Game == null)
        {
            return;
        }
        Game.selectedHex.ChangeState(State.Coloring);
        Game.selectedHex = this;
        ChangeState(State.Selected);
        Game.CheckAfterTap();
    }

    public void ShowAnimation()
    {
        StartCoroutine(Scale(Vector3.zero, shownScale, true));
    }

    public void HideAnimation()
    {
        StartCoroutine(Scale(transform.localScale, Vector3.zero, false));
    }

    /// <summary>
    /// Once the starting tile has appeared, the level sets its tiles up and finds the first moves.
    /// </summary>
    private IEnumerator Scale(Vector3 from, Vector3 to, bool showing)
    {
        float time = 0f;
        while (time < animationTime)
        {
            transform.localScale = Vector3.Lerp(from, to, time / animationTime);
            time += Time.unscaledDeltaTime;
            yield return null;
        }
        transform.localScale = to;
        if (showing && Game != null && Game.selectedHex == this)
        {
            Game.Initialize();
            Game.CheckTappableAndCompleteFlag();
        }
    }

    /// <summary>
    /// Tiles are neighbours when no other pair of tiles of the level lies clearly closer.
    /// </summary>
    private bool IsNextTo(PrinterPuzzleMaterialHex other)
    {
        PrinterPuzzleMaterialHex[] tiles = Game.GetComponentsInChildren<PrinterPuzzleMaterialHex>();
        float closest = float.PositiveInfinity;
        for (int i = 0; i < tiles.Length; i++)
        {
            for (int j = i + 1; j < tiles.Length; j++)
            {
                closest = Mathf.Min(closest, (tiles[i].transform.position - tiles[j].transform.position).sqrMagnitude);
            }
        }
        return (transform.position - other.transform.position).sqrMagnitude <= closest * 1.44f;
    }

    private void RefreshColor()
    {
        if (tileWidget == null)
        {
            return;
        }
        switch (state)
        {
            case State.Selected:
                tileWidget.color = selectedColor;
                break;
            case State.Coloring:
                tileWidget.color = coloringColor;
                break;
            case State.Blocked:
                tileWidget.color = blockedColor;
                break;
            default:
                tileWidget.color = tappable ? tappableColor : normalColor;
                break;
        }
    }
}
