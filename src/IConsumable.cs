/// <summary>
/// Marks an item that is used up.
/// </summary>
public interface IConsumable
{
}
