/*
 * Keeps one nation's contracts and the messages it exchanges with other nations, and turns offers,
 * answers and cancellations into messages and relation changes. Every message goes through Post,
 * which stores the same object in the sender's outgoing list and the receiver's incoming list.
 * Marking a message processed on one side therefore shows on both. The component must sit on a
 * child of the Nation object, since GetNation reads the parent.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// A nation's contracts and diplomatic messages.
/// </summary>
public class NationDiplomacy : MonoBehaviour
{
    /// <summary>
    /// The wars that this nation has started and that still run.
    /// </summary>
    public float Aggressiveness
    {
        // Counts the ContractWar entries whose Initiator is this nation and returns the count as a
        // float, so two running wars started here give 2.
        get { return this.GetActiveContracts<ContractWar>().FindAll(war => war.Initiator == this.GetNation()).Count; }
    }

    public List<DiplomaticMessage> IncomingMessages = new List<DiplomaticMessage>();
    public List<DiplomaticMessage> OutgoingMessages = new List<DiplomaticMessage>();
    private List<ContractGeneral> currentContracts = new List<ContractGeneral>();

    public List<ContractGeneral> GetCurrentContracts_Internal()
    {
        return this.currentContracts;
    }

    /// <summary>
    /// Filters by runtime type, so contracts of subclasses of T are included too.
    /// </summary>
    public List<T> GetActiveContracts<T>() where T : ContractGeneral
    {
        List<T> result = new List<T>();
        foreach (ContractGeneral contract in this.currentContracts)
        {
            if (contract is T)
            {
                result.Add((T)contract);
            }
        }
        return result;
    }

    public int CountActiveContracts<T>() where T : ContractGeneral
    {
        return this.GetActiveContracts<T>().Count;
    }

    /// <summary>
    /// True if any active T contract has every given nation among its Members; with no nations
    /// passed, any active T contract matches.
    /// </summary>
    public bool HasActive<T>(params Nation[] members) where T : ContractGeneral
    {
        foreach (T contract in this.GetActiveContracts<T>())
        {
            bool all = true;
            foreach (Nation member in members)
            {
                if (!contract.Members.Contains(member))
                {
                    all = false;
                }
            }
            if (all)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Only unanswered offers and invitations count; the receiver's Accept or Refuse sets
    /// AlreadyProcessed on the shared message object.
    /// </summary>
    public bool HasSentOffer<T>(Nation receiver) where T : ContractGeneral
    {
        foreach (DiplomaticMessage message in this.OutgoingMessages)
        {
            if (message.Receiver == receiver && message.RelatedContract is T && (message.IsOffer || message.IsInvitation) && !message.AlreadyProcessed)
            {
                return true;
            }
        }
        return false;
    }

    public bool HasPendingOrActive<T>(params Nation[] members) where T : ContractGeneral
    {
        foreach (DiplomaticMessage message in this.OutgoingMessages.Concat(this.IncomingMessages))
        {
            // With members A and B, an open offer from A to B or from B to A matches, but one from
            // A to C does not; if none matches, active contracts decide.
            if (message.RelatedContract is T && (message.IsOffer || message.IsInvitation) && !message.AlreadyProcessed && members.Contains(message.Sender) && members.Contains(message.Receiver))
            {
                return true;
            }
        }
        return this.HasActive<T>(members);
    }

    public Nation GetNation()
    {
        return this.transform.parent.GetComponent<Nation>();
    }

    /// <summary>
    /// Offers the contract to the receiver; a running contract (under ContainerContracts) is an invitation to join it,
    /// any other is copied into a new contract. One that cannot be denied is in force at once.
    /// </summary>
    public void Send(GameObject contract, Nation receiver)
    {
        Transform container = WorldController.Instance.ContainerContracts.transform;
        // A contract already under ContainerContracts is running and is sent as an invitation.
        // Anything else, such as a prefab made by MakeContract, is treated as a template and
        // copied.
        bool invitation = contract.transform.parent == container;
        ContractGeneral live = contract.GetComponent<ContractGeneral>();
        if (!invitation)
        {
            // The copy starts with the sender as its initiator and sole member.
            live = Instantiate(contract).GetComponent<ContractGeneral>();
            live.transform.SetParent(container);
            live.Initiator = this.GetNation();
            live.Members = new List<Nation> { this.GetNation() };
        }
        this.Post(new DiplomaticMessage { Receiver = receiver, RelatedContract = live, IsOffer = !invitation, IsInvitation = invitation });
        // The message is posted even in this case; a war, for example, takes effect at once, and
        // its RelationChange of -50 applies immediately.
        if (live.NotDeniable)
        {
            live.OnAccept(receiver);
            RelationController.Instance.AddRelation(this.GetNation(), receiver, live.RelationChange);
        }
    }

    public void Accept(DiplomaticMessage message)
    {
        message.AlreadyProcessed = true;
        message.RelatedContract.OnAccept(this.GetNation());
        this.Post(new DiplomaticMessage { Receiver = message.Sender, RelatedContract = message.RelatedContract, Accepted = true });
        RelationController.Instance.AddRelation(this.GetNation(), message.Sender, message.RelatedContract.RelationChange);
    }

    public void Refuse(DiplomaticMessage message)
    {
        message.AlreadyProcessed = true;
        this.Post(new DiplomaticMessage { Receiver = message.Sender, RelatedContract = message.RelatedContract, Declined = true });
        // A refusal always costs 5 relation points, whatever the contract.
        RelationController.Instance.AddRelation(this.GetNation(), message.Sender, -5);
    }

    /// <summary>
    /// Takes back an offer that was not answered.
    /// </summary>
    public void UndoSend(DiplomaticMessage message)
    {
        // Removes the message from both lists that Post filled, so the message's Receiver must be
        // set.
        this.OutgoingMessages.Remove(message);
        message.Receiver.Diplomacy.IncomingMessages.Remove(message);
    }

    /// <summary>
    /// Leaves the contract and tells the other members.
    /// </summary>
    public void Cancel(ContractGeneral contract)
    {
        // OnCancel runs before the messages are sent, so the loop reads Members as OnCancel leaves
        // them.
        this.CancelSilent(contract);
        foreach (Nation member in contract.Members)
        {
            this.Post(new DiplomaticMessage { Receiver = member, RelatedContract = contract, Canceled = true });
            // Leaving a contract with positive RelationChange, such as an alliance (20) or a gift
            // (15), costs 10 relation points with each member; hostile contracts cost nothing.
            if (contract.RelationChange > 0)
            {
                RelationController.Instance.AddRelation(this.GetNation(), member, -10);
            }
        }
    }

    public void CancelSilent(ContractGeneral contract)
    {
        contract.OnCancel(this.GetNation());
    }

    /// <summary>
    /// A message from this nation, kept by it and by the receiver.
    /// </summary>
    private void Post(DiplomaticMessage message)
    {
        message.Sender = this.GetNation();
        this.OutgoingMessages.Add(message);
        message.Receiver.Diplomacy.IncomingMessages.Add(message);
    }
}
