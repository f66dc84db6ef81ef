/// <summary>
/// Dice of the game's random picks (spawners, loot, bubbles, talks): bounds are inclusive.
/// </summary>
public static class RandomTool
{
    // A whole number from min to max, both included.
    public static int Range(int min, int max)
    {
        return UnityEngine.Random.Range(min, max + 1);
    }

    // A roll of a die with n faces: 1..n (weight walks compare "sum >= roll", MarketData indexes roll - 1).
    public static int Roll(int n)
    {
        return UnityEngine.Random.Range(1, n + 1);
    }

    // The index of an entry picked with the chance of its weight; all weights zero picks any entry.
    public static int RandomByWeights(int[] weights)
    {
        int total = 0;
        for (int i = 0; i < weights.Length; i++)
            total += weights[i];
        if (total <= 0)
            return Range(0, weights.Length - 1);

        int roll = Roll(total);
        int sum = 0;
        for (int i = 0; i < weights.Length; i++)
        {
            sum += weights[i];
            if (sum >= roll)
                return i;
        }
        return weights.Length - 1;
    }
}
