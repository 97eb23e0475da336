/*
 * Picks a list index at random with probability proportional to its weight by comparing one roll
 * against running totals. Test samples it 10000 times with weights 10, 20, 30 and 40 and logs each
 * index's share.
 */
using UnityEngine;
using System.Collections.Generic;
using Util = Common.Utility;

public class RandomWeights
{
    public static int GetWeightedRandom(List<float> weights)
    {
        float total = 0;
        List<float> aggregated = new List<float>(weights.Count);

        foreach (var weight in weights)
        {
            total += weight;
            aggregated.Add(total);
        }

        // Weights 10, 20, 30, 40 give totals 10, 30, 60, 100, and a roll of 25 returns index 1; a
        // roll equal to total matches none, so the fallback returns the last index.
        var random = Random.Range(0, total);

        for (int i = 0; i < aggregated.Count; i++)
        {
            if (random < aggregated[i]) { return i; }
        }

        return aggregated.Count - 1;
    }

    public static void Test()
    {
        var weights = new List<float>() { 10, 20, 30, 40 };
        var dict = new Dictionary<int, int>();

        for (int i = 0; i < 10000; i++)
        {
            dict.AddToValueOrCreate(GetWeightedRandom(weights), 1);
        }

        foreach (var result in dict)
        {
            Debug.LogErrorFormat("{0} was {1}%",result.Key, result.Value/10000.0f);
        }
    }
}
