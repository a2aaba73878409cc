/*
 * Checks that RandomDistribution shares a scarce total across sets of unequal size in rounds, with
 * a fixed random seed.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class RandomDistributionTests
{
	static IDistributionSet Set(int id, int count)
	{
		// Each item is tagged {set id, index}, which keeps every pick distinct and traceable to
		// its set.
		List<int[]> items = new List<int[]>();
		for (int i = 0; i < count; i++)
			items.Add(new[] { id, i });
		return new DistributionSet(items, count);
	}

	[Fact]
	public void ScarceTotalIsSharedOutEvenlyInRounds()
	{
		Random.InitState(7);
		List<IDistributionSet> sets = new List<IDistributionSet> { Set(0, 5), Set(1, 2), Set(2, 7) };

		IList<int[]> picked = RandomDistribution.SelectItems(sets, 10);

		// Ten picks over sets of 5, 2 and 7: set 1 runs out at 2, leaving 4 each for the others.
		// The source set still holds its 5 items afterwards.
		Assert.Equal(10, picked.Distinct().Count());
		Assert.Equal(4, picked.Count(p => p[0] == 0));
		Assert.Equal(2, picked.Count(p => p[0] == 1));
		Assert.Equal(4, picked.Count(p => p[0] == 2));
		Assert.Equal(5, sets[0].Items.Count);
	}
}
