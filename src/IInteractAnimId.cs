/// <summary>
/// Names an interaction animation by the Animator hash of its name.
/// </summary>
public interface IInteractAnimId
{
    int Hash { get; }
}
