using System;

/// <summary>
/// A puzzle that runs by itself once given its data file, and calls back when it is done.
/// </summary>
public interface ISelfManagedPuzzle
{
	void Initialize(string paramXMLFileName, Action paramCompletionCallback);
}
