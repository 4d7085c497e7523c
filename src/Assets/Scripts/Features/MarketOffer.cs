using UnityEngine;

public class MarketOffer : MonoBehaviour
{
    public Nation Seller;
    public Resource Offering;
    public Resource WannaHave;
    public float MaxUnits;
    public float CostsPerUnit;

    public int GetAgeInRounds()
    {
        throw new System.NotImplementedException("Market (GetAgeInRounds)");
    }
}
