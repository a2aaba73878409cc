/// <summary>
/// Boxes a value type, enabling reference semantics
/// </summary>
/// <typeparam name="T">An arbitrary value type</typeparam>
public class Ref<T>
{
    [SerializeThis]
    private T _value;
    public T Value
    {
        get { return _value; }
        set { _value = value; }
    }

    /// <summary>
    /// An empty Ref holds default(T), such as 0 for int.
    /// </summary>
    public Ref()
    {

    }

    public Ref(T value)
    {
        _value = value;
    }
}
