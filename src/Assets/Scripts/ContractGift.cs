using UnityEngine;

/// <summary>
/// On acceptance the sender hands a share of its tradable resources to the receiver; then the contract ends.
/// </summary>
public class ContractGift : ContractGeneral
{
    public float Share;

    public override void OnAccept(Nation acceptor)
    {
        base.OnAccept(acceptor);
        HandOver(this.Initiator, acceptor, this.Share);
        this.Initiator.Diplomacy.CancelSilent(this);
        acceptor.Diplomacy.CancelSilent(this);
    }
}
