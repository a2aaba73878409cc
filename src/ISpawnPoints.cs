/// <summary>
/// A read-only run of spawn points.
/// </summary>
public interface ISpawnPoints
{
    int Length { get; }

    SpawnPoint this[int index] { get; }
}
