using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The clicked province, in the side menu.
/// </summary>
public class Panel_Province_Code : MonoBehaviour
{
    public static Panel_Province_Code Instance;

    public Image Flag;
    public Text TxtTerrain;
    public Text TxtResources;
    public Button BtnBuild;

    private Province province;

    void Awake()
    {
        Instance = this;
        this.gameObject.SetActive(false);
    }

    /// <summary>
    /// The province is gone with its world (back to the main menu): the panel stays empty until the next click.
    /// </summary>
    void Update()
    {
        if (this.province == null)
        {
            this.gameObject.SetActive(false);
        }
    }

    public void Show(Province province)
    {
        this.province = province;
        this.UpdateData();
    }

    /// <summary>
    /// The owner's flag, the terrain, what the province produces and its enhancement levels; the player may build on
    /// a province that he owns and controls.
    /// </summary>
    public void UpdateData()
    {
        if (this.province == null)
        {
            return;
        }
        Nation owner = this.province.OwnedBy;
        this.Flag.gameObject.SetActive(owner != null);
        if (owner != null)
        {
            owner.ShowFlag(this.Flag);
        }
        this.TxtTerrain.text = this.province.Terrain.Name;
        string text = string.Empty;
        foreach (Resource res in this.province.AllResources)
        {
            if (!res.CS && !res.Industry && res.ProductionPerRound > 0)
            {
                text += res.ResourceName + " +" + res.ProductionPerRound.ToString("0.0") + "\n";
            }
        }
        foreach (ProvinceEnhancement enhancement in this.province.GetEnhancements())
        {
            text += enhancement.Title + " " + enhancement.Level + "/" + enhancement.MaxLevel + "\n";
        }
        this.TxtResources.text = text.TrimEnd();
        this.BtnBuild.gameObject.SetActive(owner != null && owner == Player.Instance.Controlling && this.province.ControlledBy == owner);
    }

    public void Build_Click()
    {
        Can_Popups_Code.CreatePopupEnhancements(this.province);
    }
}
