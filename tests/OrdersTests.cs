/*
 * Tests the player's strategic orders, both through the command popup and by calling
 * StrategicManager and the orders directly. The console test adds, refuses and removes orders and
 * then checks that a round moves a corps. The others place corps with Play.Place and check how
 * SpreadCorps divides them over target provinces, how DoNextRound hands corps to orders by army
 * type and share, and that a defence order leaves the nation's sea corps alone.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class OrdersTests
{
    [Fact]
    public void OrdersAreGivenRefusedRemovedAndMoveTheCorps()
    {
        HostConsole host = Play.NewRandomGame();
        Nation me = Player.Instance.Controlling;
        Province centre = WorldController.Instance.GetCentralProvince(me);
        // Takes the owned province farthest from the centre, so a centralizing order must give the
        // corps placed there a move.
        Province far = WorldController.Instance.GetOwnedProvinces(me).OrderByDescending(p => Vector2.Distance(p.transform.position, centre.transform.position)).First();
        Corps corps = Play.Place(host, Player.Instance.Controlling, far);
        host.Execute("click BtnMenu");
        host.Execute("click BtnCommand");

        host.Execute("click BtnAdd");
        // Defend Nation is refused in peace, and the info popup has to be dismissed before the
        // next click.
        Assert.Contains("你的国家不在战争中", host.Execute("click BtnDefendNation"));
        host.Execute("click PopupInfo(Clone)/BtnOK");
        host.Execute("click BtnProtectBordersTo");
        host.Execute("click NationEntry(Clone)");
        host.Execute("click BtnAdd");
        host.Execute("click BtnAdd");
        host.Execute("click BtnCentralizeTroops");
        Assert.Contains("OrderEntry(Clone)] 集中军队", host.Execute("click BtnAdd"));
        host.Execute("click BtnAdd");
        // A second Centralize Troops order is refused as a duplicate of the one just added.
        Assert.Contains("已经存在类似订单", host.Execute("click BtnCentralizeTroops"));
        host.Execute("click PopupInfo(Clone)/BtnOK");
        host.Execute("click BtnBack");

        host.Execute("click OrderEntry(Clone)");
        // Removing the selected first entry drops the protect-borders order, leaving only the
        // centralizing one.
        Assert.Contains("- [Can_Popups_Code/PopupCommand(Clone)/PanelTable/OrderEntry(Clone)] 保护边界 ...", host.Execute("click BtnRemove"));
        Assert.Single(Player.Instance.GetComponents<StrategicOrder>());
        host.Execute("click BtnClose");

        Play.NextRound(host);
        // After one round the far corps is sent to the central province by the remaining order.
        Assert.Equal(centre, corps.GetMoveTarget());
        Assert.Empty(Engine.LoggedExceptions);
    }

    [Fact]
    public void SpreadingSendsEachCorpsToTheWeakestTarget()
    {
        HostConsole host = Play.NewRandomGame();
        Province centre = WorldController.Instance.GetCentralProvince(Player.Instance.Controlling);
        Corps first = Play.Place(host, Player.Instance.Controlling, centre);
        Corps second = Play.Place(host, Player.Instance.Controlling, centre);
        // Take(2) may return fewer than two targets if the centre has fewer owned neighbours.
        HashSet<Province> targets = new HashSet<Province>(centre.Neighbours.Where(p => p.OwnedBy == Player.Instance.Controlling).Take(2));

        Player.Instance.GetComponent<StrategicManager>().SpreadCorps(new[] { first, second }, targets);

        Assert.Contains(first.GetMoveTarget(), targets);
        Assert.Contains(second.GetMoveTarget(), targets);
        // With two corps and two targets, spreading must put one corps on each.
        Assert.NotEqual(first.GetMoveTarget(), second.GetMoveTarget());
    }

    /// <summary>
    /// Adds an active order of type T to the player's object. noGuards picks between the two
    /// army-type flags, which are always set opposite to each other.
    /// </summary>
    private static T Order<T>(bool noGuards) where T : StrategicOrder
    {
        T order = Player.Instance.gameObject.AddComponent<T>();
        order.Armytype_UseAll = !noGuards;
        order.Armytype_NoGuards = noGuards;
        order.Active = true;
        return order;
    }

    [Fact]
    public void DistributionGivesOrdersTheFittingCorpsAndKeepsEachItsShare()
    {
        HostConsole host = Play.NewRandomGame(14);
        Nation me = Player.Instance.Controlling;
        Province centre = WorldController.Instance.GetCentralProvince(me);
        StrategicManager manager = Player.Instance.GetComponent<StrategicManager>();
        // Finds the buildable division whose name matches the manager's border-guard prefab, so
        // the corps created next holds only a guard.
        GameObject guard = me.Production.BuildableDivisions.Find(d => d.GetComponent<Division>().DivisionName == manager.DivBorderGuard.GetComponent<Division>().DivisionName);
        MilitaryController.Instance.CreateCorps(centre, me, new[] { Object.Instantiate(guard).GetComponent<Division>() });
        Corps[] corps = new[] { 2, 2, 2, 3 }.Select(n => Play.Place(host, me, centre, n)).ToArray();

        // the border guards come first, and the only order takes no guards
        OrderProtectBordersTo far = Order<OrderProtectBordersTo>(true);
        // Targets a nation that shares no border province with the player's nation, so the order
        // cannot be filled from corps already on that border.
        far.Target = WorldController.Instance.Nations.First(n => n != me && me.GetComponent<AIMain>().GetOwnedBorderProvincesTo(n, false).Count == 0);
        manager.DoNextRound();
        // The only order takes no guards, so it must receive exactly the four placed corps and not
        // the guard corps.
        Assert.True(far.CorpsSet.SetEquals(corps));
        // Removed at once so the next rounds see only centralizing orders.
        Object.DestroyImmediate(far);

        OrderCentralizeTroops first = Order<OrderCentralizeTroops>(true);
        manager.DoNextRound();
        Order<OrderCentralizeTroops>(true);
        manager.DoNextRound();
        // After a second equal order joins, the first must still hold at least half of the corps'
        // total maximum land organisation.
        Assert.True(first.GetMaxOrg() >= corps.Sum(c => c.GetMaxOrgLand()) / 2);
    }

    [Fact]
    public void SpreadingSwapsAWeakCorpsOnlyOnce()
    {
        HostConsole host = Play.NewRandomGame();
        Nation me = Player.Instance.Controlling;
        Province centre = WorldController.Instance.GetCentralProvince(me);
        Province[] targets = centre.Neighbours.Where(p => p.OwnedBy == me && !p.Terrain.Water).Take(2).ToArray();
        Corps[] corps = new[] { 4, 4, 2, 3, 3 }.Select(n => Play.Place(host, me, centre, n)).ToArray();
        for (int i = 0; i < corps.Length; i++)
        {
            // Corps sized 4, 4 and 2 go to the first target and 3 and 3 to the second, so the
            // division counts are 10 against 6.
            MilitaryController.Instance.GiveOrderMove(corps[i], targets[i < 3 ? 0 : 1]);
        }

        Player.Instance.GetComponent<StrategicManager>().SpreadCorps(corps, new HashSet<Province>(targets));

        // One swap is expected: the first corps of 4 moves to the second target and the last corps
        // of 3 stays there, giving 9 against 7.
        Assert.Equal(new[] { targets[1], targets[0], targets[0], targets[0], targets[1] }, corps.Select(c => c.GetMoveTarget()));
    }

    [Fact]
    public void DefendingLandsFromTheSeaOnlyWithItsOwnFleets()
    {
        HostConsole host = DiplomacyTests.NewGame();
        Nation me = Player.Instance.Controlling, foe = DiplomacyTests.Ai(0);
        Province lost = WorldController.Instance.GetOwnedProvinces(me).First(p => p.IsBeach() && p.Neighbours.Any(n => n.OwnedBy == me && !n.Terrain.Water));
        Province sea = lost.Neighbours.First(n => n.Terrain.Water);
        me.Diplomacy.Send(WorldController.Instance.PrefabContractWar, foe);
        // The beach province is now controlled by the enemy, and a third nation's ten divisions
        // hold the adjacent sea.
        WorldController.Instance.SetProvinceController(lost, foe);
        Play.Place(host, foe, lost);
        Play.Place(host, DiplomacyTests.Ai(1), sea, 10);
        // The player's own corps on that sea tile, which the defence order must not command.
        Corps fleet = MilitaryController.Instance.CreateCorps(sea, me, new[] { Object.Instantiate(me.Production.BuildableDivisions[0]).GetComponent<Division>() });
        OrderDefendNation order = Order<OrderDefendNation>(false);
        order.CorpsSet.Add(Play.Place(host, me, lost.Neighbours.First(n => n.OwnedBy == me && !n.Terrain.Water)));

        order.DoNextRound();

        // Only the land corps in the order's set may receive moves; the sea corps stays without a
        // move order.
        Assert.False(fleet.HasMoveOrder());
    }
}
