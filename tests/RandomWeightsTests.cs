/*
 * Draws 20000 weighted indices from the weights 1, 3 and 0 and counts how often each index comes
 * up.
 */
using System.Collections.Generic;
using Xunit;

public class RandomWeightsTests
{
	[Fact]
	public void EachIndexIsPickedInProportionToItsWeight()
	{
		var weights = new List<float> { 1, 3, 0 };
		// The extra slot counts any index past the end of the list.
		var counts = new int[weights.Count + 1];
		for (int i = 0; i < 20000; i++)
		{
			counts[RandomWeights.GetWeightedRandom(weights)]++;
		}

		// Index 1 should come up 3/(1+3) = 0.75 of the time; the test allows ±0.03.
		Assert.InRange(counts[1] / 20000.0, 0.72, 0.78);
		Assert.Equal(0, counts[2]);
		Assert.Equal(0, counts[3]);
	}
}
