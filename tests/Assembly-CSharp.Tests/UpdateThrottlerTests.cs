/*
 * Two throttlers sharing one offset variable are stepped with 0.25-second frames; each fires every
 * fourth frame, and the two fire two frames, 0.5 seconds, apart.
 */
using System.Collections.Generic;
using Xunit;

public class UpdateThrottlerTests
{
	[Fact]
	public void StaggeredThrottlersFireOncePerIntervalAtTheirOwnOffsets()
	{
		float offset = 0f;
		UpdateThrottler first = new UpdateThrottler(1f, 0.5f, ref offset);
		UpdateThrottler second = new UpdateThrottler(1f, 0.5f, ref offset);
		List<int> firstTicks = new List<int>();
		List<int> secondTicks = new List<int>();

		for (int frame = 1; frame <= 8; frame++)
		{
			if (first.CanUpdate(0.25f, ref offset))
				firstTicks.Add(frame);
			if (second.CanUpdate(0.25f, ref offset))
				secondTicks.Add(frame);
		}

		Assert.Equal(new[] { 4, 8 }, firstTicks);
		Assert.Equal(new[] { 2, 6 }, secondTicks);
	}
}
