using System.Collections.Generic;
using System.Linq;
using Xunit;

public class RandomBagTests
{
	[Fact]
	public void EachBagHoldsItemsInProportionToWeightRoundedUp()
	{
		var bag = new RandomBag();
		bag.Initialize(new List<object> { "red", "blue", "green" }, new List<float> { 1, 1, 1 }, 10, 100);
		Assert.Equal(12, bag.realBagSize);

		var drawn = Enumerable.Range(0, 36).Select(_ => (string)bag.GetItem()).ToList();
		Assert.All(new[] { "red", "blue", "green" }, colour => Assert.Equal(12, drawn.Count(d => d == colour)));
	}

	[Fact]
	public void ARunLongerThanAllowedIsBrokenWithinABag()
	{
		var bag = new RandomBag();
		// Two items in equal parts: a bag of 40, of which no three in a row may be the same.
		bag.Initialize(new List<object> { "red", "blue" }, new List<float> { 1, 1 }, 40, 2);
		for (int round = 0; round < 50; round++)
		{
			var drawn = Enumerable.Range(0, 20).Select(_ => (string)bag.GetItem()).ToList();
			for (int i = 2; i < drawn.Count; i++)
			{
				Assert.False(drawn[i] == drawn[i - 1] && drawn[i] == drawn[i - 2], string.Join(",", drawn));
			}
			// Start the next round on a fresh bag, since the rule holds inside one bag.
			bag.Initialize(new List<object> { "red", "blue" }, new List<float> { 1, 1 }, 40, 2);
		}
	}
}
