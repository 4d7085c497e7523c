using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The offers from other nations that the player has not answered yet, one entry (the sender's flag) each.
/// </summary>
public class Panel_Requests : MonoBehaviour
{
    public static Panel_Requests Instance;
    /// <summary>
    /// The inactive entry template; the entries are cloned beside it.
    /// </summary>
    public RequestEntry PrefabEntry;

    private List<RequestEntry> entries = new List<RequestEntry>();

    void Awake()
    {
        Instance = this;
        // The panel stays hidden until it has entries.
        this.gameObject.SetActive(false);
    }

    /// <summary>
    /// The requests belong to a game: they go with its world.
    /// </summary>
    void Update()
    {
        if (WorldController.Instance == null)
        {
            this.Clear();
        }
    }

    public void CreateEntry(DiplomaticMessage message)
    {
        RequestEntry entry = Instantiate(this.PrefabEntry.gameObject).GetComponent<RequestEntry>();
        // With false, the entry keeps the template's local layout.
        entry.transform.SetParent(this.PrefabEntry.transform.parent, false);
        this.PlaceInSlot(entry, this.entries.Count);
        entry.LinkedMessage = message;
        Image flag = entry.transform.Find("Flag").GetComponent<Image>();
        message.Sender.ShowFlag(flag);
        entry.transform.Find("Text").GetComponent<Text>().text = message.RelatedContract.ContractName;
        entry.gameObject.SetActive(true);
        this.entries.Add(entry);
    }

    /// <summary>
    /// Puts the entry into the slot (0 at the top), one below the other from the prefab's place.
    /// </summary>
    private void PlaceInSlot(RequestEntry entry, int slot)
    {
        // Slots are 40 units apart: slot 2 sits 80 below the template.
        entry.transform.localPosition = this.PrefabEntry.transform.localPosition + new Vector3(0, -40 * slot, 0);
    }

    public List<RequestEntry> GetShownRequests()
    {
        // A copy, so callers can remove entries while iterating over it.
        return new List<RequestEntry>(this.entries);
    }

    public void ClearMessageEntries()
    {
        foreach (RequestEntry entry in this.entries)
        {
            Destroy(entry.gameObject);
        }
        this.entries.Clear();
        this.gameObject.SetActive(false);
    }

    /// <summary>
    /// Removes the entries of answered offers and of contracts that have ended.
    /// </summary>
    public void ClearObsolete()
    {
        foreach (RequestEntry entry in this.GetShownRequests())
        {
            // An initiator of null is treated as an ended contract.
            if (entry.LinkedMessage.AlreadyProcessed || entry.LinkedMessage.RelatedContract == null || entry.LinkedMessage.RelatedContract.Initiator == null)
            {
                Destroy(entry.gameObject);
                this.entries.Remove(entry);
            }
        }
        // The remaining entries move up to close the gaps.
        for (int i = 0; i < this.entries.Count; i++)
        {
            this.PlaceInSlot(this.entries[i], i);
        }
        if (this.entries.Count == 0)
        {
            this.gameObject.SetActive(false);
        }
    }

    public void Clear()
    {
        this.ClearMessageEntries();
    }
}
