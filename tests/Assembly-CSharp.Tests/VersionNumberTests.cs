/*
 * Checks parsing of the decimal version form and the comparison operators.
 */
using System.Globalization;
using Xunit;

public class VersionNumberTests
{
	[Fact]
	public void ParsesTheDecimalFormIntoPartsAndOrdersVersions()
	{
		// Invariant culture makes the dot the decimal separator.
		CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;

		// After the dot, 02 is the minor part and 03 the patch.
		VersionNumber parsed = new VersionNumber("1.0203");

		Assert.Equal(1, parsed.MajorVersionNumber);
		Assert.Equal(2, parsed.MinorVersionNumber);
		Assert.Equal(3, parsed.PatchVersionNumber);
		Assert.True(parsed == new VersionNumber(1, 2, 3));
		Assert.True(new VersionNumber(1, 10, 0) > parsed);
		Assert.True(parsed.CreatePatchless() < parsed);
	}
}
