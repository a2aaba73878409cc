/// <summary>
/// One stage of the printer puzzle: started with its parameters, it reports success or failure and
/// when its screen has closed.
/// </summary>
public interface IPrinterPuzzleSubPuzzle<T>
{
    void InitializePuzzle(T parameters, System.Action<bool> completionStateCallback, System.Action closedCallback);
}
