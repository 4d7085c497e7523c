/*
 * Drives world creation end to end through the host console and then checks the generated map's
 * invariants on the shared WorldController singleton. Two tests start a game from the menus: a
 * random world with chosen size and nation share, and scenarios where one entry is locked. Two
 * more inspect geometry: neighbour links are symmetric and short, each nation's land is connected,
 * water is unowned and counted consistently, and the wrap-around scenario links its west and east
 * edges.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class NewWorldTests
{
    private static WorldController World
    {
        get { return WorldController.Instance; }
    }

    /// <summary>
    /// Returns the province whose position is within 0.01 of (x, y), or null when none is, so the
    /// fixed coordinates used below must match generated centres exactly.
    /// </summary>
    private static Province At(float x, float y)
    {
        return World.Provinces.FirstOrDefault(p => Vector2.Distance(p.transform.position, new Vector2(x, y)) < 0.01f);
    }

    private static void AssertNeighboursSymmetric()
    {
        foreach (Province province in World.Provinces)
        {
            // A plain hex province has one to six neighbours; a province with ScaleLevel 1 may
            // have up to twelve, since compressed water touches more cells.
            Assert.InRange(province.Neighbours.Count, 1, 6 + (province.ScaleLevel == 1 ? 6 : 0));
            // Symmetry check: if A lists B, then B must list A.
            Assert.All(province.Neighbours, n => Assert.Contains(province, n.Neighbours));
        }
    }

    [Fact]
    public void RandomWorldIsGeneratedPickedAndPlayed()
    {
        // The argument is the seed, as Play.NewRandomGame passes it, so the generated map is
        // repeatable.
        HostConsole host = new HostConsole(3);
        host.Execute("click BtnNewGame");
        host.Execute("type SliderMapSize 10");
        host.Execute("type SliderNations 0.04");
        host.Execute("click BtnGenerate");
        // Right after generation no nation is picked yet, so the play button still carries the
        // (不可用) suffix.
        Assert.Contains("BtnPlay] 开始游戏 (不可用)", host.Execute("screen"));
        // A map size of 10 gives 10 x 10 = 100 provinces, and a nation share of 0.04 gives 0.04 x
        // 100 = 4 nations.
        Assert.Equal(100, World.Provinces.Count);
        Assert.Equal(4, World.Nations.Count);
        Assert.Contains("Province", host.Execute("map"));

        Nation nation = World.Nations[1];
        // Tapping a nation's central province picks it, and the tap's output lists the play button
        // without the suffix.
        Assert.Contains("+ [Can_Popups_Code/PopupNewGame(Clone)/BtnPlay] 开始游戏\n", Play.Tap(host, World.GetCentralProvince(nation)));
        host.Execute("click BtnPlay");
        host.Execute("click PopupInfo(Clone)/BtnOK");
        Assert.Same(nation, Player.Instance.Controlling);
        Resource metal = nation.ResourceMetal.GetComponent<Resource>();
        // Starting metal is four per owned province, so a nation with 25 provinces starts with
        // 100.
        Assert.Equal(4 * World.CountOwnedProvinces(nation), metal.Amount);
        // The nation panel prints the amount with one decimal, matching the "0.0" format.
        Assert.Contains("Panel_Nation/TxtMetal: 金属 " + metal.Amount.ToString("0.0"), host.Execute("screen"));

        Province own = World.GetCentralProvince(nation);
        string side = Play.Tap(host, own);
        Assert.Contains("Panel_Province/TxtTerrain: " + own.Terrain.Name, side);
        Assert.Contains("民用建筑 " + own.EnhancementCS.Level + "/5", side);
        Assert.Contains("PopupEnhancements(Clone)/Title: 建设", host.Execute("click BtnBuild"));
        Assert.Empty(Engine.LoggedExceptions);
    }

    [Fact]
    public void ScenarioIsLoadedPickedAndPlayedButTheLiteVersionLocksTheOther()
    {
        HostConsole host = new HostConsole();
        host.Execute("click BtnScenario");
        // The "#2" suffix clicks the second scenario entry, which is locked in the Lite version;
        // picking a nation there must leave play unavailable.
        Assert.Contains("TxtDescription: This scenario is not available in the Lite version of this game.", host.Execute("click ScenarioEntry(Clone)#2"));
        Play.Tap(host, World.GetCentralProvince(World.Nations[0]));
        Assert.Contains("BtnPlay] 开始游戏 (不可用)", host.Execute("screen"));

        Assert.Contains("TxtDescription: 三个国家争夺一片大陆", host.Execute("click ScenarioEntry(Clone)"));
        Assert.Equal(3, World.Nations.Count);
        // Exactly one nation carries the red colour (200, 40, 40); Single fails on zero or
        // several.
        Nation red = World.Nations.Single(n => n.NationColor == new Color(200 / 255f, 40 / 255f, 40 / 255f));
        Assert.True(red.HasGlobalAim<AimWorldDomination>() && !red.HasGlobalAim<AimNeutralState>() && !red.HasGlobalAim<AimAlliedState>());
        Assert.True(World.Nations.All(n => n.HasRealFlag && n.GetComponents<GlobalAim>().Length >= 2));
        Play.Tap(host, World.GetCentralProvince(red));
        host.Execute("click BtnPlay");
        Assert.Same(red, Player.Instance.Controlling);
        Assert.Contains("Panel_Nation/Flag: <旗帜1 #FFFFFF>", host.Execute("screen"));
        Assert.Empty(Engine.LoggedExceptions);
    }

    [Fact]
    public void RandomNationsAreConnectedOnSymmetricHexNeighboursAndWaterHasNoOwner()
    {
        Play.NewRandomGame(12, 0.05f, 7);
        AssertNeighboursSymmetric();
        Assert.Equal(6, At(2.75f, 1.80f).Neighbours.Count);
        // Every neighbour lies closer than 0.6, so no link jumps across the map in the random
        // world.
        Assert.True(World.Provinces.All(p => p.Neighbours.All(n => Vector2.Distance(p.transform.position, n.transform.position) < 0.6f)));
        foreach (Nation nation in World.Nations)
        {
            HashSet<Province> reached = new HashSet<Province> { World.GetOwnedProvinces(nation)[0] };
            // Breadth-first fill from the nation's first province through neighbours it owns; the
            // loop stops once a pass adds nothing, and an equal count below proves the nation's
            // land is connected.
            for (int added = 1; added > 0;)
            {
                List<Province> next = reached.SelectMany(p => p.Neighbours).Where(n => n.OwnedBy == nation && !reached.Contains(n)).ToList();
                reached.UnionWith(next);
                added = next.Count;
            }
            Assert.Equal(World.CountOwnedProvinces(nation), reached.Count);
        }
        List<Province> waters = World.Provinces.Where(p => p.Terrain.Water).ToList();
        Assert.NotEmpty(waters);
        // Water is never owned, and its Coast flag is true exactly when at least one neighbour is
        // land.
        Assert.True(waters.All(p => p.OwnedBy == null && p.Coast == p.Neighbours.Any(n => !n.Terrain.Water)));
        // The oceans' province counts must add up to the number of water provinces, and so must
        // the internal water list.
        Assert.Equal(waters.Count, World.Oceans.Sum(o => o.Provinces.Count));
        Assert.Equal(waters.Count, World.GetAllWaters_Internal().Count);
    }

    [Fact]
    public void ScenarioWorldWrapsAroundAndCompressesItsWater()
    {
        HostConsole host = new HostConsole();
        host.Execute("click BtnScenario");
        host.Execute("click ScenarioEntry(Clone)#2");
        Assert.Equal(4, World.Nations.Count);
        AssertNeighboursSymmetric();
        // Compressed water shows up as provinces with ScaleLevel 1, which keeps the total below
        // 120.
        Assert.Contains(World.Provinces, p => p.ScaleLevel == 1);
        Assert.True(World.Provinces.Count < 120);

        Province west = At(0, 0.72f);
        Assert.Equal(new Color(200 / 255f, 40 / 255f, 200 / 255f), west.OwnedBy.NationColor);
        // The west edge at x = 0 neighbours the province at x = 5.5, so the map wraps
        // horizontally.
        Assert.Contains(At(5.5f, 0.72f), west.Neighbours);
        west.GetBorderPositions(out List<Vector2> positions, out List<Vector3> rotations, out List<Vector3> scales, out List<Color> colors);
        // All border positions stay within 0.5, so the border toward the wrapped neighbour is not
        // drawn across the whole map.
        Assert.True(positions.All(p => p.magnitude < 0.5f));
        Assert.Empty(Engine.LoggedExceptions);
    }
}
