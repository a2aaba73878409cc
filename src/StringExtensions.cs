/// <summary>
/// String helpers.
/// </summary>
public static class StringExtensions
{
	/// <summary>
	/// The string without the given ending; unchanged when it does not end with it.
	/// </summary>
	public static string RemoveEnd(this string text, string end)
	{
		if (!string.IsNullOrEmpty(end) && text.EndsWith(end, System.StringComparison.Ordinal))
		{
			return text.Substring(0, text.Length - end.Length);
		}
		return text;
	}
}
