/// <summary>
/// What a skip button asks of the sequence it can skip.
/// </summary>
public interface ISkipButtonClient
{
    bool SkipButtonTimesOut();

    bool CanSkip();

    bool CanDisplay();

    void PerformSkip();
}
