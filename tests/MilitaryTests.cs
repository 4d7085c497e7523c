/*
 * Exercises military play in a running game: moving corps along waypoints, battles, splitting,
 * ICBM strikes, pathfinding, retreats and surrenders, and the end of the game when a side loses
 * its last province. Border finds a land province of the player that touches another nation's land
 * and returns that neighbour and its owner. Most tests place corps with Play.Place, steer them by
 * tapping provinces and advance with Play.NextRound. Some call MilitaryController's steps one at a
 * time to check a single phase of a round.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class MilitaryTests
{
    private static WorldController World
    {
        get { return WorldController.Instance; }
    }

    private static Province Border(Nation me, out Nation foe, out Province target)
    {
        // First throws when the player has no land province beside another nation's land, as it
        // has no fallback.
        Province land = World.GetOwnedProvinces(me).First(p => !p.Terrain.Water && p.Neighbours.Any(n => n.OwnedBy != null && n.OwnedBy != me && !n.Terrain.Water));
        // Unowned neighbours are skipped, so foe is never null.
        target = land.Neighbours.First(n => n.OwnedBy != null && n.OwnedBy != me && !n.Terrain.Water);
        foe = target.OwnedBy;
        return land;
    }

    [Fact]
    public void TheTurnButtonEndsTheRound()
    {
        HostConsole host = Play.NewRandomGame();
        // Console output is captured over two rounds to count log lines, then the original writer
        // is restored.
        System.IO.TextWriter console = System.Console.Out;
        System.IO.StringWriter output = new System.IO.StringWriter();
        System.Console.SetOut(output);
        Play.NextRound(host);
        // After the second round the screen shows round 3 while World.Round is 2.
        Assert.Contains("+ Can_Game_UI_Code/PanelRound/TxtRound: 回合 3", Play.NextRound(host));
        System.Console.SetOut(console);
        Assert.Equal(2, World.Round);
        Assert.True(Panel_Mapmode_Code.Instance.TurnButton.interactable);
        // Exactly one captured line across those two rounds mentions an advertisement.
        Assert.Single(output.ToString().Split('\n'), line => line.Contains("advertisement"));
        Assert.Empty(Engine.LoggedExceptions);
    }

    [Fact]
    public void TappedCorpsMoveAlongTheirWaypointsOneProvinceARoundOntoWaterAndBack()
    {
        HostConsole host = Play.NewRandomGame();
        Nation me = Player.Instance.Controlling;
        Province land = World.GetOwnedProvinces(me).First(p => p.Neighbours.Any(n => n.Terrain.Water));
        Province water = land.Neighbours.First(n => n.Terrain.Water);
        // A one-division corps goes on a coastal land province. Tapping it selects the corps at
        // 30/30 organisation, and tapping the water sets waypoints.
        Corps corps = Play.Place(host, me, land, 1);
        Assert.Equal(World.MapmodePolitical, World.CurrentMapmode);
        Assert.Contains("CorpsEntry(Clone)] [已选] 组织 30/30; 步兵 30/30", Play.Tap(host, land));
        Play.Tap(host, water);
        Assert.True(World.ContainerWaypoints.transform.childCount > 0);
        Play.NextRound(host);
        // At sea the division's maximum organisation is 50; back on land it is 30 again.
        Assert.Equal(50, corps.Divisions[0].MaxOrganisation);

        // The map is initialised for the player before paths are asked for. A three-province path
        // from the water gives a target two moves away, and after the first round the corps stands
        // on the middle one.
        Pathfinder.InitializeMap(me);
        Province target = World.GetOwnedProvinces(me).First(p => Pathfinder.GetPath(water, p).Count == 3);
        Province step = Pathfinder.GetPath(water, target)[1];
        // Tapping the water province selects the corps that is now there.
        Play.Tap(host, water);
        Play.Tap(host, target);
        Play.NextRound(host);
        Assert.Equal(step, corps.GetPlace());
        Play.NextRound(host);
        Assert.Equal(target, corps.GetPlace());
        Assert.Equal(30, corps.Divisions[0].MaxOrganisation);
        Assert.Empty(Engine.LoggedExceptions);
    }

    [Fact]
    public void AnAttackFightsOverRoundsUntilTheProvinceIsTaken()
    {
        HostConsole host = Play.NewRandomGame();
        Nation me = Player.Instance.Controlling;
        Province land = Border(me, out Nation foe, out Province target);
        Corps mine = Play.Place(host, me, land, 3);
        Corps theirs = Play.Place(host, foe, target, 1);
        // Three divisions face one with organisation 2. AI is turned off, then war is declared
        // through the popup.
        theirs.Divisions[0].Organisation = 2;
        WorldSettings.Instance.AI_Enabled = false;
        host.Execute("click BtnMenu");
        host.Execute("click Panel_Controlmenu/BtnDiplomacy");
        host.Execute("click NationList/Nation" + World.Nations.IndexOf(foe));
        host.Execute("click BtnSendContractWar");
        host.Execute("click PopupDiplomacy(Clone)/BtnClose");

        Play.Tap(host, land);
        Play.Tap(host, target);
        // The first round starts a battle without moving: the attacker stays on land, the foe's
        // corps defends and two emitters exist.
        Play.NextRound(host);
        Battle battle = MilitaryController.Instance.Battles.Single();
        Assert.Equal(land, mine.GetPlace());
        Assert.Contains(theirs, battle.Defenders);
        Assert.Equal(2, battle.Emitters.Count);
        // Up to 10 more rounds run until the province is taken; then the attacker stands in it and
        // no battle remains.
        for (int round = 0; round < 10 && target.ControlledBy != me; round++)
        {
            Play.NextRound(host);
        }
        Assert.Equal(target, mine.GetPlace());
        Assert.Equal(me, target.ControlledBy);
        Assert.Empty(MilitaryController.Instance.Battles);
        Assert.Empty(Engine.LoggedExceptions);
    }

    [Fact]
    public void SplittingMovesTheChosenDivisionsToANewCorps()
    {
        HostConsole host = Play.NewRandomGame();
        Province land = World.GetOwnedProvinces(Player.Instance.Controlling).First();
        Play.Place(host, Player.Instance.Controlling, land, 2);
        Play.Tap(host, land);
        // Choosing one of the two divisions and splitting leaves two corps of one division each.
        host.Execute("click CorpsEntry(Clone)/BtnSplit");
        host.Execute("click ListCurrentCorps/DivisionEntry(Clone)");
        Assert.Contains("CorpsEntry(Clone)] 组织 30/30; 步兵 30/30", host.Execute("click PopupSplitCorps(Clone)/BtnSplit"));
        Assert.Equal(2, land.CountCorps());
        Assert.All(land.GetCorpsArray(), c => Assert.Single(c.Divisions));
        Assert.Empty(Engine.LoggedExceptions);
    }

    [Fact]
    public void WhenTheOthersLoseTheirLastProvinceTheyAreDeletedAndTheWinnerSeesTheStatistics()
    {
        HostConsole host = Play.NewRandomGame();
        Nation me = Player.Instance.Controlling;
        Nation foe = World.Nations.First(n => n != me);
        Corps theirs = Play.Place(host, foe, World.GetOwnedProvinces(foe).First(), 1);
        // Giving the player every province owned by another nation removes those nations, and the
        // foe's corps with them, in the next round, and shows the win popup. The stats that follow
        // show four score lines.
        foreach (Province province in World.Provinces.Where(p => p.OwnedBy != null && p.OwnedBy != me).ToList())
        {
            World.SetProvinceOwner(province, me);
        }
        Assert.Contains("Content: 恭喜! /  / 你赢得了世界的统治!", Play.NextRound(host));
        Assert.Equal(new[] { me }, World.Nations);
        // Compared with == null because Unity's overloaded equality reports a destroyed object as
        // null.
        Assert.True(theirs == null);
        string stats = host.Execute("click PopupInfo(Clone)/BtnOK");
        Assert.Equal(4, stats.Split('\n').Count(line => line.Contains("StatsEntry(Clone)/Text: 评分")));
        Assert.Contains("BtnNewGame] 新游戏", host.Execute("click PopupStats(Clone)/BtnOK"));
        Assert.Empty(Engine.LoggedExceptions);
    }

    [Fact]
    public void ABuiltICBMTargetedOnAProvinceStrikesItsCorpsNextRound()
    {
        HostConsole host = Play.NewRandomGame();
        Nation me = Player.Instance.Controlling;
        WorldSettings.Instance.AI_Enabled = false;
        // No industry goes to supplies, so the ICBM build advances; up to 8 rounds run until it is
        // ready.
        me.Industry.SuppliesShare = 0;
        me.Production.BuildElse(me.Production.PrefabICBM.GetComponent<Buildable>());
        for (int round = 0; round < 8 && me.Production.ReadyICBMs == 0; round++)
        {
            Play.NextRound(host);
        }
        Nation foe = World.Nations.First(n => n != me);
        Province target = World.GetOwnedProvinces(foe).First();
        Corps theirs = Play.Place(host, foe, target, 2);
        // Targeting the province uses the ready missile and shows one missile graphic. The next
        // round destroys the corps there and removes the graphic.
        host.Execute("click BtnICBM");
        Play.Tap(host, target);
        Assert.Equal(0, me.Production.ReadyICBMs);
        Assert.Equal(1, World.ContainerICBMGfx.transform.childCount);
        Play.NextRound(host);
        Assert.True(theirs == null);
        Assert.Equal(0, World.ContainerICBMGfx.transform.childCount);
        Assert.Empty(Engine.LoggedExceptions);
    }

    [Fact]
    public void PathsCrossWaterAndEnemyLandButNotTheLandOfNationsAtPeace()
    {
        Play.NewRandomGame();
        Nation me = Player.Instance.Controlling;
        Province land = Border(me, out Nation foe, out Province target);
        Province far = World.GetOwnedProvinces(foe).Last();
        Province sea = World.Provinces.Last(p => p.Terrain.Water);
        // At peace the foe's far province has no path. A path to the sea begins at land and
        // reaches the sea.
        Pathfinder.InitializeMap(me);
        Assert.Empty(Pathfinder.GetPath(land, far));
        Assert.Equal(new[] { land, sea }, Pathfinder.GetPath(land, sea).Where(p => p == land || p == sea));

        // After the war starts the map is initialised again. The path then reaches the far
        // province, each step neighbours the one before, and every province on it belongs to the
        // player or the foe or is water.
        me.Diplomacy.Send(World.PrefabContractWar, foe);
        Pathfinder.InitializeMap(me);
        List<Province> path = Pathfinder.GetPath(land, far);
        Assert.Equal(far, path.Last());
        Assert.All(path.Skip(1), p => Assert.Contains(path[path.IndexOf(p) - 1], p.Neighbours));
        Assert.All(path, p => Assert.True(p.OwnedBy == me || p.OwnedBy == foe || p.Terrain.Water));
    }

    [Fact]
    public void BeatenCorpsRetreatOrDieAndSurrenderedOnesAmongEnemiesAreTaken()
    {
        HostConsole host = Play.NewRandomGame();
        Nation me = Player.Instance.Controlling;
        Province land = Border(me, out Nation foe, out Province target);
        me.Diplomacy.Send(World.PrefabContractWar, foe);
        MilitaryController military = MilitaryController.Instance;
        Corps mine = Play.Place(host, me, land, 1);
        Corps theirs = Play.Place(host, foe, target, 1);
        // Reparenting the corps under the target lets CheckForNewBattles start a battle, while
        // GetPlace still reports land and the foe's corps defends.
        mine.transform.SetParent(target.transform);
        military.CheckForNewBattles();
        Assert.Equal(land, mine.GetPlace());
        Assert.Contains(theirs, military.Battles.Single().Defenders);

        // At organisation 0 the corps gives up: the battle is removed, the corps is marked
        // surrendered and its move target is a province the player controls.
        mine.Divisions[0].Organisation = 0;
        military.CheckForRetreats();
        military.DeleteObsoleteBattles();
        Assert.Empty(military.Battles);
        Assert.True(mine.Surrendered);
        Assert.Equal(me, mine.GetMoveTarget().ControlledBy);
        // Recomputing control gives the target back to foe. A surrendered corps placed under that
        // enemy-controlled province is destroyed by ManageSurrenders.
        target.UpdateControllingNation();
        Assert.Equal(foe, target.ControlledBy);
        mine.transform.SetParent(target.transform);
        military.ManageSurrenders();
        Assert.True(mine == null);

        // A new corps attacks again. With every neighbour of the target owned and controlled by
        // the player, the foe's beaten corps is destroyed instead of retreating.
        Play.Place(host, me, land, 1).transform.SetParent(target.transform);
        military.CheckForNewBattles();
        foreach (Province province in target.Neighbours)
        {
            World.SetProvinceOwner(province, me);
            World.SetProvinceController(province, me);
        }
        theirs.Divisions[0].Organisation = 0;
        military.CheckForRetreats();
        Assert.True(theirs == null);
    }

    [Fact]
    public void ThePlayerLosingHisLastProvinceEndsTheGame()
    {
        HostConsole host = Play.NewRandomGame();
        // Giving all the player's provinces to the last nation ends the game in the next round;
        // the info popup then leads to the statistics.
        foreach (Province province in World.GetOwnedProvinces(Player.Instance.Controlling))
        {
            World.SetProvinceOwner(province, World.Nations.Last());
        }
        Assert.Contains("Content: 你的国家被消灭了. /  / 游戏结束.", Play.NextRound(host));
        Assert.Contains("StatsEntry(Clone)/Text: 评分", host.Execute("click PopupInfo(Clone)/BtnOK"));
        Assert.Empty(Engine.LoggedExceptions);
    }
}
