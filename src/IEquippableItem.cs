/// <summary>
/// Marks an item that can be equipped.
/// </summary>
public interface IEquippableItem
{
}
