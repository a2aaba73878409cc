/// <summary>
/// Something advanced once a frame by its owner.
/// </summary>
public interface IUpdatable
{
	void Update(float deltaTime);
}
