/// <summary>
/// Something that can be requested and released, such as a RequestCounter.
/// </summary>
public interface IRequestable
{
    bool Request();

    bool Release();
}
