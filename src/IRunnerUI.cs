/// <summary>
/// The running display the athlete costume turns on while worn.
/// </summary>
public interface IRunnerUI
{
	bool enabled { get; set; }
}
