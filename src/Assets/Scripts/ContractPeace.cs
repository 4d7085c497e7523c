public class ContractPeace : ContractGeneral
{
    public bool WhitePeace;
    public bool Annexation;
    public int ClaimedProvinces;
    public float TakeResourcesPercent;

    public string GetConditions()
    {
        throw new System.NotImplementedException("Diplomacy (ContractPeace.GetConditions)");
    }
}
