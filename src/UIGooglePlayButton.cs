/*
 * Opens url through Application.OpenURL when clicked; SetGoogleSprite changes its UISprite image.
 */
using UnityEngine;

public class UIGooglePlayButton : MonoBehaviour {

    public string url;

    public void SetGoogleSprite(string spriteName)
    {
        GetComponent<UISprite>().spriteName = spriteName;
    }

    void OnClick()
    {
        Application.OpenURL(url);
    }
}
