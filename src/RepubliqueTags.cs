/// <summary>
/// Holds the constant tag name used for valid cameras.
/// </summary>
public static class RepubliqueTags
{
    public const string VALID_CAMERA = "ValidCamera";
};
