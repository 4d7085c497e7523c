/*
 * Checks that RelationController keeps one value per pair of nations, clamped to -100..100, on an
 * otherwise empty scene.
 */
using UnityEngine;
using Xunit;

public class RelationTests
{
    private static Nation MakeNation()
    {
        return new GameObject("Nation", typeof(UIDContainer), typeof(Nation)).GetComponent<Nation>();
    }

    [Fact]
    public void RelationsAreSharedBothWaysAndClampedAt100()
    {
        Engine.ClearScene();
        RelationController relations = new GameObject("Relations", typeof(RelationController)).GetComponent<RelationController>();
        Nation a = MakeNation();
        Nation b = MakeNation();

        relations.SetRelation(a, b, 150);
        // 150 is stored as 100 and is read back with the nations in reverse order.
        Assert.Equal(100, relations.GetRelation(b, a));

        relations.AddRelation(b, a, -70);
        relations.AddRelation(a, b, -70);
        // Both calls change the same value: 100 - 70 - 70 = -40.
        Assert.Equal(-40, relations.GetRelation(a, b));

        relations.AddRelation(a, b, -500);
        Assert.Equal(-100, relations.GetRelation(a, b));
        // A null nation reads as 0.
        Assert.Equal(0, relations.GetRelation(a, null));
    }
}
