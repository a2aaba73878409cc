/*
 * Ways to limit arc-ball rotation: 2D only, horizontal only, or unlimited.
 */
namespace Tortavel.Blueprint3DS
{
    public enum ArcBallRotationConstraint
    {
        Only2D,
        OnlyHorizontal,
        None
    }
}
