/// <summary>
/// An int-based enum with no values, so EnumExtensions.ToInt can unbox any int-based enum to it.
/// </summary>
public enum IntegerEnum : int
{
}
