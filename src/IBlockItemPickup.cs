/// <summary>
/// A component beside a PickUpItem that can refuse its pickup.
/// </summary>
public interface IBlockItemPickup
{
	bool ShouldBlockItemPickup();
}
