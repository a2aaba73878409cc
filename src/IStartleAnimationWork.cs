/// <summary>
/// An object whose startle reaction plays a work animation; the startled actor looks up its
/// playback by this id.
/// </summary>
public interface IStartleAnimationWork
{
    IInteractAnimId AnimationWorkId { get; }
}
