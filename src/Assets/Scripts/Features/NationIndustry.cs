using UnityEngine;

/// <summary>
/// How a nation shares its industry points between army supplies and production.
/// </summary>
public class NationIndustry : MonoBehaviour
{
    /// <summary>
    /// The share of the industry points that goes to the army's supplies (oil supplies included); the rest goes to production.
    /// </summary>
    public float SuppliesShare;

    private Nation GetNation()
    {
        return this.transform.parent.GetComponent<Nation>();
    }

    private float GetNeeded(bool onlyOil)
    {
        Nation nation = this.GetNation();
        float needed = 0;
        foreach (Division division in WorldController.Instance.GetDivisionsOf(nation))
        {
            if (division.UsesOil || !onlyOil)
            {
                needed += division.SupplyUsage;
            }
        }
        return needed * (1 - nation.Research.GetBonus<TechSupplySystem>());
    }

    public float GetNeededSuppliesIP()
    {
        return this.GetNeeded(false);
    }

    public float GetNeededOilSuppliesIP()
    {
        return this.GetNeeded(true);
    }

    public float GetNeededProductionIP()
    {
        float needed = 0;
        foreach (GameObject building in this.GetNation().Production.CurrentlyBuilding)
        {
            needed += building.GetComponent<Buildable>().CostsIndustryPerRound;
        }
        return needed;
    }

    public float GetPossibleSupplyIP()
    {
        return this.GetNation().ResourceIndustry.GetComponent<Resource>().Amount;
    }

    /// <summary>
    /// Oil supplies cost oil, one unit per industry point.
    /// </summary>
    public float GetPossibleOilSupplyIP()
    {
        return Mathf.Clamp(this.GetNation().ResourceOil.GetComponent<Resource>().Amount, 0, this.GetPossibleSupplyIP());
    }

    public float GetSuppliesIP()
    {
        return this.GetPossibleSupplyIP() * this.SuppliesShare;
    }

    /// <summary>
    /// The part of the supplies that goes to the divisions that use oil, as far as the oil lasts.
    /// </summary>
    public float GetOilSuppliesIP()
    {
        return Mathf.Clamp(this.GetNeededOilSuppliesIP(), 0, System.Math.Min(this.GetSuppliesIP(), this.GetPossibleOilSupplyIP()));
    }

    public float GetProductionIP()
    {
        return this.GetPossibleSupplyIP() - this.GetSuppliesIP();
    }

    public float GetRealSuppliesRatio()
    {
        float needed = this.GetNeededSuppliesIP();
        return needed > 0 ? this.GetSuppliesIP() / needed : 1;
    }

    public float GetRealSuppliesOilRatio()
    {
        float needed = this.GetNeededOilSuppliesIP();
        return needed > 0 ? this.GetOilSuppliesIP() / needed : 1;
    }
}
