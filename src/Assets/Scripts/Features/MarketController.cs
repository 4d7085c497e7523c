using System.Collections.Generic;
using UnityEngine;

public class MarketController : MonoBehaviour
{
    public static MarketController Instance;

    public List<MarketOffer> Offers = new List<MarketOffer>();

    void Awake()
    {
        Instance = this;
        this.Offers = new List<MarketOffer>();
    }

    public MarketOffer CreateOffer()
    {
        MarketOffer offer = new GameObject("MarketOffer", typeof(MarketOffer)).GetComponent<MarketOffer>();
        offer.transform.SetParent(this.transform);
        this.Offers.Add(offer);
        return offer;
    }

    public void DeleteOffer(MarketOffer offer)
    {
        this.Offers.Remove(offer);
        Destroy(offer.gameObject);
    }

    /// <summary>
    /// The offers of the two sellers (a copy, so the caller may delete while it loops).
    /// </summary>
    public List<MarketOffer> GetFiltered(Nation seller, Nation seller2)
    {
        return this.Offers.FindAll(o => o.Seller == seller || o.Seller == seller2);
    }

    /// <summary>
    /// The offers of all other sellers (a copy).
    /// </summary>
    public List<MarketOffer> GetFilteredExcept(Nation seller, Nation seller2)
    {
        return this.Offers.FindAll(o => o.Seller != seller && o.Seller != seller2);
    }

    /// <summary>
    /// The other offers of the same seller that sell the same resource for the same resource.
    /// </summary>
    public List<MarketOffer> GetSimilarOffers(MarketOffer offer)
    {
        return this.Offers.FindAll(o => o != offer && o.Seller == offer.Seller && o.Offering == offer.Offering && o.WannaHave == offer.WannaHave);
    }

    /// <summary>
    /// Whether the buyer can pay amount units (checkBuyer) and the seller can deliver them (checkSeller); never under a trade embargo.
    /// </summary>
    public bool CanBuy(MarketOffer offer, float amount, Nation buyer, bool checkBuyer, bool checkSeller)
    {
        if (buyer.Diplomacy.HasActive<ContractTradeEmbargo>(buyer, offer.Seller))
        {
            return false;
        }
        if (checkBuyer && buyer.GetResourceByName(offer.WannaHave.ResourceName).Amount < amount * offer.CostsPerUnit)
        {
            return false;
        }
        return !checkSeller || offer.Seller.GetResourceByName(offer.Offering.ResourceName).Amount >= amount;
    }

    /// <summary>
    /// The buyer gets amount units of what is offered and pays amount * CostsPerUnit of what the seller wants; an emptied offer goes.
    /// </summary>
    public void LetBuy(MarketOffer offer, float amount, Nation buyer)
    {
        float price = amount * offer.CostsPerUnit;
        buyer.GetResourceByName(offer.WannaHave.ResourceName).Amount -= price;
        offer.Seller.GetResourceByName(offer.WannaHave.ResourceName).Amount += price;
        offer.Seller.GetResourceByName(offer.Offering.ResourceName).Amount -= amount;
        buyer.GetResourceByName(offer.Offering.ResourceName).Amount += amount;
        offer.MaxUnits -= amount;
        if (offer.MaxUnits <= 0)
        {
            this.DeleteOffer(offer);
        }
    }

    public void DoNextRound()
    {
        foreach (MarketOffer offer in new List<MarketOffer>(this.Offers))
        {
            offer.Age++;
            if (offer.MaxUnits <= 0 || offer.Seller == null)
            {
                this.DeleteOffer(offer);
            }
        }
    }
}
