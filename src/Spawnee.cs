using UnityEngine;

/// <summary>
/// Marks an object made by a Spawner, which it is handed back to when despawned.
/// </summary>
public class Spawnee : MonoBehaviour
{
    public Spawner Spawner { get; set; }

    /// <summary>
    /// Returns the object to its spawner; one without a spawner is destroyed.
    /// </summary>
    public void Despawn()
    {
        if (Spawner != null)
        {
            Spawner.Despawn(transform);
        }
        else
        {
            Destroy(gameObject);
        }
    }
}
