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
        throw new System.NotImplementedException("Market (CreateOffer)");
    }

    public void DeleteOffer(MarketOffer offer)
    {
        throw new System.NotImplementedException("Market (DeleteOffer)");
    }

    public List<MarketOffer> GetFiltered(Nation seller, Nation seller2)
    {
        throw new System.NotImplementedException("Market (GetFiltered)");
    }

    public List<MarketOffer> GetFilteredExcept(Nation seller, Nation seller2)
    {
        throw new System.NotImplementedException("Market (GetFilteredExcept)");
    }

    public List<MarketOffer> GetSimilarOffers(MarketOffer offer)
    {
        throw new System.NotImplementedException("Market (GetSimilarOffers)");
    }

    public bool CanBuy(MarketOffer offer, float amount, Nation buyer, bool checkBuyer, bool checkSeller)
    {
        throw new System.NotImplementedException("Market (CanBuy)");
    }

    public void LetBuy(MarketOffer offer, float amount, Nation buyer)
    {
        throw new System.NotImplementedException("Market (LetBuy)");
    }

    public void DoNextRound()
    {
        throw new System.NotImplementedException("Market (DoNextRound)");
    }
}
