namespace Drone
{
    /// <summary>
    /// The drone's on-screen controls, handed the drone's mover when the view is entered.
    /// </summary>
    public interface IUAVUI
    {
        DroneAnimationSequencer UavControl { set; }
    }
}
