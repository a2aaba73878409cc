/// <summary>
/// One patrol route per global threat level, for each of the plain and gamepad sets.
/// </summary>
public interface IPatrolRoutes
{
    PatrolRoute PatrolRouteGuarded { get; }
    PatrolRoute PatrolRouteElevated { get; }
    PatrolRoute PatrolRouteHigh { get; }
    PatrolRoute PatrolRouteSevere { get; }

    PatrolRoute GamepadPatrolRouteGuarded { get; }
    PatrolRoute GamepadPatrolRouteElevated { get; }
    PatrolRoute GamepadPatrolRouteHigh { get; }
    PatrolRoute GamepadPatrolRouteSevere { get; }
}
