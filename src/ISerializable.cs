/// <summary>
/// Something that saves and restores its own state.
/// </summary>
public interface ISerializable
{
    void Save();

    void Load();
}
