using System.Collections.Generic;
using UnityEngine;

public class ContractGeneral : MonoBehaviour
{
    public string ContractName;
    public bool NotDeniable;
    public bool PlayerAutoAcceptable;
    public Nation Initiator;
    public List<Nation> Members = new List<Nation>();
    /// <summary>
    /// How the relation between the sender and the receiver changes when the contract comes into force.
    /// </summary>
    public float RelationChange;

    public virtual void OnAccept(Nation acceptor)
    {
        // Accepting twice does not add the member twice.
        if (!this.Members.Contains(acceptor))
        {
            this.Members.Add(acceptor);
        }
        // Every member gets the contract in its list, including members added earlier; lists that
        // already hold it are skipped.
        foreach (Nation member in this.Members)
        {
            if (!member.Diplomacy.GetCurrentContracts_Internal().Contains(this))
            {
                member.Diplomacy.GetCurrentContracts_Internal().Add(this);
            }
        }
    }

    public virtual void OnCancel(Nation cancelor)
    {
        // Only the cancelling nation leaves; the contract stays with the other members.
        this.Members.Remove(cancelor);
        cancelor.Diplomacy.GetCurrentContracts_Internal().Remove(this);
    }

    /// <summary>
    /// Hands the share of one nation's tradable resources over to the other.
    /// </summary>
    protected static void HandOver(Nation from, Nation to, float share)
    {
        foreach (Resource resource in from.GetTradableResources_Internal())
        {
            // The total is kept: a share of 0.25 of 80 moves 20. The receiving resource is found
            // by name.
            float amount = resource.Amount * share;
            resource.Amount -= amount;
            to.GetResourceByName(resource.ResourceName).Amount += amount;
        }
    }

    /// <summary>
    /// Not to oneself, not while a contract of this kind binds the two, not while one of them waits for an answer to one.
    /// </summary>
    public virtual bool CanBeSent(Nation sender, Nation receiver)
    {
        if (sender == receiver)
        {
            return false;
        }
        foreach (ContractGeneral contract in sender.Diplomacy.GetCurrentContracts_Internal())
        {
            // Compares the exact runtime type, so each contract subclass is checked apart from the
            // others.
            if (contract.GetType() == this.GetType() && contract.Members.Contains(receiver))
            {
                return false;
            }
        }
        List<DiplomaticMessage> messages = new List<DiplomaticMessage>(sender.Diplomacy.OutgoingMessages);
        messages.AddRange(sender.Diplomacy.IncomingMessages);
        foreach (DiplomaticMessage message in messages)
        {
            // A pending offer or invitation of this kind blocks sending, whichever of the two sent
            // it.
            if ((message.IsOffer || message.IsInvitation) && !message.AlreadyProcessed && (message.Receiver == receiver || message.Sender == receiver) && message.RelatedContract.GetType() == this.GetType())
            {
                return false;
            }
        }
        return true;
    }
}
