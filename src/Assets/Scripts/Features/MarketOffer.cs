/*
 * Up to MaxUnits of Offering for sale at CostsPerUnit of WannaHave each.
 */
using UnityEngine;

public class MarketOffer : MonoBehaviour
{
    public Nation Seller;
    public Resource Offering;
    public Resource WannaHave;
    public float MaxUnits;
    public float CostsPerUnit;
    public int Age;

    public int GetAgeInRounds()
    {
        return this.Age;
    }
}
