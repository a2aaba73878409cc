/// <summary>
/// Anything that can be told to close through its one Close method.
/// </summary>
public interface IAbstractMenu
{
	void Close();
}
