/*
 * Holds a peace offer's terms: annexation, white peace, or ceded provinces plus a share of
 * resources. It reports the war score these terms require. Once the offer is accepted, the wars
 * between the two nations end and occupied provinces change owner or go back. Resources then pass
 * to the winner, each side's corps in the other's land go home, and the contract removes itself
 * from both nations.
 */
using UnityEngine;

/// <summary>
/// Ends the war between the sender and the receiver on the sender's terms; then the contract ends.
/// </summary>
public class ContractPeace : ContractGeneral
{
    public bool WhitePeace;
    public bool Annexation;
    public int ClaimedProvinces;
    public float TakeResourcesPercent;

    public string GetConditions()
    {
        // Annexation is checked first, so it overrides white peace in the text.
        if (this.Annexation)
        {
            return "吞并我们的国家";
        }
        if (this.WhitePeace)
        {
            return "白色和平";
        }
        return "割让 " + this.ClaimedProvinces + " 个省份, 交出 " + (this.TakeResourcesPercent * 100).ToString("0") + "% 的资源";
    }

    /// <summary>
    /// The war score that the sender needs for these terms against the receiver.
    /// </summary>
    public int GetRequiredScore(Nation receiver)
    {
        if (this.Annexation)
        {
            return 100;
        }
        // Max(1, ...) avoids dividing by zero; for example, 3 of 12 provinces plus 0.1 of
        // resources gives 0.35, which is a score of 35. The clamp caps the result at 100.
        float share = this.ClaimedProvinces / (float)Mathf.Max(1, WorldController.Instance.CountOwnedProvinces(receiver)) + this.TakeResourcesPercent;
        return (int)(Mathf.Clamp01(share) * 100f);
    }

    public override bool CanBeSent(Nation sender, Nation receiver)
    {
        // Peace can be offered only while the two nations are at war.
        return base.CanBeSent(sender, receiver) && sender.Diplomacy.HasActive<ContractWar>(sender, receiver);
    }

    public override void OnAccept(Nation acceptor)
    {
        base.OnAccept(acceptor);
        Nation winner = this.Initiator;
        WorldController world = WorldController.Instance;
        foreach (ContractWar war in winner.Diplomacy.GetActiveContracts<ContractWar>())
        {
            if (war.Members.Contains(acceptor))
            {
                winner.Diplomacy.CancelSilent(war);
                acceptor.Diplomacy.CancelSilent(war);
            }
        }
        int claimed = this.ClaimedProvinces;
        foreach (Province province in world.GetOwnedProvinces(acceptor))
        {
            // The decrement is evaluated only for provinces the winner occupies, so the first
            // ClaimedProvinces occupied provinces in list order are ceded; with 2 claimed and 3
            // occupied, the third goes back under the acceptor's control.
            if (this.Annexation || (province.ControlledBy == winner && claimed-- > 0))
            {
                world.SetProvinceOwner(province, winner);
                // This is true only under annexation, because the other path requires the winner
                // to control the province.
                if (province.ControlledBy == acceptor)
                {
                    world.SetProvinceController(province, winner);
                }
            }
            else if (province.ControlledBy == winner)
            {
                world.SetProvinceController(province, acceptor);
            }
        }
        // The winner's own provinces that the acceptor occupied go back under the winner's
        // control.
        foreach (Province province in world.GetOwnedProvinces(winner))
        {
            if (province.ControlledBy == acceptor)
            {
                world.SetProvinceController(province, winner);
            }
        }
        HandOver(acceptor, winner, this.TakeResourcesPercent);
        // Runs after the province changes, so "the other's land" means the provinces as they are
        // after the peace.
        SendHome(winner, acceptor);
        SendHome(acceptor, winner);
        world.CreateInfoMessage("两个国家签订了和平条约.", true, true, new Nation[] { winner, acceptor });
        winner.Diplomacy.CancelSilent(this);
        acceptor.Diplomacy.CancelSilent(this);
        world.MarkWorldAsDirty();
    }

    /// <summary>
    /// The nation's corps that stand in the other's land go back to its central province.
    /// </summary>
    private static void SendHome(Nation nation, Nation other)
    {
        Province central = WorldController.Instance.GetCentralProvince(nation);
        foreach (Corps corps in WorldController.Instance.GetCorpsOf(nation))
        {
            if (corps.GetPlace().ControlledBy == other)
            {
                corps.LeaveAllBattles();
                if (central != null)
                {
                    corps.transform.SetParent(central.transform);
                    // The parent, the move target and the position are all set, so the corps is
                    // placed at the central province at once.
                    corps.MoveTo(central);
                    corps.transform.position = central.transform.position;
                }
                else
                {
                    // A nation without a central province cannot take its corps home, so the corps
                    // are suspended.
                    MilitaryController.Instance.SuspendCorps(corps);
                }
            }
        }
    }
}
