/// <summary>
/// A row of the options menu for one quality category: its values in a list, the one chosen is set
/// on the category when the menu saves. A locked category can't be changed.
/// </summary>
public class UIMainMenuOptionsQualitySetting : UIMainMenuOptionsDropDownElement
{
    private Quality.ICategory category;

    public void Initialize(Quality.ICategory category)
    {
        this.category = category;
        InitializeText(category.GetLocalizedName());

        int[] values = category.GetSelectableValues();
        int selectedIndex = System.Array.IndexOf(values, category.Value);
        InitializeValue(category.GetLocalizedValueNames(), selectedIndex, SetCategoryValue);

        if (PopupList != null)
        {
            PopupList.enabled = !category.Locked;
        }
    }

    private void SetCategoryValue(int index)
    {
        if (category != null && !category.Locked)
        {
            category.Value = category.GetSelectableValues()[index];
        }
    }
}
