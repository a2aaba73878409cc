/*
 * Lets callers read or set whether a drone animation sequencer UI is active.
 */
namespace Drone
{
    public interface IDroneAnimationSequencerUI
    {
        bool Active { get; set; }
    }
}
