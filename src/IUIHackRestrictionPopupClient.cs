/// <summary>
/// What a hack restriction popup tells when it is closed.
/// </summary>
public interface IUIHackRestrictionPopupClient
{
    void HandleOnRestrictionClose();
}
