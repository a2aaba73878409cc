/*
 * Holds a product ID and opens its link when clicked; SetAmazonSprite swaps the button's sprite by
 * name.
 */
using UnityEngine;

public class UIAmazonButton : MonoBehaviour {

    public string amazonProductID;

    public void SetAmazonSprite(string spriteName)
    {
        UISprite sprite = GetComponent<UISprite>();
        sprite.spriteName = spriteName;
    }

    void OnClick()
    {
        MobileAssociatesWrapper.OpenLink(amazonProductID);
    }

}
