/*
 * Runs a nation's market trading each round. DetectImportantData decides which resources to sell,
 * which to buy and how much. Then stale offers are deleted, sell offers are created or updated,
 * and other nations' offers are bought. Later steps read ToSell, ToBuy, ToBuyAmount and AvgAmount,
 * so the detection step must run first.
 */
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

	/// <summary>
	/// A resource is sellable when both its production and its stock are positive. A buy need is
	/// any stock below the mean tradable amount. Example: amounts of 10, 20 and 60 average 30, so
	/// the first two are wanted with shortfalls of 20 and 10.
	/// </summary>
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
		foreach (Resource resource in this.GetNation().GetTradableResources_Internal())
		{
			if (resource.ProductionPerRound > 0f && resource.Amount > 0f)
			{
				this.ToSell.Add(resource);
			}
		}
		foreach (Resource resource in this.GetNation().GetTradableResources_Internal())
		{
			if (resource.Amount < this.AvgAmount)
			{
				// The buy sets are only cleared once some resource is below the mean, so when none
				// is, last round's entries remain.
				if (!this.ToBuyCleared)
				{
					this.ToBuy.Clear();
					this.ToBuyCleared = true;
				}
				this.ToBuy.Add(resource);
				if (!this.ToBuyAmountCleared)
				{
					this.ToBuyAmount.Clear();
					this.ToBuyAmountCleared = true;
				}
				this.ToBuyAmount.Add(resource, this.AvgAmount - resource.Amount);
			}
		}
	}

	/// <summary>
	/// Deletes each offer returned by GetFiltered for this nation whose offered resource is no
	/// longer in ToSell.
	/// </summary>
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

	/// <summary>
	/// Offers a quarter of each sellable resource's per-round production at price 1. It asks for a
	/// random wanted resource other than the one offered, or for any tradable resource when nothing
	/// is wanted.
	/// </summary>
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
				MarketOffer existingOffer = null;
				foreach (MarketOffer offer in MarketController.Instance.Offers)
				{
					// An existing offer from this seller for the same resource and price is
					// reused. Its amount is refreshed, but its wanted resource only changes once
					// the offer is 5 rounds old.
					if (offer.Seller == seller && offer.Offering.ResourceName == offering.ResourceName && offer.CostsPerUnit == costsPerUnit)
					{
						existingOffer = offer;
						offer.MaxUnits = maxUnits;
						if (offer.GetAgeInRounds() >= 5)
						{
							offer.WannaHave = wannaHave;
						}
						break;
					}
				}
				if (existingOffer == null)
				{
					MarketOffer newOffer = MarketController.Instance.CreateOffer();
					newOffer.Seller = seller;
					newOffer.Offering = offering;
					newOffer.MaxUnits = maxUnits;
					newOffer.CostsPerUnit = costsPerUnit;
					newOffer.WannaHave = wannaHave;
				}
			}
		}
	}

	/// <summary>
	/// Buys only when something is wanted and something can pay for it. Candidate offers sell a
	/// wanted resource and ask for one this nation sells. Resources are resolved by name to this
	/// nation's own objects, which key the sets.
	/// </summary>
	public void Buy()
	{
		List<MarketOffer> candidates = null;
		if (this.ToBuy.Count > 0 && this.ToSell.Count > 0)
		{
			foreach (MarketOffer offer in MarketController.Instance.GetFilteredExcept(this.GetNation(), this.GetNation()))
			{
				Resource payment = this.GetNation().GetResourceByName(offer.WannaHave.ResourceName);
				Resource offered = this.GetNation().GetResourceByName(offer.Offering.ResourceName);
				if (this.ToBuy.Contains(offered) && this.ToBuyAmount[offered] > 0f && this.ToSell.Contains(payment))
				{
					if (candidates == null)
					{
						candidates = new List<MarketOffer>();
					}
					candidates.Add(offer);
				}
			}
			if (candidates != null)
			{
				// Each candidate is tried once, in random order. The amount is the live gap to
				// AvgAmount, capped by the offer: an average of 30, a stock of 12 and MaxUnits of
				// 10 buy 10.
				while (candidates.Count > 0)
				{
					MarketOffer offer = candidates[UnityEngine.Random.Range(0, candidates.Count)];
					Resource offered = this.GetNation().GetResourceByName(offer.Offering.ResourceName);
					float amount = Mathf.Clamp(this.AvgAmount - offered.Amount, 0f, offer.MaxUnits);
					if (amount > 0f && this.ToBuyAmount.ContainsKey(offered) && this.ToBuyAmount[offered] > 0f && this.ToBuy.Contains(offered))
					{
						offer.Seller.UpdateNationalResourceAmount(offer.Offering.ResourceName);
						if (MarketController.Instance.CanBuy(offer, amount, this.GetNation(), true, true))
						{
							MarketController.Instance.LetBuy(offer, amount, this.GetNation());
							this.ToBuyAmount[offered] -= amount;
							// A need that is met drops out of ToBuy, so later offers for that
							// resource are skipped.
							if (this.ToBuyAmount[offered] <= 0f)
							{
								this.ToBuyAmount.Remove(offered);
								this.ToBuy.Remove(offered);
							}
							// A sale by the player's nation triggers an info message.
							if (offer.Seller == Player.Instance.Controlling)
							{
								string message = "We sold " + amount.ToString("0.00") + " " + offer.Offering.ResourceName + "\n";
								message = message + "for " + amount.ToString("0.00") + " " + offer.WannaHave.ResourceName;
								WorldController.Instance.CreateInfoMessage(message, false, true, new Nation[]
								{
									this.GetNation()
								});
							}
						}
					}
					candidates.Remove(offer);
					if (candidates.Count == 0)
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

	/// <summary>
	/// Scratch list that Sell reuses for each resource.
	/// </summary>
	private List<Resource> WannaHaves;
}
