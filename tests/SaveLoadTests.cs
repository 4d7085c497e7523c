/*
 * Checks that a game saved through the control menu comes back equal after loading from the main
 * menu. Snapshot folds round, nations, provinces, corps, offers and orders into one string,
 * comparing short UID prefixes instead of object references, which loading replaces. SaveAndLoad
 * runs the save, leave and load clicks in order. Tests cover a busy game, a pending AI request and
 * a missing savegame.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class SaveLoadTests
{
    private static string Id(Component c)
    {
        // The first six UID characters, or "-" for a null component, so missing owners or places
        // still compare.
        return c == null ? "-" : c.GetComponent<UIDContainer>().UID.Substring(0, 6);
    }

    /// <summary>
    /// What the round trip must keep: round, nations, provinces, corps and divisions, battles, technologies, builds,
    /// contracts, offers and orders.
    /// </summary>
    private static string Snapshot()
    {
        WorldController w = WorldController.Instance;
        string s = w.Round + Id(Player.Instance.Controlling) + MilitaryController.Instance.Battles.Count;
        foreach (Nation n in w.Nations)
        {
            s += "\n" + Id(n) + n.NationColor + n.GetComponent<AIMain>().enabled + n.ResourceMoney.GetComponent<Resource>().Amount
                + string.Join(",", n.Research.Technologies.Select(t => t.GetComponent<Technology>().Level + "/" + t.GetComponent<Technology>().Active))
                + string.Join(",", n.Production.CurrentlyBuilding.Select(b => b.GetComponent<Buildable>().BuildName + b.GetComponent<Buildable>().RoundsLeft + Id(b.GetComponent<Buildable>().LinkedEnhancement?.GetProvince()) + b.GetComponent<Division>()?.SoftAttack))
                + string.Join(",", n.Diplomacy.GetCurrentContracts_Internal().Select(c => c.ContractName + string.Join("+", c.Members.Select(Id))));
        }
        // Provinces are sorted by Id so their list order after loading does not matter; corps and
        // nations are compared in list order.
        foreach (Province p in w.Provinces.OrderBy(Id))
        {
            s += "\n" + Id(p) + p.transform.position + Id(p.OwnedBy) + Id(p.ControlledBy) + p.Terrain.Name + p.Neighbours.Count + p.EnhancementIndustry.Level;
        }
        foreach (Corps c in w.CorpsList)
        {
            s += "\n" + Id(c) + Id(c.GetPlace()) + Id(c.OwnedBy) + c.InBattles.Count + string.Join(",", c.Divisions.Select(d => d.DivisionName + d.Organisation));
        }
        foreach (MarketOffer o in MarketController.Instance.Offers)
        {
            s += "\n" + Id(o.Seller) + o.Offering.ResourceName + o.MaxUnits + o.WannaHave.ResourceName;
        }
        return s + "\n" + string.Join(",", Player.Instance.GetComponents<StrategicOrder>().Select(o => o.GetName()));
    }

    /// <summary>
    /// Opens the control menu unless it is open, and presses one of its buttons.
    /// </summary>
    private static string Menu(HostConsole host, string button)
    {
        // Opens the menu only when the button is not already on screen, because BtnMenu would
        // close an open menu.
        if (!host.Execute("screen").Contains("Panel_Controlmenu/" + button))
        {
            host.Execute("click BtnMenu");
        }
        return host.Execute("click Panel_Controlmenu/" + button);
    }

    /// <summary>
    /// 菜单 → 保存, 菜单 → 主菜单 → 是, 读取游戏: returns what the load showed.
    /// </summary>
    private static string SaveAndLoad(HostConsole host)
    {
        // The confirmation popup has to be dismissed before the menu responds again.
        Assert.Contains("游戏已保存.", Menu(host, "BtnSave"));
        host.Execute("click PopupInfo(Clone)/BtnOK");
        Menu(host, "BtnMainMenu");
        // Confirming the exit returns to the main menu, where the load button appears.
        Assert.Contains("BtnLoad] 读取游戏", host.Execute("click BtnYes"));
        return host.Execute("click BtnLoad");
    }

    private static string Requests()
    {
        // Lists each shown request as its contract name plus the sender's Id.
        return string.Join(",", Panel_Requests.Instance.GetShownRequests().Select(r => r.LinkedMessage.RelatedContract.ContractName + Id(r.LinkedMessage.Sender)));
    }

    [Fact]
    public void AGameSavedAfterSomeRoundsLoadsFromTheMainMenuAndGoesOn()
    {
        HostConsole host = Play.NewRandomGame();
        // Deleting any old savegame makes the load below read only this test's save.
        File.Delete(SavegameManager.SavegamePath);
        WorldController world = WorldController.Instance;
        Nation me = Player.Instance.Controlling;
        // A thousand of each resource pays for the research, the build, the enhancement and the
        // market offer below.
        me.GetTradableResources_Internal().ForEach(r => r.Amount = 1000);
        me.ResourceManpower.GetComponent<Resource>().Amount = 1000;
        // A land province bordering a foreign nation's land, so an attack from it starts a battle.
        Province land = world.GetOwnedProvinces(me).First(p => !p.Terrain.Water && p.Neighbours.Any(n => n.OwnedBy != null && n.OwnedBy != me && !n.Terrain.Water));
        Province target = land.Neighbours.First(n => n.OwnedBy != null && n.OwnedBy != me && !n.Terrain.Water);
        Nation foe = target.OwnedBy;
        Menu(host, "BtnResearch");
        host.Execute("click TechGridElement(Clone)#5");
        host.Execute("click BtnResearch");
        host.Execute("click PopupResearch(Clone)/BtnClose");
        Menu(host, "BtnProduction");
        host.Execute("click BuildOptionList/BuildableIcon(Clone)");
        host.Execute("click BuildButton");
        host.Execute("click PopupProduction(Clone)/BtnClose");
        Menu(host, "BtnCommand");
        host.Execute("click BtnAdd");
        host.Execute("click BtnProtectBorders");
        host.Execute("click ToggleTypeGuards");
        host.Execute("click BtnAdd");
        host.Execute("click PopupCommand(Clone)/CloseHolder/BtnClose");
        Menu(host, "BtnDiplomacy");
        host.Execute("click NationList/Nation" + world.Nations.IndexOf(foe));
        host.Execute("click BtnSendContractWar");
        host.Execute("click PopupDiplomacy(Clone)/BtnClose");
        Province coast = world.GetOwnedProvinces(me).First(p => p != land && p.Neighbours.Any(n => n.Terrain.Water));
        Corps fleet = Play.Place(host, me, coast);
        Play.Tap(host, coast);
        // Selects the coastal corps and taps a sea tile to move it out, putting a corps at sea for
        // the snapshot.
        Play.Tap(host, coast.Neighbours.First(n => n.Terrain.Water));
        Play.NextRound(host);

        WorldSettings.Instance.AI_Enabled = false; // the foe's corps stays to be attacked
        Play.Place(host, me, land);
        // Lowering the foe's organisation to 30 keeps the battle running instead of ending it at
        // once.
        Play.Place(host, foe, target).Divisions[0].Organisation = 30;
        Play.Tap(host, land);
        Play.Tap(host, target);
        Play.NextRound(host);
        WorldSettings.Instance.AI_Enabled = true;
        Play.Tap(host, world.GetCentralProvince(me));
        host.Execute("click BtnBuild");
        host.Execute("click BtnBuild1");
        host.Execute("click PopupEnhancements(Clone)/BtnClose");
        Menu(host, "BtnMarket");
        host.Execute("click BtnNewOffer");
        host.Execute("type InputAmountToSell 5");
        host.Execute("click BtnCreate");
        host.Execute("click PopupMarket(Clone)/BtnClose");
        // An odd organisation value checks that division organisation survives the round trip.
        fleet.Divisions[0].Organisation = 20;
        Assert.True(fleet.GetPlace().Terrain.Water);
        Assert.NotEmpty(MilitaryController.Instance.Battles);
        // Two builds are queued: the production item and the central province's enhancement.
        Assert.Equal(2, me.Production.CurrentlyBuilding.Count);

        string saved = Snapshot();
        Assert.Contains("TxtRound: 回合 3", SaveAndLoad(host));
        // Any field lost or changed by saving and loading makes the two snapshots differ.
        Assert.Equal(saved, Snapshot());
        Assert.Empty(Engine.LoggedExceptions);

        Play.NextRound(host);
        // The loaded game must accept another round without logging exceptions.
        Assert.Equal(3, WorldController.Instance.Round);
        Assert.Empty(Engine.LoggedExceptions);
    }

    [Fact]
    public void AnUnansweredOfferIsInTheRequestsPanelAgainAfterLoading()
    {
        HostConsole host = Play.NewRandomGame();
        File.Delete(SavegameManager.SavegamePath);
        Play.NextRound(host);
        string requests = Requests();
        // After one round the AI has sent at least one offer that is still unanswered.
        Assert.NotEmpty(requests);
        SaveAndLoad(host);
        Assert.Contains("Panel_Requests/RequestEntry(Clone)]", host.Execute("screen"));
        Assert.Equal(requests, Requests());
        host.Execute("click RequestEntry(Clone)");
        host.Execute("click BtnAccept");
        // Accepting after loading still works: the player's outgoing reply is marked accepted.
        Assert.Contains(Player.Instance.Controlling.Diplomacy.OutgoingMessages, m => m.Accepted);
        Assert.Empty(Engine.LoggedExceptions);
    }

    [Fact]
    public void WithoutASavegameTheLoadButtonLeavesTheMainMenu()
    {
        HostConsole host = new HostConsole();
        File.Delete(SavegameManager.SavegamePath);
        // With no savegame the load fails and the main menu, with its load button, stays shown.
        Assert.Contains("BtnLoad] 读取游戏", host.Execute("click BtnLoad") + host.Execute("screen"));
        // The failure is logged as exactly one FileNotFoundException and nothing else.
        Assert.IsType<FileNotFoundException>(Engine.LoggedExceptions.Single());
    }
}
