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
        foreach (Resource resource in this.Initiator.GetTradableResources_Internal())
        {
            float amount = resource.Amount * this.Share;
            resource.Amount -= amount;
            acceptor.GetResourceByName(resource.ResourceName).Amount += amount;
        }
        this.Initiator.Diplomacy.CancelSilent(this);
        acceptor.Diplomacy.CancelSilent(this);
    }
}
