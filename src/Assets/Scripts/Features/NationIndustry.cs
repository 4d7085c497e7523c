using UnityEngine;

/// <summary>
/// How a nation shares its industry points between army supplies and production.
/// </summary>
public class NationIndustry : MonoBehaviour
{
    public float GetNeededSuppliesIP()
    {
        throw new System.NotImplementedException("Industry (GetNeededSuppliesIP)");
    }

    public float GetNeededOilSuppliesIP()
    {
        throw new System.NotImplementedException("Industry (GetNeededOilSuppliesIP)");
    }

    public float GetNeededProductionIP()
    {
        throw new System.NotImplementedException("Industry (GetNeededProductionIP)");
    }

    public float GetPossibleSupplyIP()
    {
        throw new System.NotImplementedException("Industry (GetPossibleSupplyIP)");
    }

    public float GetPossibleOilSupplyIP()
    {
        throw new System.NotImplementedException("Industry (GetPossibleOilSupplyIP)");
    }

    public float GetRealSuppliesRatio()
    {
        throw new System.NotImplementedException("Industry (GetRealSuppliesRatio)");
    }

    public float GetRealSuppliesOilRatio()
    {
        throw new System.NotImplementedException("Industry (GetRealSuppliesOilRatio)");
    }
}
