using UnityEngine;

/// <summary>
/// A save slot's progress graph: one part per episode, filled as far as that episode was played.
/// </summary>
public class UIMainMenuOrigamiGraph : MonoBehaviour
{
    [SerializeField]
    private UISprite[] episodeParts = new UISprite[5];

    public void SetLoadGame(float progress1, float progress2, float progress3, float progress4, float progress5)
    {
        float[] progress = { progress1, progress2, progress3, progress4, progress5 };
        for (int i = 0; i < episodeParts.Length && i < progress.Length; ++i)
        {
            if (episodeParts[i] != null)
            {
                episodeParts[i].fillAmount = Mathf.Clamp01(progress[i]);
            }
        }
    }
}
