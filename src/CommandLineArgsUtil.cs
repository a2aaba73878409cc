using System;

public static class CommandLineArgsUtil
{
	// helper method for retrieving command line args, if they're supported by the current environment, returning an empty array otherwise.
	public static string[] GetCommandLineArgs()
	{
		try
		{
			// Platforms without command line support get an empty array instead of an exception.
			return Environment.GetCommandLineArgs();
		}
		catch (NotSupportedException)
		{
			return new string[0];
		}
	}

	// returns true if the given argument was passed on the command line
	public static bool HasArg(string arg)
	{
		bool found = false;
		var args = GetCommandLineArgs();
		// Starts at 1 to skip the executable path and stops at the first exact, case-sensitive
		// match.
		for (int i = 1; i < args.Length && !found; found |= string.Equals(args[i], arg), ++i);
		return found;
	}
}
