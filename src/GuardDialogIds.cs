/// <summary>
/// Cue names of the guards' lines in their dialog sheets.
/// </summary>
public static class GuardDialogIds
{
	public const string hopeInConfinement = "HopeInConfinement";
	public const string immune = "Immune";
	public const string radioChatter = "RadioChatter";
	public const string raiseAlertEnemyConfirmed = "RaiseAlertEnemyConfirmed";
	public const string searchLostTarget = "SearchLostTarget";
}
