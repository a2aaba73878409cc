/// <summary>
/// The eight patrol routes an actor picks from by global threat level; patrolRoute is the
/// Elevated one.
/// </summary>
public class PatrolRouteCollection : IPatrolRoutes
{
    public PatrolRoute patrolRouteOnGuarded;
    public PatrolRoute patrolRoute;
    public PatrolRoute patrolRouteOnHigh;
    public PatrolRoute patrolRouteOnSevere;

    public PatrolRoute gamepadPatrolRouteOnGuarded;
    public PatrolRoute gamepadPatrolRoute;
    public PatrolRoute gamepadPatrolRouteOnHigh;
    public PatrolRoute gamepadPatrolRouteOnSevere;

    public PatrolRoute PatrolRouteGuarded { get { return patrolRouteOnGuarded; } }
    public PatrolRoute PatrolRouteElevated { get { return patrolRoute; } }
    public PatrolRoute PatrolRouteHigh { get { return patrolRouteOnHigh; } }
    public PatrolRoute PatrolRouteSevere { get { return patrolRouteOnSevere; } }

    public PatrolRoute GamepadPatrolRouteGuarded { get { return gamepadPatrolRouteOnGuarded; } }
    public PatrolRoute GamepadPatrolRouteElevated { get { return gamepadPatrolRoute; } }
    public PatrolRoute GamepadPatrolRouteHigh { get { return gamepadPatrolRouteOnHigh; } }
    public PatrolRoute GamepadPatrolRouteSevere { get { return gamepadPatrolRouteOnSevere; } }

    /// <summary>
    /// True when any gamepad route is set; otherwise gamepad mode uses the plain routes.
    /// </summary>
    public bool HasDefinedGamepadRoutes()
    {
        return gamepadPatrolRouteOnGuarded != null || gamepadPatrolRoute != null
            || gamepadPatrolRouteOnHigh != null || gamepadPatrolRouteOnSevere != null;
    }
}
