/*
 * Closes the passport view through the inventory singleton when clicked.
 */
using UnityEngine;

public class UIPassportCloseButton : MonoBehaviour
{
    void OnClick()
    {
        UIInventory.Instance.ShowPassport(false,false);
    }
    
}
