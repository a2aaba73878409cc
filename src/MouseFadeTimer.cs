/*
 * CreateInstance builds the single pointer-watching object on its first call and returns that same
 * object afterwards. Each Update compares the pointer position with the last one, resets the idle
 * time and shows the cursor on any change, and hides the cursor after three seconds without
 * change.
 */
using UnityEngine;

/// <summary>
/// Hides the mouse pointer once it has stood still for a while, and shows it again when it moves.
/// </summary>
public class MouseFadeTimer : MonoBehaviour
{
    private const float HIDE_AFTER_SECONDS = 3f;

    private static MouseFadeTimer instance = null;

    private Vector3 lastMousePosition;
    private float idleTime;

    public static MouseFadeTimer CreateInstance()
    {
        if (instance == null)
        {
            instance = new GameObject("MouseFadeTimer").AddComponent<MouseFadeTimer>();
        }
        return instance;
    }

    void Start()
    {
        lastMousePosition = Input.mousePosition;
    }

    void Update()
    {
        Vector3 mousePosition = Input.mousePosition;
        if (mousePosition != lastMousePosition)
        {
            lastMousePosition = mousePosition;
            idleTime = 0f;
            Cursor.visible = true;
        }
        else
        {
            // Unscaled time keeps counting while the game is paused with a zero time scale.
            idleTime += Time.unscaledDeltaTime;
            if (idleTime >= HIDE_AFTER_SECONDS)
            {
                Cursor.visible = false;
            }
        }
    }

    /// <summary>
    /// Shows the cursor again on teardown and empties the static slot, so CreateInstance can build
    /// a new object.
    /// </summary>
    void OnDestroy()
    {
        Cursor.visible = true;
        if (instance == this)
        {
            instance = null;
        }
    }
}
