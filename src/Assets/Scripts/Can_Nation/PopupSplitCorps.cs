/*
 * Lets the player move divisions of a corps from one list into another and split the moved
 * divisions off into a new corps.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using UnityEngine.SceneManagement;

public class PopupSplitCorps : PopupGeneral {

    public static PopupSplitCorps Instance;

    /// <summary>
    /// Template entry, hidden in Awake; Show skips it when clearing, since it may sit inside one of
    /// the lists.
    /// </summary>
    public GameObject PrefabDivisionEntry;

    public GameObject ListCurrentCorps;
    public GameObject ListNewCorps;

    private Corps corps;

    void Awake()
    {
        Instance = this;
        PrefabDivisionEntry.SetActive(false);
    }

    public void Btn_Cancel_Click()
    {
        Close();
    }

    /// <summary>
    /// Collects the divisions in ListNewCorps in display order and passes them to
    /// MilitaryController.SplitCorps, then deselects the stored corps and refreshes the corps panel
    /// before closing.
    /// </summary>
    public void Btn_Split_Click()
    {
        List<Division> newList = new List<Division>();
        foreach (Transform t in ListNewCorps.transform)
        {
            newList.Add(t.GetComponent<DivisionListEntry>().LinkedDivision);
        }

        MilitaryController.Instance.SplitCorps(newList.ToArray());

        //unselect
        corps.Selected = false;

        Panel_Corps_Code.Instance.UpdateData();
        Close();
    }

    /// <summary>
    /// Empties both lists except for the template, then adds one entry per division of the corps to
    /// the current list.
    /// </summary>
    public void Show(Corps corps)
    {
        this.corps = corps;

        foreach (Transform t in ListCurrentCorps.transform)
        {
            if (t != PrefabDivisionEntry.transform)
            {
                Destroy(t.gameObject);
            }
        }

        foreach (Transform t in ListNewCorps.transform)
        {
            if (t != PrefabDivisionEntry.transform)
            {
                Destroy(t.gameObject);
            }
        }

        foreach (Division d in corps.Divisions)
        {
            GameObject go = Instantiate(PrefabDivisionEntry);
            go.transform.SetParent(ListCurrentCorps.transform);
            go.transform.localScale = Vector3.one;
            go.GetComponent<DivisionListEntry>().Title.text = d.DivisionName;
            go.GetComponent<DivisionListEntry>().LinkedDivision = d;
            go.SetActive(true);
        }
    }

    /// <summary>
    /// Moves the clicked entry to the other list by reparenting it; no division changes until
    /// Btn_Split_Click.
    /// </summary>
    public void EntryClick(DivisionListEntry entry)
    {
        if (entry.transform.parent.gameObject == ListCurrentCorps)
        {
            entry.transform.SetParent(ListNewCorps.transform);
        }
        else
        {
            entry.transform.SetParent(ListCurrentCorps.transform);
        }
    }

}
