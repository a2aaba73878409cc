/// <summary>
/// Something an UpdateDistributer updates every few frames instead of every frame.
/// </summary>
public interface IDistributedUpdateable
{
	void DistributedUpdate();
}
