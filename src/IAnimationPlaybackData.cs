using AI;

/// <summary>
/// How an animation is started on the Animator and how its playing is confirmed.
/// </summary>
public interface IAnimationPlaybackData
{
    AnimParameterType PlayType { get; }
    AnimConfirmationType ConfirmationType { get; }
    float CrossfadeTime { get; }
    int ParameterHash { get; }
    int ParamIntValue { get; }
    int TagHash { get; }
    int NameHash { get; }
    bool Loops { get; }
}
