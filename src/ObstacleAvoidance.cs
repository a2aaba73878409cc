/// <summary>
/// How another actor stands in the way of a moving actor's path.
/// </summary>
public static class ObstacleAvoidance
{
    public enum Scenario
    {
        NO_AVOIDANCE,
        STANDING_ON_DESTINATION,
        STANDING_ON_PATHPOINT,
        STANDING_IN_PATH,
        MOVING_OPPOSITE,
        INVALID,
    }
}
