/*
 * Alliance contract built on ContractGeneral. Accepting announces the alliance and marks the world
 * as changed. Cancelling separates the leaving nation's armies from the rest of the alliance and
 * passes on the initiator role. Two checks decide when an offer can go out: CanBeSent, for a new
 * alliance between two nations in neither an alliance nor a war, and CanBeInvite, for a nation
 * already allied to add one more.
 */
using UnityEngine;

public class ContractAlliance : ContractGeneral
{
    public override void OnAccept(Nation acceptor)
    {
        base.OnAccept(acceptor);

        WorldController.Instance.CreateInfoMessage("两个国家结成了联盟.", true, true, new Nation[2] { Initiator, acceptor });
        WorldController.Instance.MarkWorldAsDirty();
    }

    public override void OnCancel(Nation cancelor)
    {
        base.OnCancel(cancelor);

        Province central = WorldController.Instance.GetCentralProvince(cancelor);
        // The cancelling nation's corps standing in provinces controlled by an alliance member
        // leave all battles and return to the canceller's central province with zero organisation.
        // If the nation has no central province they are suspended instead.
        foreach (Corps corps in WorldController.Instance.GetCorpsOf(cancelor))
        {
            if (Members.Contains(corps.GetPlace().ControlledBy))
            {
                if (central != null)
                {
                    corps.LeaveAllBattles();

                    corps.transform.SetParent(central.transform);
                    corps.MoveTo(central);
                    corps.transform.position = central.transform.position;

                    foreach (Division d in corps.Divisions)
                    {
                        // Zero organisation makes these divisions skip attacking, and being
                        // targeted, in Battle.DoAction.
                        d.Organisation = 0.0f;
                    }
                }
                else
                {
                    MilitaryController.Instance.SuspendCorps(corps);
                }
            }
        }
        // In the same way, each member's corps standing in a province controlled or owned by the
        // canceller are sent back to that member's own central province, or suspended.
        foreach (Nation member in Members)
        {
            central = WorldController.Instance.GetCentralProvince(member);
            foreach (Corps corps in WorldController.Instance.GetCorpsOf(member))
            {
                if (corps.GetPlace().ControlledBy == cancelor || corps.GetPlace().OwnedBy == cancelor)
                {
                    if (central != null)
                    {
                        corps.LeaveAllBattles();

                        corps.transform.SetParent(central.transform);
                        corps.MoveTo(central);
                        corps.transform.position = central.transform.position;

                        foreach (Division d in corps.Divisions)
                        {
                            d.Organisation = 0.0f;
                        }
                    }
                    else
                    {
                        MilitaryController.Instance.SuspendCorps(corps);
                    }
                }
            }
        }

        // The initiator role passes to the first member, in list order, that is not the canceller.
        // It becomes null if there is no such member.
        if (Initiator == cancelor)
        {
            foreach (Nation n in Members)
            {
                if (n != cancelor)
                {
                    Initiator = n;
                    break;
                }
            }

            if (Initiator == cancelor)
            {
                Initiator = null;
            }
        }

        WorldController.Instance.MarkWorldAsDirty();
    }

    public override bool CanBeSent(Nation sender, Nation receiver)
    {
        bool parent = base.CanBeSent(sender, receiver);
        bool custom = false;
        // Both nations must have no active alliance and no active war, and the sender must have no
        // pending alliance or war offer to the receiver.
        if (sender.Diplomacy.CountActiveContracts<ContractAlliance>() == 0 &&
            receiver.Diplomacy.CountActiveContracts<ContractAlliance>() == 0 &&
            sender.Diplomacy.CountActiveContracts<ContractWar>() == 0 &&
            receiver.Diplomacy.CountActiveContracts<ContractWar>() == 0 &&
            !sender.Diplomacy.HasSentOffer<ContractAlliance>(receiver) &&
            !sender.Diplomacy.HasSentOffer<ContractWar>(receiver))
        {
            custom = true;
        }
        return parent && custom;
    }
    public bool CanBeInvite(Nation sender, Nation receiver)
    {
        // The sender must already be in an alliance that the receiver has not joined. The && chain
        // stops early when the count is zero, so the [0] lookup only runs when an active alliance
        // exists.
        if (sender.Diplomacy.CountActiveContracts<ContractAlliance>() > 0 &&
            receiver.Diplomacy.CountActiveContracts<ContractAlliance>() == 0 &&
            sender.Diplomacy.CountActiveContracts<ContractWar>() == 0 &&
            receiver.Diplomacy.CountActiveContracts<ContractWar>() == 0 &&
            !sender.Diplomacy.HasSentOffer<ContractAlliance>(receiver) &&
            !sender.Diplomacy.HasSentOffer<ContractWar>(receiver) &&
            !sender.Diplomacy.GetActiveContracts<ContractAlliance>()[0].Members.Contains(receiver))
        {
            return true;
        }
        return false;
    }
}
