using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Panel_Requests : MonoBehaviour
{
    public static Panel_Requests Instance;

    void Awake()
    {
        Instance = this;
    }

    public void CreateEntry(DiplomaticMessage message)
    {
        throw new System.NotImplementedException("Diplomacy (Panel_Requests.CreateEntry)");
    }

    public List<RequestEntry> GetShownRequests()
    {
        throw new System.NotImplementedException("Diplomacy (Panel_Requests.GetShownRequests)");
    }

    public void ClearMessageEntries()
    {
        throw new System.NotImplementedException("Diplomacy (Panel_Requests.ClearMessageEntries)");
    }

    public void ClearObsolete()
    {
        throw new System.NotImplementedException("Diplomacy (Panel_Requests.ClearObsolete)");
    }

    public void Clear()
    {
        throw new System.NotImplementedException("Diplomacy (Panel_Requests.Clear)");
    }
}
