/*
 * Drives the research popup for a nation. Show rebuilds the technology grid with one element per
 * technology and shows the nation's final research cost. Clicking an element makes it the single
 * selection and fills the title, requirement and effect texts. The research button then toggles
 * that technology's Active flag, and the final cost is recomputed. Button visibility and label
 * follow from the selected technology's level, max level, lock and Active state, and Update
 * resizes the grid once.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class PopupResearch : PopupGeneral
{

    public static PopupResearch Instance;

    public GameObject PrefabTechGridElement;

    public GameObject Grid;

    public Text TextFinalCosts;

    public Text TextTechTitle;
    public Text TextTechDescr;
    public Text TextTechCosts;

    public Button BtnResearch;
    public Color BtnResearchColor;
    public Color BtnCancelColor;

    private Nation nation;

    private float FinalCosts;

    /// <summary>
    /// FirstUpdateDone becomes true at the end of the first Update, and EnableGridSizer allows one
    /// grid resize after that; EnableGridSizer is set only in Awake, so later Show calls bring no
    /// further resize.
    /// </summary>
    private bool FirstUpdateDone;
    private bool EnableGridSizer;

    void Awake()
    {
        Instance = this;
        UpdateButtonColor();
        EnableGridSizer = true;
    }

    /// <summary>
    /// Shows the button only for a selected, unlocked technology below its max level; Active picks
    /// the research or the cancel label and colour. The disabled tint equals the normal one, and
    /// the pressed tint halves each channel.
    /// </summary>
    void UpdateButtonColor()
    {
        Technology tech = GetSelectedTech();
        if (tech != null && tech.Level < tech.MaxLevel && tech.Locked == false)
        {
            BtnResearch.transform.parent.gameObject.SetActive(true);
            Color newCol = Color.black;
            if (tech.Active == false)
            {
                newCol = BtnResearchColor;
                BtnResearch.transform.FindChild("Text").GetComponent<Text>().text = "研究";
            }
            else
            {
                newCol = BtnCancelColor;
                BtnResearch.transform.FindChild("Text").GetComponent<Text>().text = "取消";
            }
            ColorBlock cb = BtnResearch.colors;
            cb.normalColor = newCol;
            cb.highlightedColor = newCol;
            cb.pressedColor = new Color(newCol.r * 0.5f, newCol.g * 0.5f, newCol.b * 0.5f);
            cb.disabledColor = newCol;
            BtnResearch.colors = cb;
        }
        else
        {
            BtnResearch.transform.parent.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Old grid elements are destroyed, with removal deferred to the end of the frame, before the
    /// new ones are created; the details start empty.
    /// </summary>
    public void Show(Nation nation)
    {
        Can_Game_UI_Code.OnlyShowNationPanel();

        this.nation = nation;

        foreach (TechGridElement el in Grid.GetComponentsInChildren<TechGridElement>())
        {
            Destroy(el.gameObject);
        }

        GameObject go;
        foreach (GameObject t in nation.Research.Technologies)
        {
            go = Instantiate(PrefabTechGridElement);
            go.GetComponent<TechGridElement>().LinkedTechnology = t.GetComponent<Technology>();
            go.transform.SetParent(Grid.transform);
            go.transform.localScale = Vector3.one;
        }

        ShowTechDetails();

        TextFinalCosts.text = (nation.Research.GetFinalCosts()).ToString("0.00");
    }

    /// <summary>
    /// The resize is skipped on the first Update, runs on the second, and never runs again.
    /// </summary>
    public override void Update()
    {
        base.Update();
        if (FirstUpdateDone == true && EnableGridSizer == true)
        {
            Grid.GetComponent<GridAutosizer>().UpdateGrid();
            EnableGridSizer = false;
        }
        FirstUpdateDone = true;
    }

    /// <summary>
    /// Besides restoring the main UI, it refreshes national resources and the nation panel before
    /// closing.
    /// </summary>
    public void Close_Click()
    {
        WorldController.Instance.UpdateCurrentMapmode(Player.Instance.Controlling);

        Can_Game_UI_Code.Instance.gameObject.SetActive(true);
        Panel_Controlmenu.Instance.gameObject.SetActive(false);
        
        Player.Instance.Controlling.UpdateNationalResources();
        Panel_Nation_Code.Instance.Show(Player.Instance.Controlling);

        Close();
    }

    /// <summary>
    /// Toggles the clicked element first, then clears every other element and flags it dirty, so at
    /// most one stays selected and a second click deselects it.
    /// </summary>
    public void Tech_Click(TechGridElement techElement)
    {
        techElement.Selected = !techElement.Selected;
        foreach (TechGridElement t in Grid.GetComponentsInChildren<TechGridElement>())
        {
            if (t != techElement)
            {
                t.Selected = false;
                t.dirty = true;
            }
        }

        if (techElement.Selected == true)
        {
            //show tech details
            ShowTechDetails(techElement.LinkedTechnology);
        }
        else
        {
            //hide tech details
            ShowTechDetails();
        }
    }

    /// <summary>
    /// Returns the technology of the first selected element, or null; it also flags that element
    /// dirty.
    /// </summary>
    private Technology GetSelectedTech()
    {
        foreach (TechGridElement t in Grid.GetComponentsInChildren<TechGridElement>())
        {
            if (t.Selected == true)
            {
                t.dirty = true;
                return t.LinkedTechnology;
            }
        }
        return null;
    }

    /// <summary>
    /// Builds the description as an optional requirements block followed by the effects. With one
    /// full requirement whose max level is 3, the text is the requirements header, a line with that
    /// name and level 3, a line break, then the effects header and text. Null clears the texts, and
    /// the button is refreshed at the end in both cases.
    /// </summary>
    private void ShowTechDetails(Technology tech = null)
    {
        if (tech != null)
        {
            TextTechTitle.text = tech.TechName;
            TextTechDescr.text = string.Empty;
            if (tech.RequiresFully.Count > 0 || tech.RequiresOneLevel.Count > 0)
            {
                TextTechDescr.text = "需要:";
            }
            foreach (Technology r in tech.RequiresFully)
            {
                TextTechDescr.text += "\n";
                TextTechDescr.text += "'" + r.TechName + "' 等级" + r.MaxLevel;
            }
            foreach (Technology r in tech.RequiresOneLevel)
            {
                TextTechDescr.text += "\n";
                TextTechDescr.text += "'" + r.TechName + "' 等级1";
            }
            if (tech.RequiresFully.Count > 0 || tech.RequiresOneLevel.Count > 0)
            {
                TextTechDescr.text += "\n";
            }

            TextTechDescr.text += "效果:\n" + tech.GetDescription();

            // The cost shown is money per round, with two decimals.
            TextTechCosts.text = (tech.MoneyCostsPerRound).ToString("0.00");
        }
        else
        {
            TextTechTitle.text = string.Empty;
            TextTechDescr.text = string.Empty;
            TextTechCosts.text = string.Empty;
        }
        UpdateButtonColor();
    }

    /// <summary>
    /// Expects a selected technology, since the button is only visible when one is selected.
    /// Toggling Active switches its research on or off, and the total cost text is recomputed.
    /// </summary>
    public void Button_Click()
    {
        Technology tech = GetSelectedTech();
        tech.Active = !tech.Active;

        UpdateButtonColor();

        TextFinalCosts.text = (nation.Research.GetFinalCosts()).ToString("0.00");

    }
    
    /// <summary>
    /// Shows the research help as a tooltip sized to 70% of the popup canvas width and 90% of its
    /// height.
    /// </summary>
    public void Help_Click()
    {
        RectTransform canvas = Can_Popups_Code.Instance.GetComponent<RectTransform>();

        string text = "研究菜单\n";
        text += "\n";
        text += "在这里你可以研究新技术并提高他们的水平。";
        text += " 有的改善你的国民经济，有的改善你的军队";
        text += "\n\n";
        text += "稍微透明的技术被锁定。你需要先研究他们所需要的前提,";
        text += "然后来解锁他们。";

        Can_Tooltips.Instance.CreateTooltip(text, canvas.rect.width * 0.7f, canvas.rect.height * 0.9f, -1, true, 1.0f);
    }
}
