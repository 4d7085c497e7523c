/*
 * Exercises diplomacy in a running game, both through the host console and by calling the nations'
 * diplomacy objects directly. It covers alliances, war, peace terms, gifts and the requests panel
 * where AI offers wait. Most tests start from NewGame, which strips every GlobalAim so AI answers
 * depend on the relations set here. They then use Calm to set one AI's relation to the player and
 * Pick to open that AI in the diplomacy popup. AI answers come only when Play.NextRound runs, so
 * each test sends first, advances the round, then checks contracts, relations and that no
 * exception was logged.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class DiplomacyTests
{
    /// <summary>
    /// Indexes only the nations the player isn't controlling, so Ai(0) is the first AI nation in
    /// world order. The filtered list is rebuilt on each call.
    /// </summary>
    internal static Nation Ai(int i)
    {
        return WorldController.Instance.Nations.FindAll(n => n != Player.Instance.Controlling)[i];
    }

    /// <summary>
    /// A new game whose AIs have no global aims, so that no aims of their own get in the way.
    /// </summary>
    internal static HostConsole NewGame()
    {
        HostConsole host = Play.NewRandomGame();
        foreach (GlobalAim aim in WorldController.Instance.Nations.SelectMany(n => n.GetComponents<GlobalAim>()))
        {
            // DestroyImmediate removes the aims at once, rather than at the end of the frame as
            // Object.Destroy would, so they are gone before the caller runs its first round.
            Object.DestroyImmediate(aim);
        }
        return host;
    }

    /// <summary>
    /// Sets the relation with the AI first and the player second; other tests read it back with the
    /// player first, as in GetRelation(player, second).
    /// </summary>
    private static Nation Calm(int i, float relation)
    {
        RelationController.Instance.SetRelation(Ai(i), Player.Instance.Controlling, relation);
        return Ai(i);
    }

    private static string Pick(HostConsole host, Nation nation)
    {
        // The list buttons are numbered by the nation's index in the full Nations list, player
        // included, which differs from the index Ai uses. The returned screen text lets callers
        // assert on the shown relation.
        return host.Execute("click NationList/Nation" + WorldController.Instance.Nations.IndexOf(nation));
    }

    [Fact]
    public void PlayerSendsAllianceAndWarAndTheAIAnswersNextRound()
    {
        HostConsole host = NewGame();
        Nation player = Player.Instance.Controlling, friend = Calm(0, 100), foe = Ai(1);
        // The alliance button disappears once the offer is pending. A war declaration, by
        // contrast, shows at once: the relation reads -50 with the war marker, and a peace button
        // appears without waiting for a round.
        host.Execute("click BtnMenu");
        host.Execute("click Panel_Controlmenu/BtnDiplomacy");
        Assert.Contains("关系: 100", Pick(host, friend));
        host.Execute("click BtnSendContractAlliance");
        Assert.DoesNotContain("BtnSendContractAlliance", host.Execute("screen"));
        Pick(host, foe);
        Assert.Contains("关系: -50 (战争中)", host.Execute("click BtnSendContractWar"));
        Assert.Contains("BtnPeace", host.Execute("screen"));
        host.Execute("click PopupDiplomacy(Clone)/BtnClose");

        // After one round the AI at relation 100 has accepted the alliance and the war is active.
        // The acceptance notice is checked in the screen returned by the following round.
        Play.NextRound(host);
        Assert.True(player.Diplomacy.HasActive<ContractAlliance>(player, friend) && player.Diplomacy.HasActive<ContractWar>(player, foe));
        Assert.Contains("他们接受了我们的外交提议: / 联盟", Play.NextRound(host));
        Assert.Empty(Engine.LoggedExceptions);
    }

    [Fact]
    public void PeaceWithConditionsEndsTheWar()
    {
        HostConsole host = NewGame();
        Nation player = Player.Instance.Controlling, foe = Calm(0, 0);
        player.Diplomacy.Send(WorldController.Instance.PrefabContractWar, foe);
        List<Province> land = WorldController.Instance.GetOwnedProvinces(foe);
        // Half the foe's provinces, rounded up, come under the player's control: with 5 provinces,
        // (5 + 1) / 2 = 3 are occupied.
        foreach (Province province in land.Take((land.Count + 1) / 2))
        {
            WorldController.Instance.SetProvinceController(province, player);
        }
        host.Execute("click BtnMenu");
        host.Execute("click Panel_Controlmenu/BtnDiplomacy");
        Pick(host, foe);
        host.Execute("click BtnPeace");
        // Asks for one province and a resources value of 10, then sends the conditions as a peace
        // offer.
        host.Execute("type ClaimProvinces 1");
        host.Execute("type TakeResources 10");
        host.Execute("click BtnSendConditions");

        Play.NextRound(host);
        Assert.False(player.Diplomacy.HasActive<ContractWar>(player, foe));
        // Accepted peace takes exactly one province: with 5 the foe keeps 4. Every province it
        // still owns is controlled by it again, so the occupation ends with the war.
        Assert.Equal(land.Count - 1, WorldController.Instance.CountOwnedProvinces(foe));
        Assert.All(WorldController.Instance.GetOwnedProvinces(foe), p => Assert.Equal(foe, p.ControlledBy));
        Assert.Empty(Engine.LoggedExceptions);
    }

    [Fact]
    public void AIOffersWaitInTheRequestsPanelUntilAnsweredOrTheNextRound()
    {
        HostConsole host = NewGame();
        // Three AIs at relation 100 each offer an alliance in the first round, giving three
        // entries in the requests panel, which is not shown before that.
        Nation player = Player.Instance.Controlling, first = Calm(0, 100), second = Calm(1, 100), third = Calm(2, 100);
        Assert.DoesNotContain("Panel_Requests", host.Execute("screen"));
        Assert.Contains("Panel_Requests/RequestEntry(Clone)] 联盟", Play.NextRound(host));
        Assert.Equal(3, Panel_Requests.Instance.GetShownRequests().Count);

        // The click opens the top request. Accepting it forms the alliance with first, and the
        // remaining entries move up so the new top one sits at the prefab entry's position.
        host.Execute("click RequestEntry(Clone)");
        Assert.Contains("他们给我们提供了一份外交合同: 联盟", host.Execute("screen"));
        host.Execute("click BtnAccept");
        Assert.True(player.Diplomacy.HasActive<ContractAlliance>(player, first));
        Assert.Equal(Panel_Requests.Instance.PrefabEntry.transform.localPosition, Panel_Requests.Instance.GetShownRequests()[0].transform.localPosition);
        host.Execute("click RequestEntry(Clone)");
        // Declining the next offer lowers the relation from 100 to 95.
        host.Execute("click BtnDecline");
        Assert.Equal(95, RelationController.Instance.GetRelation(player, second));

        // The unanswered third offer expires with the round: the panel closes, no alliance forms,
        // and the relation drops by the same 5 as a decline.
        Play.NextRound(host);
        Assert.DoesNotContain("Panel_Requests", host.Execute("screen"));
        Assert.Equal(95, RelationController.Instance.GetRelation(player, third));
        Assert.False(player.Diplomacy.HasActive<ContractAlliance>(player, third));
        Assert.Empty(Engine.LoggedExceptions);
    }

    [Fact]
    public void ContractsCanBeSentAndInvitedOnlyWhereTheRulesAllow()
    {
        NewGame();
        WorldController world = WorldController.Instance;
        Nation player = Player.Instance.Controlling, a = Ai(0), b = Ai(1);
        // The rule methods are called on the prefabs' components, so the checks themselves create
        // no contract objects.
        ContractAlliance alliance = world.PrefabContractAlliance.GetComponent<ContractAlliance>();
        ContractGeneral war = world.PrefabContractWar.GetComponent<ContractGeneral>(), peace = world.PrefabContractPeace.GetComponent<ContractGeneral>();
        // No nation can ally itself. While the player's alliance offer to a is pending, a cannot
        // send one back and the player cannot invite b into it.
        Assert.False(alliance.CanBeSent(player, player));
        player.Diplomacy.Send(world.PrefabContractAlliance, a);
        Assert.False(alliance.CanBeSent(a, player));
        Assert.False(alliance.CanBeInvite(player, b));
        // Accepting through a's diplomacy forms the alliance without a round. Allies cannot
        // declare war on each other, b can now be invited while a, already a member, cannot, and
        // peace needs a war first.
        a.Diplomacy.Accept(a.Diplomacy.IncomingMessages[0]);
        Assert.False(war.CanBeSent(player, a));
        Assert.True(alliance.CanBeInvite(player, b) && !alliance.CanBeInvite(player, a));
        Assert.False(peace.CanBeSent(player, b));

        // Once the player declares war on b, b may offer peace but not war, and b cannot be
        // invited. The declaring side gets aggressiveness 1 and the attacked side stays at 0.
        player.Diplomacy.Send(world.PrefabContractWar, b);
        Assert.True(peace.CanBeSent(b, player) && !war.CanBeSent(b, player) && !alliance.CanBeInvite(player, b));
        Assert.Equal(1f, player.Diplomacy.Aggressiveness);
        Assert.Equal(0f, b.Diplomacy.Aggressiveness);
    }

    [Fact]
    public void TheAIAcceptsPeaceTermsOnlyWithinTheWarScore()
    {
        NewGame();
        WorldController world = WorldController.Instance;
        Nation player = Player.Instance.Controlling, foe = Calm(0, 0);
        AIMain score = player.GetComponent<AIMain>();
        player.Diplomacy.Send(world.PrefabContractWar, foe);
        List<Province> land = world.GetOwnedProvinces(foe);
        world.SetProvinceController(land[0], player);
        // The score for one occupied province is 100 divided by the foe's province count in
        // integer division, e.g. 100 / 7 = 14.
        Assert.Equal(100 / land.Count, score.GetWarpoints(foe));
        foe.ResourceMetal.GetComponent<Resource>().Amount = 10;
        float metal = player.ResourceMetal.GetComponent<Resource>().Amount;

        // One peace instance is reused for both offers, with its fields changed between sends.
        ContractPeace peace = Object.Instantiate(world.PrefabContractPeace).GetComponent<ContractPeace>();
        peace.ClaimedProvinces = 1;
        peace.TakeResourcesPercent = 0.5f;
        player.Diplomacy.Send(peace.gameObject, foe);
        // Calling the AI's check directly gives the answer before any round. A province plus half
        // the metal is more than one occupied province earns, so the offer is declined and the war
        // goes on.
        foe.GetComponent<AIDiplomacy>().CheckIncomingContracts();
        Assert.True(player.Diplomacy.HasActive<ContractWar>(player, foe) && player.Diplomacy.IncomingMessages.Last().Declined);

        // With no province and 0.5 / count of the resources, the terms fit the score. The player
        // gains 10 × 0.5 / count = 5 / count metal, and every province of the foe is owned and
        // controlled by it again.
        peace.ClaimedProvinces = 0;
        peace.TakeResourcesPercent = 0.5f / land.Count;
        player.Diplomacy.Send(peace.gameObject, foe);
        foe.GetComponent<AIDiplomacy>().CheckIncomingContracts();
        Assert.False(player.Diplomacy.HasActive<ContractWar>(player, foe));
        Assert.Equal(metal + 5f / land.Count, player.ResourceMetal.GetComponent<Resource>().Amount, 3);
        Assert.All(land, p => Assert.True(p.OwnedBy == foe && p.ControlledBy == foe));

        // Putting every player province under the foe's control gives the player a score of -100.
        foreach (Province province in world.GetOwnedProvinces(player))
        {
            world.SetProvinceController(province, foe);
        }
        Assert.Equal(-100, score.GetWarpoints(foe));
    }

    [Fact]
    public void GiftsMarkedForAutoAcceptSkipTheRequestsPanel()
    {
        HostConsole host = NewGame();
        Nation player = Player.Instance.Controlling, giver = Calm(0, 0);
        giver.Diplomacy.Send(WorldController.Instance.PrefabContractGift, player);
        Play.NextRound(host);
        host.Execute("click RequestEntry(Clone)");
        // Ticking the toggle before accepting records that gifts from this giver are accepted
        // without asking.
        host.Execute("click ToggleAutoAccept");
        host.Execute("click BtnAccept");
        Assert.True(Player.Instance.HasContractInAutoAccept(giver, "礼物"));

        // The second gift is handled during the round without reaching the panel; after both gifts
        // the relation, starting from 0, reads 30.
        giver.Diplomacy.Send(WorldController.Instance.PrefabContractGift, player);
        Play.NextRound(host);
        Assert.Empty(Panel_Requests.Instance.GetShownRequests());
        Assert.Equal(30, RelationController.Instance.GetRelation(player, giver));
        Assert.Empty(Engine.LoggedExceptions);
    }

    [Fact]
    public void RefusedAndCancelledContractsAndTheirMessagesAreCleanedUp()
    {
        HostConsole host = NewGame();
        Nation player = Player.Instance.Controlling, friend = Calm(0, 100), other = Calm(1, 0);
        player.Diplomacy.Send(WorldController.Instance.PrefabContractAlliance, friend);
        player.Diplomacy.Send(WorldController.Instance.PrefabContractAlliance, other);
        Play.NextRound(host);
        // After the round two contract objects exist.
        Assert.Equal(2, WorldController.Instance.CountAllContracts());
        // Friend's relation is set to 0 before the cancel; after the cancel the relation reads
        // -10.
        RelationController.Instance.SetRelation(friend, player, 0);
        host.Execute("click BtnMenu");
        host.Execute("click Panel_Controlmenu/BtnDiplomacy");
        Pick(host, friend);
        host.Execute("click BtnCancelContractAlliance");
        Assert.Equal(-10, RelationController.Instance.GetRelation(player, friend));

        // The following round reports a refusal. Afterwards no contract objects remain, and all
        // three nations have empty incoming and outgoing message lists.
        Assert.Contains("他们拒绝了我们的外交邀约: / 联盟", Play.NextRound(host));
        Assert.Equal(0, WorldController.Instance.CountAllContracts());
        Assert.All(new[] { player, friend, other }, n => Assert.Empty(n.Diplomacy.IncomingMessages.Concat(n.Diplomacy.OutgoingMessages)));
        Assert.Empty(Engine.LoggedExceptions);
    }
}
