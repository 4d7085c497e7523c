using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class AITests
{
    /// <summary>
    /// Research levels reached and running, builds queued, placeable and placed, and market offers of the nation.
    /// </summary>
    private static int[] Activity(Nation nation)
    {
        return new int[]
        {
            nation.Research.Technologies.Sum(t => t.GetComponent<Technology>().Level * 2 + (t.GetComponent<Technology>().Active ? 1 : 0)),
            nation.Production.CurrentlyBuilding.Count + nation.Production.PlacableDivisions.Count + WorldController.Instance.CountDivisionsOf(nation),
            MarketController.Instance.Offers.Count(o => o.Seller == nation)
        };
    }

    [Fact]
    public void AINationsResearchBuildAndTrade()
    {
        HostConsole host = Play.NewRandomGame();
        List<Nation> ais = WorldController.Instance.Nations.FindAll(n => n != Player.Instance.Controlling);
        List<int[]> before = ais.ConvertAll(Activity);
        for (int round = 0; round < 5; round++)
        {
            Play.NextRound(host);
        }
        Assert.Contains(ais, n => Activity(n).Zip(before[ais.IndexOf(n)], (now, then) => now > then).All(more => more));
        Assert.Empty(Engine.LoggedExceptions);
    }

    [Fact]
    public void LocalAimsComeFromGlobalAimsAndGoWhenObsolete()
    {
        HostConsole host = Play.NewRandomGame();
        Nation nation = WorldController.Instance.Nations.Find(n => n != Player.Instance.Controlling);
        Nation other = nation.GetComponent<AIMain>().GetNeighbours_Internal().First();
        nation.gameObject.AddComponent<AimAlliedState>();
        RelationController.Instance.SetRelation(nation, other, 0f);
        Play.NextRound(host);
        LocalAimImproveRelation improve = nation.GetComponents<LocalAimImproveRelation>().Single(a => a.TargetNation == other);

        improve.Duration = 1;
        other.Diplomacy.Send(WorldController.Instance.PrefabContractWar, nation);
        Play.NextRound(host);
        Assert.True(improve == null);
        Assert.DoesNotContain(nation.GetComponents<LocalAimImproveRelation>(), a => a.TargetNation == other);
        Assert.Single(nation.GetComponents<LocalAimConquer>(), a => a.TargetNation == other);
        Assert.Single(nation.GetComponents<LocalAimDefendAgainst>(), a => a.TargetNation == other);

        other.Diplomacy.CancelSilent(other.Diplomacy.GetActiveContracts<ContractWar>()[0]);
        Play.NextRound(host);
        Assert.DoesNotContain(nation.GetComponents<LocalAimDefendAgainst>(), a => a.TargetNation == other);
        Assert.Equal(20, nation.GetComponents<LocalAimImproveRelation>().Single(a => a.TargetNation == other).Duration);
        Assert.Empty(Engine.LoggedExceptions);
    }

    [Fact]
    public void AnAICancelsAnAllianceOnceItsRelationFallsBelowWhatItAccepts()
    {
        HostConsole host = DiplomacyTests.NewGame();
        Nation player = Player.Instance.Controlling;
        Nation ai = DiplomacyTests.Ai(0);
        RelationController.Instance.SetRelation(ai, player, 100f);
        player.Diplomacy.Send(WorldController.Instance.PrefabContractAlliance, ai);
        Play.NextRound(host);
        Assert.True(player.Diplomacy.HasActive<ContractAlliance>(player, ai));

        RelationController.Instance.SetRelation(ai, player, 40f);
        Assert.Contains("他们取消了以下合同: 联盟", Play.NextRound(host));
        Assert.False(ai.Diplomacy.HasActive<ContractAlliance>(player, ai));
        Assert.Empty(Engine.LoggedExceptions);
    }

    [Fact]
    public void AnAILiftsItsTradeEmbargoOnceTheRelationMendsWithoutCostOrANewOne()
    {
        HostConsole host = DiplomacyTests.NewGame();
        Nation player = Player.Instance.Controlling;
        Nation ai = DiplomacyTests.Ai(0);
        ai.Diplomacy.Send(WorldController.Instance.PrefabContractTradeEmbargo, player);
        Assert.True(ai.Diplomacy.HasActive<ContractTradeEmbargo>(player, ai));

        RelationController.Instance.SetRelation(ai, player, -45f);
        Play.NextRound(host);
        Assert.False(ai.Diplomacy.HasActive<ContractTradeEmbargo>(player, ai));
        Play.NextRound(host);
        Assert.False(ai.Diplomacy.HasActive<ContractTradeEmbargo>(player, ai));
        Assert.True(RelationController.Instance.GetRelation(ai, player) >= -45f);
        Assert.Empty(Engine.LoggedExceptions);
    }

    [Fact]
    public void BorderQueriesFollowTheProvincesThatChangeHands()
    {
        Play.NewRandomGame();
        Nation nation = Player.Instance.Controlling;
        AIMain ai = nation.GetComponent<AIMain>();
        HashSet<Province> controlled = WorldController.Instance.GetControlledProvinces_Internal(nation);
        foreach (Province province in controlled)
        {
            Assert.Equal(province.Neighbours.Any(n => n.ControlledBy != null && n.ControlledBy != nation), ai.GetControlledBorderProvinces_Internal(false).Contains(province));
        }
        Province inner = controlled.First(p => !ai.GetControlledBorderProvinces_Internal(false).Contains(p));
        Nation other = ai.GetNeighbours_Internal().First();
        List<Province> ownedBorder = ai.GetOwnedBorderProvincesTo(other, false);

        WorldController.Instance.SetProvinceController(inner, other);
        Assert.All(inner.Neighbours.Where(n => n.ControlledBy == nation), n => Assert.Contains(n, ai.GetControlledBorderProvincesTo(other, false)));
        Assert.Equal(ownedBorder, ai.GetOwnedBorderProvincesTo(other, false));

        Province water = WorldController.Instance.Provinces.First(w => w.Terrain.Water && w.Neighbours.Any(n => n.ControlledBy == nation) && w.Neighbours.Any(n => !n.Terrain.Water && n.ControlledBy != null && n.ControlledBy != nation));
        Province coast = water.Neighbours.First(n => n.ControlledBy == nation);
        Nation across = water.Neighbours.First(n => !n.Terrain.Water && n.ControlledBy != null && n.ControlledBy != nation).ControlledBy;
        Assert.Contains(coast, ai.GetControlledBorderProvincesTo(across, true));
        Assert.Equal(coast.Neighbours.Any(n => n.ControlledBy == across), ai.GetControlledBorderProvincesTo(across, false).Contains(coast));
    }

    [Fact]
    public void AICorpsAtWarAttackAWeakerEnemyProvinceNextToThem()
    {
        HostConsole host = Play.NewRandomGame();
        Nation ai = WorldController.Instance.Nations.Find(n => n != Player.Instance.Controlling);
        Province place = WorldController.Instance.GetOwnedProvinces(ai).First(p => !p.Terrain.Water && p.Neighbours.Any(n => n.OwnedBy == ai) && p.Neighbours.Any(n => !n.Terrain.Water && n.ControlledBy != null && n.ControlledBy != ai));
        Nation enemy = place.Neighbours.First(n => !n.Terrain.Water && n.ControlledBy != null && n.ControlledBy != ai).ControlledBy;
        ai.Diplomacy.Send(WorldController.Instance.PrefabContractWar, enemy);
        GameObject division = Object.Instantiate(ai.Production.BuildableDivisions[0]);
        Corps corps = MilitaryController.Instance.CreateCorps(place, ai, new[] { division.GetComponent<Division>() });

        ai.GetComponent<AIMain>().DoNextRound();

        Assert.Equal(enemy, corps.GetMoveTarget().ControlledBy);
    }
}
