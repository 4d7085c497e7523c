using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A nation's contracts and diplomatic messages.
/// </summary>
public class NationDiplomacy : MonoBehaviour
{
    public float Aggressiveness;
    public List<DiplomaticMessage> IncomingMessages = new List<DiplomaticMessage>();
    public List<DiplomaticMessage> OutgoingMessages = new List<DiplomaticMessage>();
    private List<ContractGeneral> currentContracts = new List<ContractGeneral>();

    public List<ContractGeneral> GetCurrentContracts_Internal()
    {
        return this.currentContracts;
    }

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

    public bool HasSentOffer<T>(Nation receiver) where T : ContractGeneral
    {
        foreach (DiplomaticMessage message in this.OutgoingMessages)
        {
            if (message.Receiver == receiver && message.RelatedContract is T && (message.IsOffer || message.IsInvitation) && !message.Accepted && !message.Declined)
            {
                return true;
            }
        }
        return false;
    }

    public bool HasPendingOrActive<T>(params Nation[] members) where T : ContractGeneral
    {
        throw new System.NotImplementedException("Diplomacy (HasPendingOrActive)");
    }

    public void Send(GameObject contract, Nation receiver)
    {
        throw new System.NotImplementedException("Diplomacy (Send)");
    }

    public void Accept(DiplomaticMessage message)
    {
        throw new System.NotImplementedException("Diplomacy (Accept)");
    }

    public void Refuse(DiplomaticMessage message)
    {
        throw new System.NotImplementedException("Diplomacy (Refuse)");
    }

    public void UndoSend(DiplomaticMessage message)
    {
        throw new System.NotImplementedException("Diplomacy (UndoSend)");
    }

    public void CancelSilent(ContractGeneral contract)
    {
        throw new System.NotImplementedException("Diplomacy (CancelSilent)");
    }
}
