/*
 * Shows one row per button, each holding an enhancement's level, queued builds and costs, and
 * enables the build button only when a level is free and affordable. Row i belongs to enhancement
 * i of the province, and a click queues that enhancement for the controlling player's nation, then
 * refreshes the nation panel and the rows.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds a level of one of the province's enhancements: civil structures, industry, material, fortress.
/// </summary>
public class PopupEnhancements : PopupGeneral
{
    public Text[] TxtTitles;
    public Text[] TxtCosts;
    public Button[] Buttons;

    private Province province;

    public void Show(Province province)
    {
        this.province = province;
        this.UpdateEntries();
    }

    private void UpdateEntries()
    {
        Nation nation = Player.Instance.Controlling;
        for (int i = 0; i < this.Buttons.Length; i++)
        {
            // Assumes the province has at least as many enhancements as there are buttons, in
            // matching order.
            ProvinceEnhancement enhancement = this.province.GetEnhancements()[i];
            Buildable buildable = enhancement.GetComponent<Buildable>();
            // Counts queued builds already tied to this enhancement, so a level cannot be ordered
            // twice.
            int queued = 0;
            foreach (GameObject building in nation.Production.CurrentlyBuilding)
            {
                if (building.GetComponent<Buildable>().LinkedEnhancement == enhancement)
                {
                    queued++;
                }
            }
            this.TxtTitles[i].text = enhancement.Title + " " + enhancement.Level + "/" + enhancement.MaxLevel + (queued > 0 ? " (+" + queued + " 建设中)" : string.Empty);
            this.TxtCosts[i].text = string.Format("金属 {0} 石油 {1} 材料 {2} 金钱 {3} 人力 {4} 工业/回合 {5} 回合 {6}", buildable.CostsMetal, buildable.CostsOil, buildable.CostsMaterial, buildable.CostsMoney, buildable.CostsManpower, buildable.CostsIndustryPerRound, buildable.RoundsToBuild);
            // Queued builds count toward the maximum; for example, level 2 plus 1 queued with a
            // maximum of 3 is full.
            bool full = enhancement.Level + queued >= enhancement.MaxLevel;
            bool affordable = nation.Production.CanAfford(buildable);
            this.Buttons[i].interactable = !full && affordable;
            this.Buttons[i].transform.Find("Text").GetComponent<Text>().text = full ? "最高等级" : affordable ? "修建" : "缺少资源";
        }
    }

    public void Build_Click(int index)
    {
        Nation nation = Player.Instance.Controlling;
        ProvinceEnhancement enhancement = this.province.GetEnhancements()[index];
        if (nation.Production.CanAfford(enhancement.GetComponent<Buildable>()))
        {
            nation.Production.BuildEnhancement(enhancement);
            nation.UpdateNationalResources();
            Panel_Nation_Code.Instance.Show(nation);
        }
        // Runs even when the nation cannot pay, so the labels show the current state.
        this.UpdateEntries();
    }

    public void Close_Click()
    {
        this.Close();
    }
}
