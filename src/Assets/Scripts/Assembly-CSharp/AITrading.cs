using System;
using System.Collections.Generic;
using UnityEngine;

public class AITrading : AIAbstract
{
	public AITrading()
	{
	}

	public override void Init()
	{
		this.ToSell = new HashSet<Resource>();
		this.ToBuy = new HashSet<Resource>();
		this.ToBuyAmount = new Dictionary<Resource, float>();
		this.WannaHaves = new List<Resource>();
	}

	public override void DoNextRound()
	{
		base.DoNextRound();
		this.DetectImportantData();
		this.DeleteObsoleteOffers();
		this.Sell();
		this.Buy();
	}

	private void DetectImportantData()
	{
		this.ToSell.Clear();
		this.ToBuyCleared = false;
		this.ToBuyAmountCleared = false;
		this.AvgAmount = 0f;
		foreach (Resource resource in this.GetNation().GetTradableResources_Internal())
		{
			this.AvgAmount += resource.Amount;
		}
		this.AvgAmount /= (float)this.GetNation().GetTradableResources_Internal().Count;
		foreach (Resource resource2 in this.GetNation().GetTradableResources_Internal())
		{
			if (resource2.ProductionPerRound > 0f && resource2.Amount > 0f)
			{
				this.ToSell.Add(resource2);
			}
		}
		foreach (Resource resource3 in this.GetNation().GetTradableResources_Internal())
		{
			if (resource3.Amount < this.AvgAmount)
			{
				if (!this.ToBuyCleared)
				{
					this.ToBuy.Clear();
					this.ToBuyCleared = true;
				}
				this.ToBuy.Add(resource3);
				if (!this.ToBuyAmountCleared)
				{
					this.ToBuyAmount.Clear();
					this.ToBuyAmountCleared = true;
				}
				this.ToBuyAmount.Add(resource3, this.AvgAmount - resource3.Amount);
			}
		}
	}

	private void DeleteObsoleteOffers()
	{
		foreach (MarketOffer marketOffer in MarketController.Instance.GetFiltered(this.GetNation(), this.GetNation()))
		{
			if (!this.ToSell.Contains(marketOffer.Offering))
			{
				MarketController.Instance.DeleteOffer(marketOffer);
			}
		}
	}

	private void Sell()
	{
		foreach (Resource resource in this.ToSell)
		{
			Nation seller = this.GetNation();
			Resource offering = resource;
			float maxUnits = resource.ProductionPerRound * 0.25f;
			float costsPerUnit = 1f;
			this.WannaHaves.Clear();
			if (this.ToBuy.Count > 0)
			{
				this.WannaHaves.AddRange(this.ToBuy);
			}
			else
			{
				this.WannaHaves.AddRange(this.GetNation().GetTradableResources_Internal());
			}
			this.WannaHaves.Remove(resource);
			if (this.WannaHaves.Count > 0)
			{
				Resource wannaHave = this.WannaHaves[UnityEngine.Random.Range(0, this.WannaHaves.Count)];
				MarketOffer marketOffer = null;
				foreach (MarketOffer marketOffer2 in MarketController.Instance.Offers)
				{
					if (!(marketOffer2.Seller != seller) && marketOffer2.Offering.ResourceName == offering.ResourceName && marketOffer2.CostsPerUnit == costsPerUnit)
					{
						marketOffer = marketOffer2;
						marketOffer2.MaxUnits = maxUnits;
						if (marketOffer2.GetAgeInRounds() >= 5)
						{
							marketOffer2.WannaHave = wannaHave;
						}
						break;
					}
				}
				if (marketOffer == null)
				{
					MarketOffer marketOffer3 = MarketController.Instance.CreateOffer();
					marketOffer3.Seller = seller;
					marketOffer3.Offering = offering;
					marketOffer3.MaxUnits = maxUnits;
					marketOffer3.CostsPerUnit = costsPerUnit;
					marketOffer3.WannaHave = wannaHave;
				}
			}
		}
	}

	public void Buy()
	{
		List<MarketOffer> list = null;
		if (this.ToBuy.Count > 0 && this.ToSell.Count > 0)
		{
			foreach (MarketOffer marketOffer in MarketController.Instance.GetFilteredExcept(this.GetNation(), this.GetNation()))
			{
				Resource resourceByName = this.GetNation().GetResourceByName(marketOffer.WannaHave.ResourceName);
				Resource resourceByName2 = this.GetNation().GetResourceByName(marketOffer.Offering.ResourceName);
				if (this.ToBuy.Contains(resourceByName2) && this.ToBuyAmount[resourceByName2] > 0f && this.ToSell.Contains(resourceByName))
				{
					if (list == null)
					{
						list = new List<MarketOffer>();
					}
					list.Add(marketOffer);
				}
			}
			if (list != null)
			{
				while (list.Count > 0)
				{
					MarketOffer marketOffer2 = list[UnityEngine.Random.Range(0, list.Count)];
					Resource resourceByName3 = this.GetNation().GetResourceByName(marketOffer2.Offering.ResourceName);
					float num = Mathf.Clamp(this.AvgAmount - resourceByName3.Amount, 0f, marketOffer2.MaxUnits);
					if (num > 0f && this.ToBuyAmount.ContainsKey(resourceByName3) && this.ToBuyAmount[resourceByName3] > 0f && this.ToBuy.Contains(resourceByName3))
					{
						marketOffer2.Seller.UpdateNationalResourceAmount(marketOffer2.Offering.ResourceName);
						if (MarketController.Instance.CanBuy(marketOffer2, num, this.GetNation(), true, true))
						{
							MarketController.Instance.LetBuy(marketOffer2, num, this.GetNation());
							this.ToBuyAmount[resourceByName3] -= num;
							if (this.ToBuyAmount[resourceByName3] <= 0f)
							{
								this.ToBuyAmount.Remove(resourceByName3);
								this.ToBuy.Remove(resourceByName3);
							}
							if (marketOffer2.Seller == Player.Instance.Controlling)
							{
								string str = "We sold " + num.ToString("0.00") + " " + marketOffer2.Offering.ResourceName + "\n";
								string message = str;
								message = message + "for " + num.ToString("0.00") + " " + marketOffer2.WannaHave.ResourceName;
								WorldController.Instance.CreateInfoMessage(message, false, true, new Nation[]
								{
									this.GetNation()
								});
							}
						}
					}
					list.Remove(marketOffer2);
					if (list.Count == 0)
					{
						break;
					}
				}
			}
		}
	}

	private float AvgAmount;

	private HashSet<Resource> ToSell;

	private HashSet<Resource> ToBuy;

	private Dictionary<Resource, float> ToBuyAmount;

	private bool ToSellCleared;

	private bool ToBuyCleared;

	private bool ToBuyAmountCleared;

	private List<Resource> WannaHaves;
}
