/// <summary>
/// Marks a string field that holds a localization id, so the field is localized by its own value.
/// </summary>
public class LocIdAttribute : BaseLocalizedAttribute
{
	protected override string Localize(string fieldValue)
	{
		return HardcodedLocalizedTextManager.getLocalizedString(fieldValue);
	}
}
