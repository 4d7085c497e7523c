/*
 * Drives the production popup for one nation. Show stores the nation, fills one list with the
 * unlocked buildable prefabs and another with what is under construction, and clears the detail
 * panels. Clicking an entry in either list makes it the single selection, and that selection
 * decides what the detail texts show and what the shared build button does. The button starts a
 * build for an option entry or aborts one for an in-progress entry, and its mode is read back from
 * its own label text, so UpdateBuildButton must run after every selection change. Show must run
 * before any click handler, since they all use the stored nation.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class PopupProduction : PopupGeneral
{

    public static PopupProduction Instance;

    /// <summary>
    /// Nation whose production queue is shown and changed; it stays null until Show is called.
    /// </summary>
    private Nation nation;

    /// <summary>
    /// BuildButton switches between a start mode, an abort mode and a disabled no-resources mode;
    /// BuildMoreButton queues up to four copies and is only shown for an affordable option entry.
    /// </summary>
    public Button BuildButton;
    public Button BuildMoreButton;

    public GameObject BuildOptionList;
    public GameObject BuildingList;
    /// <summary>
    /// Template for every list entry; it is hidden in Awake, then cloned and reactivated for each
    /// item.
    /// </summary>
    public GameObject PrefabBuildableIcon;

    public Text TxtSoftAttack;
    public Text TxtHardAttack;
    public Text TxtDefense;
    public Text TxtStaticDefense;
    public Text TxtOrganisation;
    public Text TxtSupplyUsage;
    public Text TxtNeedsOil;
    public Text TxtDescription;

    public Text TxtCostsMetal;
    public Text TxtCostsOil;
    public Text TxtCostsMaterial;
    public Text TxtCostsMoney;
    public Text TxtCostsManpower;
    public Text TxtCostsIP;
    public Text TxtCostsRounds;

    public Text TxtBuilding;

    /// <summary>
    /// Button tints for the start and abort modes; the pressed tint is derived from them by halving
    /// each channel.
    /// </summary>
    public Color GreenButton;
    public Color RedButton;
    public Color GreyButton;

    /// <summary>
    /// Cost text colours: PositiveText for affordable parts, NegativeText for any single resource
    /// the nation lacks.
    /// </summary>
    public Color PositiveText;
    public Color NegativeText;

    /// <summary>
    /// Hides the template, then runs UpdateBuildButton while nothing is selected, which only hides
    /// the button area, so no nation is needed yet.
    /// </summary>
    void Awake()
    {
        Instance = this;
        PrefabBuildableIcon.SetActive(false);
        UpdateBuildButton();
    }

    /// <summary>
    /// The nation is stored before the lists are filled, because both list builders read its
    /// production data.
    /// </summary>
    public void Show(Nation nat)
    {
        Can_Game_UI_Code.OnlyShowNationPanel();

        nation = nat;

        UpdateBuildOptions();
        UpdateCurrentlyBuilding();
        ShowCosts(null);
        ShowAttributes();
    }

    /// <summary>
    /// Keeps at most one selected entry across both lists. Every other entry is cleared first,
    /// comparing game objects so the sender itself is skipped. The sender is toggled afterwards, so
    /// a second click on it deselects it and empties the details.
    /// </summary>
    public void BuildableEntry_Click(BuildableEntry sender)
    {
        //deselect all others
        foreach (BuildableEntry e in BuildOptionList.GetComponentsInChildren<BuildableEntry>())
        {
            if (e.gameObject != sender.gameObject)
            {
                e.Selected = false;
            }
        }
        foreach (BuildableEntry e in BuildingList.GetComponentsInChildren<BuildableEntry>())
        {
            if (e.gameObject != sender.gameObject)
            {
                e.Selected = false;
            }
        }

        //toggle status
        sender.Selected = !sender.Selected;

        //possibly show details
        if (sender.Selected == true)
        {
            // A selected entry fills attributes and costs from its buildable; in both branches the
            // button is refreshed to match the new selection.
            ShowAttributes(sender.LinkedBuildable);
            ShowCosts(sender.LinkedBuildable);
            UpdateBuildButton();
        }
        else
        {
            ShowAttributes();
            ShowCosts(null);
            UpdateBuildButton();
        }
    }

    /// <summary>
    /// Chooses the button mode from the current selection. No selection hides the container two
    /// levels above the button. An entry in BuildingList gives the abort mode, and an option entry
    /// gives the start mode or the disabled no-resources mode, depending on CanAfford.
    /// </summary>
    private void UpdateBuildButton()
    {
        BuildableEntry entry = GetSelectedeEntry();
        if (entry == null)
        {
            BuildButton.transform.parent.parent.gameObject.SetActive(false);
        }
        else
        {
            BuildButton.transform.parent.parent.gameObject.SetActive(true);

            // Both lists use the same entry prefab, so the parent check is what tells an
            // in-progress entry from a build option.
            if (entry.transform.parent == BuildingList.transform)
            {
                BuildMoreButton.transform.parent.gameObject.SetActive(false);

                //abort build
                ColorBlock cb = BuildButton.colors;
                cb.normalColor = RedButton;
                cb.highlightedColor = RedButton;
                // Darkened pressed tint: each channel is halved, so a red of (1, 0.2, 0.2) presses
                // as (0.5, 0.1, 0.1), and the three-argument Color gives an alpha of 1.
                cb.pressedColor = new Color(RedButton.r * 0.5f, RedButton.g * 0.5f, RedButton.b * 0.5f);
                cb.disabledColor = GreyButton;
                BuildButton.colors = cb;
                BuildButton.interactable = true;
                BuildButton.transform.Find("Text").GetComponent<Text>().text = "取消";
                BuildButton.transform.Find("Text").GetComponent<Text>().color = Color.white;
            }
            else
            {
                if (nation.Production.CanAfford(entry.LinkedBuildable))
                {
                    BuildMoreButton.transform.parent.gameObject.SetActive(true);

                    //start building
                    ColorBlock cb = BuildButton.colors;
                    cb.normalColor = GreenButton;
                    cb.highlightedColor = GreenButton;
                    cb.pressedColor = new Color(GreenButton.r * 0.5f, GreenButton.g * 0.5f, GreenButton.b * 0.5f);
                    cb.disabledColor = GreyButton;
                    BuildButton.colors = cb;
                    BuildButton.interactable = true;
                    // Btn_Build_Click compares the label against this exact text to choose between
                    // starting and aborting, so the two strings must change together.
                    BuildButton.transform.Find("Text").GetComponent<Text>().text = "修建";
                    BuildButton.transform.Find("Text").GetComponent<Text>().color = Color.white;
                }
                else
                {
                    BuildMoreButton.transform.parent.gameObject.SetActive(false);

                    //not enough resources to built this
                    BuildButton.interactable = false;
                    BuildButton.transform.Find("Text").GetComponent<Text>().text = "缺少资源";
                    BuildButton.transform.Find("Text").GetComponent<Text>().color = Color.white;
                }
            }
        }
    }

    /// <summary>
    /// Stats come from a Division component on the buildable; a null buildable, or one without that
    /// component, clears every stat text.
    /// </summary>
    public void ShowAttributes(Buildable buildable = null)
    {
        Division div = null;
        if (buildable != null)
        {
            div = buildable.gameObject.GetComponent<Division>();
        }

        if (div == null)
        {
            TxtSoftAttack.text = string.Empty;
            TxtHardAttack.text = string.Empty;
            TxtDefense.text = string.Empty;
            TxtStaticDefense.text = string.Empty;
            TxtOrganisation.text = string.Empty;
            TxtSupplyUsage.text = string.Empty;
            TxtNeedsOil.text = string.Empty;
            TxtDescription.text = string.Empty;
        }
        else
        {
            TxtSoftAttack.text = div.SoftAttack.ToString("0");
            TxtHardAttack.text = div.HardAttack.ToString("0");
            TxtDefense.text = div.Defense.ToString("0");
            TxtStaticDefense.text = div.StaticDefense.ToString("0");
            TxtOrganisation.text = div.MaxOrganisation.ToString("0");
            // Supply usage keeps two decimals, so 1.256 shows as 1.26, while the other stats are
            // rounded to whole numbers.
            TxtSupplyUsage.text = div.SupplyUsage.ToString("0.00");
            if (div.UsesOil == true)
            {
                TxtNeedsOil.text = "是";
            }
            else
            {
                TxtNeedsOil.text = "否";
            }
        }

        // Runs after the clearing branch, so a buildable without a Division still shows its
        // description.
        if (buildable != null)
        {
            TxtDescription.text = buildable.Information;
        }
    }

    /// <summary>
    /// Fills the cost texts from b, or blanks them for null. Colours are set only when b is given
    /// and use the stored nation, so blanked texts keep their last colour.
    /// </summary>
    public void ShowCosts(Buildable b)
    {
        if (b == null)
        {
            TxtCostsMetal.text = string.Empty;
            TxtCostsOil.text = string.Empty;
            TxtCostsMaterial.text = string.Empty;
            TxtCostsMoney.text = string.Empty;
            TxtCostsManpower.text = string.Empty;
            TxtCostsIP.text = string.Empty;
            TxtCostsRounds.text = string.Empty;
        }
        else
        {
            // One decimal place: a cost of 12.34 shows as 12.3.
            TxtCostsMetal.text = (b.CostsMetal).ToString("0.0");
            TxtCostsOil.text = (b.CostsOil).ToString("0.0");
            TxtCostsMaterial.text = (b.CostsMaterial).ToString("0.0");
            TxtCostsMoney.text = (b.CostsMoney).ToString("0.0");
            TxtCostsManpower.text = (b.CostsManpower).ToString("0.0");
            TxtCostsIP.text = (b.CostsIndustryPerRound).ToString("0.0");
            TxtCostsRounds.text = (b.RoundsToBuild).ToString("0");

            if (nation.Production.CanAfford(b) == true)
            {
                TxtCostsMetal.color = PositiveText;
                TxtCostsOil.color = PositiveText;
                TxtCostsMaterial.color = PositiveText;
                TxtCostsMoney.color = PositiveText;
                TxtCostsManpower.color = PositiveText;
                TxtCostsIP.color = PositiveText;
            }
            else
            {
                // When the whole bundle is unaffordable, each resource is compared on its own, so
                // only the amounts below cost turn negative: 40 metal against a metal cost of 50
                // marks metal alone. Industry is checked against the per-round cost. Build rounds
                // are not a resource and always stay positive.
                TxtCostsMetal.color = nation.ResourceMetal.GetComponent<Resource>().Amount < b.CostsMetal ? NegativeText : PositiveText;
                TxtCostsOil.color = nation.ResourceOil.GetComponent<Resource>().Amount < b.CostsOil ? NegativeText : PositiveText;
                TxtCostsMaterial.color = nation.ResourceMaterial.GetComponent<Resource>().Amount < b.CostsMaterial ? NegativeText : PositiveText;
                TxtCostsMoney.color = nation.ResourceMoney.GetComponent<Resource>().Amount < b.CostsMoney ? NegativeText : PositiveText;
                TxtCostsManpower.color = nation.ResourceManpower.GetComponent<Resource>().Amount < b.CostsManpower ? NegativeText : PositiveText;
                TxtCostsIP.color = nation.ResourceIndustry.GetComponent<Resource>().Amount < b.CostsIndustryPerRound ? NegativeText : PositiveText;
            }
            TxtCostsRounds.color = PositiveText;
        }
    }

    /// <summary>
    /// Rebuilds the in-progress list from nation.Production.CurrentlyBuilding, one entry per queued
    /// object, then updates the heading with the count.
    /// </summary>
    public void UpdateCurrentlyBuilding()
    {
        //delete old ones
        foreach (Transform child in BuildingList.transform)
        {
            // Destroy only takes effect at the end of the frame, so the old children still count
            // towards childCount until then; Btn_Build_Click relies on this.
            Destroy(child.gameObject);
        }

        //create new ones
        GameObject go;
        foreach (GameObject b in nation.Production.CurrentlyBuilding)
        {
            go = Instantiate(PrefabBuildableIcon);
            go.transform.SetParent(BuildingList.transform);
            // SetParent keeps the world transform by default, which can change localScale, so the
            // scale is reset to 1.
            go.transform.localScale = Vector3.one;
            go.GetComponent<BuildableEntry>().LinkedBuildable = b.GetComponent<Buildable>();
            go.SetActive(true);
        }

        if (nation.Production.CurrentlyBuilding.Count > 0)
        {
            // Shows the count in the heading, so three queued items add (3); an empty queue shows
            // the bare heading.
            TxtBuilding.text = "目前建设 (" + nation.Production.CurrentlyBuilding.Count + ")";
        }
        else
        {
            TxtBuilding.text = "目前建设";
        }
    }

    /// <summary>
    /// Appends an option entry for each unlocked buildable division, then one for the ICBM prefab
    /// last if it is unlocked. BuildOptionList is not cleared here.
    /// </summary>
    public void UpdateBuildOptions()
    {
        //create new ones
        GameObject go;
        foreach (GameObject b in nation.Production.BuildableDivisions)
        {
            if (b.GetComponent<Buildable>().Locked == false)
            {
                go = Instantiate(PrefabBuildableIcon);
                go.transform.SetParent(BuildOptionList.transform);
                go.transform.localScale = Vector3.one;
                go.GetComponent<BuildableEntry>().LinkedBuildable = b.GetComponent<Buildable>();
                go.SetActive(true);
            }
        }
        if (nation.Production.PrefabICBM.GetComponent<Buildable>().Locked == false)
        {
            go = Instantiate(PrefabBuildableIcon);
            go.transform.SetParent(BuildOptionList.transform);
            go.transform.localScale = Vector3.one;
            go.GetComponent<BuildableEntry>().LinkedBuildable = nation.Production.PrefabICBM.GetComponent<Buildable>();
            go.SetActive(true);
        }
    }

    /// <summary>
    /// Returns the first selected entry, searching the option list before the in-progress list, or
    /// null when nothing is selected; BuildableEntry_Click keeps the selection to at most one.
    /// </summary>
    private BuildableEntry GetSelectedeEntry()
    {
        foreach (BuildableEntry e in BuildOptionList.GetComponentsInChildren<BuildableEntry>())
        {
            if (e.Selected == true)
            {
                return e;
            }
        }
        foreach (BuildableEntry e in BuildingList.GetComponentsInChildren<BuildableEntry>())
        {
            if (e.Selected == true)
            {
                return e;
            }
        }
        return null;
    }

    /// <summary>
    /// Acts on the selected entry in the mode shown on the button label. Starting rechecks
    /// CanAfford and routes buildables with a Division to BuildDivision and all others to
    /// BuildElse. The start and abort paths both refresh national resources and the nation panel.
    /// </summary>
    public void Btn_Build_Click()
    {
        BuildableEntry entry = GetSelectedeEntry();

        if (entry != null)
        {
            if (BuildButton.transform.Find("Text").GetComponent<Text>().text == "修建")
            {
                //start building

                if (nation.Production.CanAfford(entry.LinkedBuildable) == true)
                {
                    if (entry.LinkedBuildable.GetComponent<Division>() != null)
                    {
                        nation.Production.BuildDivision(entry.LinkedBuildable.GetComponent<Division>());
                    }
                    else
                    {
                        nation.Production.BuildElse(entry.LinkedBuildable);
                    }
                    UpdateCurrentlyBuilding();
                }

                Player.Instance.Controlling.UpdateNationalResources();
                Panel_Nation_Code.Instance.Show(Player.Instance.Controlling);

                // The detail texts are blanked after a start, but the option entry stays selected,
                // so the final UpdateBuildButton still shows a start or no-resources mode for it.
                ShowAttributes();
                ShowCosts(null);
            }
            else
            {
                //abort building
                nation.Production.AbortBuilding(entry.LinkedBuildable.gameObject);

                Player.Instance.Controlling.UpdateNationalResources();
                Panel_Nation_Code.Instance.Show(Player.Instance.Controlling);

                entry.Selected = false;
                Destroy(entry.gameObject);

                // Because Destroy is deferred, childCount still counts every old entry, and
                // UpdateCurrentlyBuilding appends the new ones after them. So index points at the
                // first rebuilt entry: with 3 old entries and 2 still queued, childCount becomes 5
                // and child 3 gets selected. If nothing was rebuilt, index is not below childCount
                // and nothing is selected.
                int index = BuildingList.transform.childCount;
                UpdateCurrentlyBuilding();
                if (BuildingList.transform.childCount > 0)
                {
                    if (index < BuildingList.transform.childCount)
                    {
                        BuildableEntry e = BuildingList.transform.GetChild(index).GetComponent<BuildableEntry>();
                        BuildableEntry_Click(e);
                    }                    
                }
            }
        }

        // Runs on every path, including no selection, so the button matches whatever is selected
        // now.
        UpdateBuildButton();
    }

    /// <summary>
    /// Queues up to four copies of the selected buildable and stops at the first unaffordable one.
    /// National resources are refreshed after each build, before the next CanAfford check.
    /// </summary>
    public void Btn_BuildMore_Click()
    {
        BuildableEntry entry = GetSelectedeEntry();

        if (entry != null)
        {
            for (int i = 0; i < 4; i++)
            {
                //start building
                if (nation.Production.CanAfford(entry.LinkedBuildable) == true)
                {
                    if (entry.LinkedBuildable.GetComponent<Division>() != null)
                    {
                        nation.Production.BuildDivision(entry.LinkedBuildable.GetComponent<Division>());
                    }
                    else
                    {
                        nation.Production.BuildElse(entry.LinkedBuildable);
                    }
                    UpdateCurrentlyBuilding();

                    Player.Instance.Controlling.UpdateNationalResources();
                }
                else
                {
                    break;
                }
            }

            // The nation panel and the details are refreshed once after the loop, then the button
            // is re-evaluated against the remaining resources.
            Panel_Nation_Code.Instance.Show(Player.Instance.Controlling);

            ShowAttributes();
            ShowCosts(null);

            UpdateBuildButton();
        }
    }

    /// <summary>
    /// Refreshes the map mode for the controlled nation, restores the main game UI and hides the
    /// control menu before PopupGeneral's Close.
    /// </summary>
    public void Close_Click()
    {
        WorldController.Instance.UpdateCurrentMapmode(Player.Instance.Controlling);

        Can_Game_UI_Code.Instance.gameObject.SetActive(true);
        Panel_Controlmenu.Instance.gameObject.SetActive(false);
        Close();
    }

    /// <summary>
    /// Shows the production help as a tooltip sized to 70% of the popup canvas width and 90% of its
    /// height.
    /// </summary>
    public void Help_Click()
    {
        RectTransform canvas = Can_Popups_Code.Instance.GetComponent<RectTransform>();

        string text = "生产菜单\n";
        text += "\n";
        text += "在这个菜单中，你可以建立所有类型的分部,";
        text += " 首先需要研究像坦克这样的部队.";
        text += "\n\n";
        text += "你所建造的每个部门每轮都要花费一定数量的行业积分。 所以你必须";
        text += "确保你在行业菜单的生产区域分配了足够的点数。";

        Can_Tooltips.Instance.CreateTooltip(text, canvas.rect.width * 0.7f, canvas.rect.height * 0.9f, -1, true, 1.0f);
    }
    
}
