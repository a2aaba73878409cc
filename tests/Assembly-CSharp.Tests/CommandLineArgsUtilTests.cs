/*
 * Needs the test run to be started with at least one argument. HasArg is expected to find the last
 * argument, but not args[0], which is the program path, or an unknown switch.
 */
using System;
using Xunit;

public class CommandLineArgsUtilTests
{
	[Fact]
	public void FindsPassedArgumentsButNotTheProgramPath()
	{
		string[] args = Environment.GetCommandLineArgs();
		Assert.True(args.Length > 1);

		Assert.True(CommandLineArgsUtil.HasArg(args[args.Length - 1]));
		Assert.False(CommandLineArgsUtil.HasArg(args[0]));
		Assert.False(CommandLineArgsUtil.HasArg("-no-such-switch"));
	}
}
