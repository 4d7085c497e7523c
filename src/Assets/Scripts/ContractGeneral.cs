using System.Collections.Generic;
using UnityEngine;

public class ContractGeneral : MonoBehaviour
{
    public string ContractName;
    public bool NotDeniable;
    public bool PlayerAutoAcceptable;
    public Nation Initiator;
    public List<Nation> Members = new List<Nation>();

    public virtual void OnAccept(Nation acceptor)
    {
        throw new System.NotImplementedException("Diplomacy (ContractGeneral.OnAccept)");
    }

    public virtual void OnCancel(Nation cancelor)
    {
        throw new System.NotImplementedException("Diplomacy (ContractGeneral.OnCancel)");
    }

    public virtual bool CanBeSent(Nation sender, Nation receiver)
    {
        throw new System.NotImplementedException("Diplomacy (ContractGeneral.CanBeSent)");
    }
}
