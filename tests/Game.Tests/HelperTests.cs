/*
 * Checks three helpers: PoolManager keeps its first instance as the singleton and destroys later
 * copies, the random helpers stay inside their bounds, and an angle and distance give the expected
 * vector.
 */
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class HelperTests
{
    [Fact]
    public void ASingletonKeepsTheFirstInstanceAndDestroysLaterCopies()
    {
        EngineHost.Reset();
        PoolManager first = new GameObject("Pools").AddComponent<PoolManager>();
        GameObject copy = new GameObject("Pools copy");
        copy.AddComponent<PoolManager>();
        // Unity's overloaded == reports a destroyed object as null, so this passes only if the
        // whole copy GameObject was destroyed.
        Assert.True(copy == null);
        Assert.Same(first, PoolManager.singleton);
        Object.DestroyImmediate(first.gameObject);
        Assert.Null(PoolManager.singleton);
    }

    [Fact]
    public void RandomNumbersStayInsideTheirRange()
    {
        for (int i = 0; i < 200; i++)
        {
            // The upper bound 6 shows that the integer maximum 7 is exclusive.
            Assert.InRange(RandomNumberGenerator.GetRandomInt(3, 7), 3, 6);
            Assert.InRange(RandomNumberGenerator.GetRandomFloat(0f, 1f), 0f, 1f);
        }
    }

    [Fact]
    public void AnAngleAndADistanceGiveTheirVector()
    {
        // 90 degrees at distance 2 gives (0, 2), to four decimals.
        Vector3 v = TrigonometryHelpers.CalculateVectorFromAngleAndDistance(90f, 2f);
        Assert.Equal(0f, v.x, 4);
        Assert.Equal(2f, v.y, 4);
    }
}
