/*
 * Fills the nation bar with the flag and one line for each of six resources, read from each
 * resource object's Resource component.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The player's nation: its flag and resources.
/// </summary>
public class Panel_Nation_Code : MonoBehaviour
{
    public static Panel_Nation_Code Instance;

    public Image Flag;
    public Text TxtMetal;
    public Text TxtOil;
    public Text TxtMaterial;
    public Text TxtMoney;
    public Text TxtManpower;
    public Text TxtIndustry;

    void Awake()
    {
        Instance = this;
    }

    public void Show(Nation nation)
    {
        nation.ShowFlag(this.Flag);
        ShowResource(this.TxtMetal, nation.ResourceMetal);
        ShowResource(this.TxtOil, nation.ResourceOil);
        ShowResource(this.TxtMaterial, nation.ResourceMaterial);
        ShowResource(this.TxtMoney, nation.ResourceMoney);
        ShowResource(this.TxtManpower, nation.ResourceManpower);
        ShowResource(this.TxtIndustry, nation.ResourceIndustry);
    }

    private static void ShowResource(Text text, GameObject resource)
    {
        Resource res = resource.GetComponent<Resource>();
        // One decimal with an explicit sign, for example "Metal 12.0 (+2.0)". A zero rate shows as
        // "+0.0", and a negative rate gets its minus from ToString.
        text.text = res.ResourceName + " " + res.Amount.ToString("0.0") + " (" + (res.ProductionPerRound >= 0 ? "+" : string.Empty) + res.ProductionPerRound.ToString("0.0") + ")";
    }
}
