/*
 * On click, finds the parent load button and the scene's save data list, opens the delete
 * confirmation for that slot's id and plays the checkmark cue.
 */
using UnityEngine;

public class UIMainMenuSaveDataDeleteButton : MonoBehaviour
{
    #region Public Methods
    #endregion

    #region Private Methods
    private void OnClick()
    {
        UIMainMenuLoadButton loadButton = SearchComponent.SearchParent<UIMainMenuLoadButton>(gameObject);
        UIMainMenuSaveDataList saveList = FindObjectOfType(typeof(UIMainMenuSaveDataList)) as UIMainMenuSaveDataList;
        saveList.OpenDeleteConfirmationWindow(loadButton.id);
        UIMainMenu.Instance.PlaySoundEffect("UI_MAINMENU_CHECKMARK");
    }
    #endregion
}
