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
        Province far = WorldController.Instance.GetOwnedProvinces(me).OrderByDescending(p => Vector2.Distance(p.transform.position, centre.transform.position)).First();
        Corps corps = Play.Place(host, Player.Instance.Controlling, far);
        host.Execute("click BtnMenu");
        host.Execute("click BtnCommand");

        host.Execute("click BtnAdd");
        Assert.Contains("你的国家不在战争中", host.Execute("click BtnDefendNation"));
        host.Execute("click PopupInfo(Clone)/BtnOK");
        host.Execute("click BtnProtectBordersTo");
        host.Execute("click NationEntry(Clone)");
        host.Execute("click BtnAdd");
        host.Execute("click BtnAdd");
        host.Execute("click BtnCentralizeTroops");
        Assert.Contains("OrderEntry(Clone)] 集中军队", host.Execute("click BtnAdd"));
        host.Execute("click BtnAdd");
        Assert.Contains("已经存在类似订单", host.Execute("click BtnCentralizeTroops"));
        host.Execute("click PopupInfo(Clone)/BtnOK");
        host.Execute("click BtnBack");

        host.Execute("click OrderEntry(Clone)");
        Assert.Contains("- [Can_Popups_Code/PopupCommand(Clone)/PanelTable/OrderEntry(Clone)] 保护边界 ...", host.Execute("click BtnRemove"));
        Assert.Single(Player.Instance.GetComponents<StrategicOrder>());
        host.Execute("click BtnClose");

        Play.NextRound(host);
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
        HashSet<Province> targets = new HashSet<Province>(centre.Neighbours.Where(p => p.OwnedBy == Player.Instance.Controlling).Take(2));

        Player.Instance.GetComponent<StrategicManager>().SpreadCorps(new[] { first, second }, targets);

        Assert.Contains(first.GetMoveTarget(), targets);
        Assert.Contains(second.GetMoveTarget(), targets);
        Assert.NotEqual(first.GetMoveTarget(), second.GetMoveTarget());
    }
}
