/// <summary>
/// A component that takes the platform's rerouted data; returns false when it could not use it.
/// </summary>
public interface IDataRerouterReceiver<T>
{
    bool ReceiveRerouterData(T rerouterData);
}
