/*
 * Exposes an enabled switch that callers can read or set for a camera rotater.
 */
namespace TorbeRen
{
    public interface ICameraRotater
    {
        bool enabled { get; set; }
    }
}
