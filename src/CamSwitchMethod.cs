/// <summary>
/// How the player's heading carries over when the camera switches.
/// </summary>
public enum CamSwitchMethod
{
    BlendWorldHeading,
    MaintainWorldHeading,
    BlendFrameOfReference,
    MaintainFrameOfReference
}
