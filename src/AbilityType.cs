/// <summary>
/// The player's abilities. Values run from zero without gaps: AbilityManager keeps one slot per
/// value, and each name is the tag of the ability's entry in the abilities XML.
/// </summary>
public enum AbilityType
{
    None,
    PatrolViz,
    Overload,
    Iris,
    Scan,
    Wiretap,
    Read,
    Inspect,
    ReduceThreatLevel,
    XRay,
    Uncensor,
    BMI,
    Silence,
    Spy,
    Lock,
    DevAudio,
    Disarm,
    Ping,
    Delay,
    ExtraTime,
    BatterySiphon
}
