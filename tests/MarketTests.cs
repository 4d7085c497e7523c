/*
 * Exercises the resource market: offers made through the market UI in a running game, and offer
 * lookups, purchase checks and buying against a bare MarketController. MakeNation builds a minimal
 * nation with only diplomacy and the four trade resources. SellMetal registers an offer of the
 * seller's metal for money through CreateOffer. NewMarket clears the scene first, so each of those
 * tests starts with one empty market.
 */
using UnityEngine;
using Xunit;

public class MarketTests
{
    private static Nation MakeNation(float metal, float money)
    {
        // Only the parts the market reads are set up; manpower and industry stay unset.
        Nation nation = new GameObject("Nation", typeof(Nation), typeof(NationDiplomacy)).GetComponent<Nation>();
        nation.Diplomacy = nation.GetComponent<NationDiplomacy>();
        nation.ResourceMetal = MainScene.MakeResource("Metal", nation.transform, "金属").gameObject;
        nation.ResourceOil = MainScene.MakeResource("Oil", nation.transform, "石油").gameObject;
        nation.ResourceMaterial = MainScene.MakeResource("Material", nation.transform, "材料").gameObject;
        nation.ResourceMoney = MainScene.MakeResource("Money", nation.transform, "金钱").gameObject;
        Metal(nation).Amount = metal;
        Money(nation).Amount = money;
        return nation;
    }

    private static Resource Metal(Nation nation)
    {
        return nation.ResourceMetal.GetComponent<Resource>();
    }

    private static Resource Money(Nation nation)
    {
        return nation.ResourceMoney.GetComponent<Resource>();
    }

    /// <summary>
    /// An offer as AITrading makes one: the seller's metal for money.
    /// </summary>
    private static MarketOffer SellMetal(Nation seller, float units, float costsPerUnit = 1f)
    {
        // The created offer is already listed in the market's Offers, so the fields set below
        // change the listed offer.
        MarketOffer offer = MarketController.Instance.CreateOffer();
        offer.Seller = seller;
        offer.Offering = Metal(seller);
        offer.WannaHave = Money(seller);
        offer.MaxUnits = units;
        offer.CostsPerUnit = costsPerUnit;
        return offer;
    }

    private static MarketController NewMarket()
    {
        // Clearing the scene first lets MarketController.Instance, which SellMetal uses, refer to
        // the market created here.
        Engine.ClearScene();
        return new GameObject("Market", typeof(MarketController)).GetComponent<MarketController>();
    }

    [Fact]
    public void PlayerCreatesEditsDeletesAndBuysOffers()
    {
        HostConsole host = Play.NewRandomGame();
        Nation player = Player.Instance.Controlling;
        Nation ai = WorldController.Instance.Nations.Find(n => n != player);
        Metal(ai).Amount = 10;
        Metal(player).Amount = 0;
        Money(player).Amount = 5;
        MarketOffer aiOffer = SellMetal(ai, 4); // as AITrading.Sell makes them
        host.Execute("click BtnMenu");
        host.Execute("click BtnMarket");

        // An empty amount creates no offer. A second metal offer at the same price is merged into
        // the first, 5 + 2 = 7 units.
        host.Execute("click BtnNewOffer");
        host.Execute("type InputAmountToSell ");
        host.Execute("click BtnCreate"); // no amount: no offer
        Assert.Equal(new[] { aiOffer }, MarketController.Instance.Offers);
        host.Execute("type InputAmountToSell 5");
        host.Execute("click BtnCreate");
        host.Execute("click BtnNewOffer"); // the same again: merged into the first
        host.Execute("type InputAmountToSell 2");
        Assert.Contains("OfferEntry(Clone)] 出售 7.00 金属, 价格: 1.00 金钱/单位", host.Execute("click BtnCreate"));
        Assert.Single(MarketController.Instance.GetFiltered(player, player));
        // Editing the player's entry and switching the first toggle turns it into a 3-unit oil
        // offer; deleting it leaves only the AI offer.
        Assert.Contains("编辑报价", host.Execute("click OfferEntry(Clone)#2"));
        host.Execute("click ToggleSell1");
        host.Execute("type InputAmountToSell 3");
        Assert.Contains("出售 3.00 石油, 价格: 1.00 金钱/单位", host.Execute("click BtnCreate"));
        host.Execute("click OfferEntry(Clone)#2");
        host.Execute("click BtnDelete");
        Assert.Equal(new[] { aiOffer }, MarketController.Instance.Offers);

        // An empty amount buys nothing. Buying 3 at 1 money each gives the player 3 metal and
        // leaves 5 - 3 = 2 money, the AI 10 - 3 = 7 metal and the offer 4 - 3 = 1 unit.
        host.Execute("click OfferEntry(Clone)");
        host.Execute("type InputBuy");
        host.Execute("click BtnBuy");
        Assert.Contains("ImgSelling: <金属", host.Execute("click OfferEntry(Clone)"));
        host.Execute("type InputBuy 3");
        Assert.Contains("金属 3.0", host.Execute("click BtnBuy"));
        Assert.Equal(new float[] { 3, 2, 7, 1 }, new[] { Metal(player).Amount, Money(player).Amount, Metal(ai).Amount, aiOffer.MaxUnits });

        // With 0.5 money the last unit, costing 1, cannot be paid, so buying all fails and the
        // offer keeps its unit.
        Money(player).Amount = 0.5f;
        host.Execute("click OfferEntry(Clone)");
        Assert.Contains("你的国家没有足够的资源来进行这项交易.", host.Execute("click BtnBuyAll"));
        Assert.Equal(1, aiOffer.MaxUnits);
        Assert.Empty(Engine.LoggedExceptions);
    }

    [Fact]
    public void SimilarOffersAreTheSellersOthersForTheSameResources()
    {
        MarketController market = NewMarket();
        Nation a = MakeNation(10, 0);
        Nation b = MakeNation(10, 0);
        MarketOffer first = SellMetal(a, 1);
        MarketOffer second = SellMetal(a, 2);
        MarketOffer other = SellMetal(b, 3);
        // This fourth offer asks for oil, so it is not similar to first. Deleting every offer
        // GetFiltered(a, a) returns leaves only b's, so that includes this one too.
        SellMetal(a, 4).WannaHave = a.ResourceOil.GetComponent<Resource>();

        Assert.Equal(new[] { second }, market.GetSimilarOffers(first));
        Assert.Equal(new[] { other }, market.GetFilteredExcept(a, a));
        foreach (MarketOffer offer in market.GetFiltered(a, a))
        {
            market.DeleteOffer(offer);
        }
        Assert.Equal(new[] { other }, market.Offers);
    }

    [Fact]
    public void PurchaseNeedsPaymentDeliveryAndNoEmbargo()
    {
        MarketController market = NewMarket();
        Nation seller = MakeNation(5, 0);
        Nation buyer = MakeNation(0, 10);
        MarketOffer offer = SellMetal(seller, 8, 2);

        // The seller has 5 metal and lists 8 at 2 each, and the buyer has 10 money. 5 units pass
        // both checks, and 6 fails with the third flag set since 12 > 10. With 100 money, 6 fails
        // again with the fourth flag set since 6 > 5 metal.
        Assert.True(market.CanBuy(offer, 5, buyer, true, true));
        Assert.False(market.CanBuy(offer, 6, buyer, true, false));
        Assert.True(market.CanBuy(offer, 6, buyer, false, false));
        Money(buyer).Amount = 100;
        Assert.False(market.CanBuy(offer, 6, buyer, true, true));

        // An embargo listing both nations in the buyer's current contracts blocks even one unit.
        ContractTradeEmbargo embargo = new GameObject("Embargo", typeof(ContractTradeEmbargo)).GetComponent<ContractTradeEmbargo>();
        embargo.Members.AddRange(new[] { buyer, seller });
        buyer.Diplomacy.GetCurrentContracts_Internal().Add(embargo);
        Assert.False(market.CanBuy(offer, 1, buyer, true, true));
    }

    [Fact]
    public void BuyingAllPaysThePriceAndRemovesTheOffer()
    {
        MarketController market = NewMarket();
        Nation seller = MakeNation(10, 0);
        Nation buyer = MakeNation(0, 10);
        MarketOffer offer = SellMetal(seller, 4, 2);
        // A zero-unit offer and an offer whose seller was destroyed are gone after the next round,
        // leaving only the real offer.
        SellMetal(seller, 0);
        Object.DestroyImmediate(SellMetal(MakeNation(1, 0), 1).Seller.gameObject);

        // After buying 1 and one round, the offer is 1 round old with 3 units. Buying the last 3
        // at 2 each leaves the seller 10 - 4 = 6 metal and 8 money, and the buyer 10 - 8 = 2 money
        // and 4 metal, and removes the emptied offer.
        market.LetBuy(offer, 1, buyer);
        market.DoNextRound();
        Assert.Equal(new[] { offer }, market.Offers);
        Assert.Equal(new float[] { 1, 3 }, new float[] { offer.GetAgeInRounds(), offer.MaxUnits });
        market.LetBuy(offer, 3, buyer);
        Assert.Equal(new float[] { 6, 2, 4, 8 }, new[] { Metal(seller).Amount, Money(buyer).Amount, Metal(buyer).Amount, Money(seller).Amount });
        Assert.Empty(market.Offers);
    }
}
