using UnityEngine;

/// <summary>
/// Tab height is stored as a normalized y, 0 bottom to 1 top. Drags move it directly; on release it
/// eases with SmoothDamp to the top, the top menu or the bottom.
/// </summary>
public class TransitionTab : MonoBehaviour
{
    #region Singleton
    private static TransitionTab instance = null;
    public static TransitionTab Instance
    {
        get
        {
            if (instance == null)
                instance = (TransitionTab)FindObjectOfType(typeof(TransitionTab));
            return instance;
        }
    }
    #endregion


    #region Private/Protected Fields
    const float topY = 1.0f;
    const float bottomY = 0.0f;
    const float tabScaleHeight = 0.04f;

    const float topMenuY = 0.86f;
    const bool useTimerOnTopMenu = true;
    const float maxTimeOnTopMenu = 3.0f;

    const float smoothTime = 0.3f;  // Time it takes to reach the target.

    protected float timerOnTopMenu = 0.0f;  // Time the tab has been on the top menu position (to be spent there for a set time and then set to the top screen).

    protected Vector2 positionTarget;  // Position the tab is being automated to via MoveAllTheWay().
    protected bool onAutoMovement = false;  // Whether the tab is set to move to a position automatically.

    protected float velocity = 0.0f;  // Used by the smooth damp function on the tab's movement.
    #endregion


    #region Public Fields
    public Vector2 position;  // Normalized position of the tab in screen space. x [0-1] (0 is left, 1 is right) and y [0-1] (0 is bottom, 1 is top).
    public Vector2 size;  // Size of the tab in screen space, in pixels.

    #region Tab Transition Methods
    public enum TabThreshold  // Tab will try to go to the top, top menu, or bottom by default in that order from LEFT to RIGHT.
    {
        TopScreen,
        TopMenu,
        BottomScreen
    }
    #endregion
    #endregion


    #region Monobehaviour Methods
    void Start()
    {
        // Full width, 4% of the height, e.g. 43.2 px on a 1080 px screen.
        size = new Vector2(Screen.width, tabScaleHeight * Screen.height);
        position = new Vector2(0.0f, topY); 
        velocity = 0.0f;
        timerOnTopMenu = 0.0f;
    }

    public void TranslateY(float deltaY)
    {
        // Pixels to normalized units, e.g. 108 px on 1080 is 0.1. A manual drag cancels any
        // automatic movement.
        position.y += deltaY / Screen.height;

        position.y = Mathf.Clamp(position.y, bottomY, topY);

        onAutoMovement = false;
    }

    void Update()
    {

        // Timer and easing both run only while this flag is on.
        if (NetworkMode._debugAllowNetworkMode)
        {
            // Revert back to the top screen position after maxTimeOnTopMenu seconds on the top menu.
            if (IsTopMenuOn())
            {
                // Counts only while the target is the top menu. Each MoveAllTheWay restarts it.
                timerOnTopMenu += Time.deltaTime;

                if (timerOnTopMenu > maxTimeOnTopMenu)
                {
                    MoveAllTheWay(TabThreshold.TopScreen);
                }
            }

            // Update of auto movement.
            if (onAutoMovement)
            {
                // Call the smooth damp function.
                position.y = Mathf.SmoothDamp(position.y, positionTarget.y, ref velocity, smoothTime);

                // Stop the auto movement on a check.
                float diffY = Mathf.Abs(positionTarget.y - position.y);

                // SmoothDamp only approaches the target, so it snaps within 0.005 of screen height
                // and stops.
                if (diffY < 0.005f)
                {
                    position.y = positionTarget.y;

                    // Stop this update loop.
                    onAutoMovement = false;
                }
            }
        }
    }
    #endregion


    #region Interface for Script Control
    public bool IsWithinBounds(Vector2 point)
    {
        Vector2 viewportCoordinates = BioCamManager.Instance.MainCamera.ScreenToViewportPoint(point);

        if (viewportCoordinates.x >= 0.0f && viewportCoordinates.x <= 1.0f)
        { 
            // The hit band spans tabScaleHeight on each side of position.y, twice the tab's drawn
            // height.
            if (viewportCoordinates.y <= position.y + tabScaleHeight && viewportCoordinates.y >= position.y - tabScaleHeight)
            {
                return true;
            }

            return false;
        }

        Debug.LogError("Viewport's x is outside 0.0f-1.0f range.", this);
        return false;
    }

    public void OnFingerUp(float lastDeltaY)
    {
        bool moveToTop;

        // A non-zero last delta picks the direction. Without one, the tab goes to whichever half
        // it is in.
        if (lastDeltaY != 0.0f)
        {
            moveToTop = (lastDeltaY > 0.0f) ? true : false;
        }
        else
        {
            moveToTop = (position.y > 0.5f) ? true : false;
        }

        TabThreshold target;

        if (moveToTop == true)
        {
            target = TabThreshold.TopScreen;
        }
        else
        {
            // A downward release stops at the top menu only while the tab is still above it;
            // otherwise it goes to the bottom.
            if (IsAboveTopMenuThreshold())
            { 
                target = TabThreshold.TopMenu;
            }
            else
            {
                target = TabThreshold.BottomScreen;
            }
        }

        MoveAllTheWay(target);
    }

    public void MoveAllTheWay(TabThreshold tabThreshold)
    {
        // With the flag off, releases do not move the tab.
        if (NetworkMode._debugAllowNetworkMode)
        {
            if (tabThreshold == TabThreshold.TopScreen)
            {
                positionTarget.y = topY;

                // Gameplay is switched in as soon as the move starts, not when the tab arrives.
                NetworkMode.Instance.SwitchToMode(NetworkMode.UserControlState.Gameplay);
            }
            else if (tabThreshold == TabThreshold.TopMenu)
            {
                positionTarget.y = topMenuY;
            }
            else if (tabThreshold == TabThreshold.BottomScreen)
            {
                positionTarget.y = bottomY;
            }
            else
            {
                Debug.LogError("Invalid tabThreshold given.", this);
            }

            positionTarget.x = position.x;

            onAutoMovement = true;
            velocity = 0.0f;  // Starting a move from a static speed.
            timerOnTopMenu = 0.0f;  // Reset the timer on return to the top menu (if a threshold is crossed).
        }
    }

    public bool IsMoving()
    {
        return onAutoMovement;
    }

    bool IsAboveTopMenuThreshold()
    {
        return position.y > topMenuY;
    }

    public bool IsTopMenuOn()
    {
        // Exact comparison holds because the target is assigned from the same constant.
        return positionTarget.y == topMenuY;
    }

    public void ResetTopMenuTimer()
    {
        timerOnTopMenu = 0.0f;
    }
    #endregion
}
