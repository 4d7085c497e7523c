/*
 * Lists the player's corps on one province as rows showing the organisation of each corps and of
 * each of its divisions. Clicking a row toggles that corps' selection, and its split button opens
 * the split popup. Show and OnEnable rebuild the rows at once, while MarkEntriesAsDirty defers the
 * rebuild to the next Update.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The corps on the clicked province, in the side menu.
/// </summary>
public class Panel_Corps_Code : MonoBehaviour
{
    public static Panel_Corps_Code Instance;

    public GameObject List;
    public GameObject PrefabEntry;

    private Province province;
    /// <summary>
    /// Set by MarkEntriesAsDirty and cleared by UpdateData.
    /// </summary>
    private bool dirty;

    void Awake()
    {
        Instance = this;
        this.gameObject.SetActive(false);
    }

    void OnEnable()
    {
        this.UpdateData();
    }

    void Update()
    {
        // A destroyed province compares equal to null in Unity, so the panel hides itself once the
        // province is gone.
        if (this.province == null)
        {
            this.gameObject.SetActive(false);
        }
        else if (this.dirty)
        {
            this.UpdateData();
        }
    }

    /// <summary>
    /// Shows the player's corps on the province, all of them selected for the next move order.
    /// </summary>
    public void Show(Province province)
    {
        this.province = province;
        foreach (Corps corps in province.GetCorpsArray())
        {
            // Showing a province resets selection: the player's corps there become selected and
            // all others unselected.
            corps.Selected = corps.OwnedBy == Player.Instance.Controlling;
        }
        this.UpdateData();
    }

    public void UpdateData()
    {
        this.dirty = false;
        // The prefab sits in the list as a hidden template, so only its clones are destroyed.
        foreach (Transform entry in this.List.transform)
        {
            if (entry.gameObject != this.PrefabEntry)
            {
                Destroy(entry.gameObject);
            }
        }
        if (this.province == null)
        {
            return;
        }
        int i = 0;
        foreach (Corps corps in this.province.GetCorpsArray())
        {
            if (corps.OwnedBy != Player.Instance.Controlling)
            {
                continue;
            }
            GameObject entry = Instantiate(this.PrefabEntry);
            entry.transform.SetParent(this.List.transform);
            // Rows stack 60 units apart, so the third row sits at y = -120.
            entry.transform.localPosition = new Vector3(0, -60 * i++, 0);
            string text = (corps.Selected ? "[已选] " : string.Empty) + "组织 " + (int)corps.GetOrg() + "/" + (int)corps.GetMaxOrg();
            foreach (Division division in corps.Divisions)
            {
                text += "; " + division.DivisionName + " " + (int)division.Organisation + "/" + (int)division.MaxOrganisation;
            }
            entry.transform.Find("Text").GetComponent<Text>().text = text;
            entry.GetComponent<Button>().onClick.AddListener(() => this.Corps_Click(corps));
            entry.transform.Find("BtnSplit").GetComponent<Button>().onClick.AddListener(() => Can_Popups_Code.CreatePopupSplitCorps(corps));
            entry.SetActive(true);
        }
    }

    public void MarkEntriesAsDirty()
    {
        this.dirty = true;
    }

    /// <summary>
    /// Selects or unselects the corps for the next move order.
    /// </summary>
    public void Corps_Click(Corps corps)
    {
        // The row text, with its selected marker, refreshes on the next frame through the dirty
        // flag.
        corps.Selected = !corps.Selected;
        this.MarkEntriesAsDirty();
    }
}
