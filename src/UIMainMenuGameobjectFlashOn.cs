/*
 * Makes a set of objects flicker on each time this component is enabled. Show starts one coroutine
 * per non-null target, and each waits its own delay before flickering.
 */
using UnityEngine;
using System.Collections;

public class UIMainMenuGameobjectFlashOn : MonoBehaviour
{
    [SerializeField]
    private FlashTarget[] thingsToFlashOn;

    public FlashTarget[] ThingsToFlashOn
    {
        get { return thingsToFlashOn; }
        set { thingsToFlashOn = value; }
    }

    void OnEnable()
    {
        Show();
    }

    public void Show()
    {
        if (thingsToFlashOn != null)
        {
            for (int i = 0; i < thingsToFlashOn.Length; ++i)
            {
                if(thingsToFlashOn[i].target != null)
                {
                    StartCoroutine(Flash(thingsToFlashOn[i].target, thingsToFlashOn[i].delay));
                }
            }
        }
    }

    /// <summary>
    /// Hides the target at once and waits delay plus 0.05 s. It then toggles off, on, off, on at
    /// 0.05 s steps, ending visible about delay + 0.2 s after the start. WaitForSeconds uses scaled
    /// time.
    /// </summary>
    IEnumerator Flash(GameObject target, float delay)
    {
        SetObjectStates(target, false);
        yield return new WaitForSeconds(delay);
        yield return new WaitForSeconds(0.05f);
        SetObjectStates(target, false);
        yield return new WaitForSeconds(0.05f);
        SetObjectStates(target, true);
        yield return new WaitForSeconds(0.05f);
        SetObjectStates(target, false);
        yield return new WaitForSeconds(0.05f);
        SetObjectStates(target, true);
    }
    void SetObjectStates(GameObject target, bool newState)
    {
		// The null check also covers a target destroyed during the waits.
		if (target != null)
		{
			target.SetActive(newState);
		}
    }
    [System.Serializable]
    public class FlashTarget
    {
        [SerializeField]
        public GameObject target;
        [SerializeField]
        public float delay = 0.5f;
    }
}
