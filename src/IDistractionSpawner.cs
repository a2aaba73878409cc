/// <summary>
/// An object that raises a Distraction, which the NPCs' sensors can look up.
/// </summary>
public interface IDistractionSpawner
{
    Distraction GetSpawnedDistraction();
}
