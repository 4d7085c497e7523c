/*
 * Lets the player set the supplies share with a slider and shows the resulting industry points for
 * supplies, oil supplies and production against what each needs. Every change writes straight into
 * the nation's NationIndustry and redraws the texts, and closing refreshes the nation's resources
 * and panel.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shares the nation's industry points between the army's supplies and production, and shows what each needs.
/// </summary>
public class PopupIndustry : PopupGeneral
{
    public Slider SliderSupplies;
    public Text TxtShare;
    public Text TxtIndustry;
    public Text TxtSupplies;
    public Text TxtOilSupplies;
    public Text TxtProduction;

    private Nation nation;

    public void Show(Nation nation)
    {
        this.nation = nation;
        this.SliderSupplies.value = nation.Industry.SuppliesShare;
        this.UpdateTexts();
    }

    public void SliderSupplies_Changed(float value)
    {
        this.nation.Industry.SuppliesShare = value;
        this.UpdateTexts();
    }

    private void UpdateTexts()
    {
        NationIndustry industry = this.nation.Industry;
        // Production gets the remainder; for example, a share of 0.25 shows 25% supplies and 75%
        // production.
        this.TxtShare.text = "补给: " + (industry.SuppliesShare * 100).ToString("0") + "%  生产: " + ((1 - industry.SuppliesShare) * 100).ToString("0") + "%";
        this.TxtIndustry.text = "工业点数: " + industry.GetPossibleSupplyIP().ToString("0.0");
        // The ratio is clamped for display, so a surplus of supplies still shows 100%.
        this.TxtSupplies.text = "军队补给: " + industry.GetSuppliesIP().ToString("0.0") + " / 需要 " + industry.GetNeededSuppliesIP().ToString("0.0") + " (" + (Mathf.Clamp01(industry.GetRealSuppliesRatio()) * 100).ToString("0") + "%)";
        this.TxtOilSupplies.text = "石油补给: " + industry.GetOilSuppliesIP().ToString("0.0") + " / 需要 " + industry.GetNeededOilSuppliesIP().ToString("0.0") + " (" + (Mathf.Clamp01(industry.GetRealSuppliesOilRatio()) * 100).ToString("0") + "%)";
        this.TxtProduction.text = "生产: " + industry.GetProductionIP().ToString("0.0") + " / 需要 " + industry.GetNeededProductionIP().ToString("0.0");
    }

    public void Close_Click()
    {
        this.nation.UpdateNationalResources();
        Panel_Nation_Code.Instance.Show(this.nation);
        // Also hides the control menu before this popup closes.
        Panel_Controlmenu.Instance.gameObject.SetActive(false);
        this.Close();
    }
}
