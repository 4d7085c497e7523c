/*
 * Creates, edits or deletes a market offer for a nation. Show switches the captions and the delete
 * button between create and edit mode, and in edit mode it preselects the toggles that match the
 * offer's resources. Create_Click parses the amount, adopts an existing similar offer when
 * MarketController reports one, and fills in the seller, the amount, a unit price of 1 and the
 * resources chosen by the toggle labels. If a similar offer still exists afterwards, it merges
 * into that offer before refreshing the market popup.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PopupOfferCreate : PopupGeneral
{
	private Nation nation;

	private MarketOffer offer;

	public ToggleGroup TogglesSell;

	public ToggleGroup TogglesPrice;

	public List<Toggle> TogglesSellList;

	public List<Toggle> TogglesPriceList;

	public InputField InputAmountToSell;

	public Text BtnCreateCaption;

	public Text WindowCaption;

	public Button ButtonDelete;

	private void Awake()
	{
	}

	public override void Update()
	{
		if (InputAmountToSell.isFocused)
		{
			InputAmountToSell.text = InputAmountToSell.text.Replace("-", string.Empty);
		}
	}

	public void Show(Nation nation, MarketOffer offer = null)
	{
		this.nation = nation;
		this.offer = offer;
		WindowCaption.text = "创建报价";
		BtnCreateCaption.text = "创建";
		ButtonDelete.gameObject.SetActive(value: false);
		if ((bool)offer)
		{
			WindowCaption.text = "编辑报价";
			BtnCreateCaption.text = "更新";
			foreach (Toggle toggle in TogglesSellList)
			{
				// Toggles are matched by the text of their "Label" child. A material resource also
				// matches the toggle labelled 材料; the first match wins.
				if (toggle.transform.Find("Label").GetComponent<Text>().text == offer.Offering.ResourceName)
				{
					toggle.isOn = true;
					break;
				}
				if (toggle.transform.Find("Label").GetComponent<Text>().text == "材料" && offer.Offering.Material)
				{
					toggle.isOn = true;
					break;
				}
			}
			foreach (Toggle togglePrice in TogglesPriceList)
			{
				if (togglePrice.transform.Find("Label").GetComponent<Text>().text == offer.WannaHave.ResourceName)
				{
					togglePrice.isOn = true;
					break;
				}
				if (togglePrice.transform.Find("Label").GetComponent<Text>().text == "材料" && offer.WannaHave.Material)
				{
					togglePrice.isOn = true;
					break;
				}
			}
			InputAmountToSell.text = offer.MaxUnits.ToString("0.00");
			ButtonDelete.gameObject.SetActive(value: true);
		}
	}

	/// <summary>
	/// Walks the hierarchy under start depth-first and turns off overrideSorting on every Canvas it
	/// finds.
	/// </summary>
	private void DebugDropdowns(GameObject start)
	{
		foreach (Transform child in start.transform)
		{
			Canvas canvas = child.GetComponent<Canvas>();
			if ((bool)canvas && canvas.overrideSorting)
			{
				canvas.overrideSorting = false;
			}
			DebugDropdowns(child.gameObject);
		}
	}

	public void Delete_Click()
	{
		MarketController.Instance.DeleteOffer(offer);
		PopupMarket.Instance.Show(nation);
		Close();
	}

	public void Cancel_Click()
	{
		Close();
	}

	public void Create_Click()
	{
		// Input that is not a number leaves the popup open and changes nothing.
		if (!float.TryParse(InputAmountToSell.text, out float amount))
		{
			return;
		}
		if (offer == null)
		{
			// A new offer is created only when the popup was not opened on an existing one.
			offer = MarketController.Instance.CreateOffer();
		}
		List<MarketOffer> similarOffers = MarketController.Instance.GetSimilarOffers(offer);
		// When a similar offer already exists, the current one is deleted and the similar offer is
		// edited instead.
		if (similarOffers.Count > 0)
		{
			MarketController.Instance.DeleteOffer(offer);
			offer = similarOffers[0];
		}
		offer.Seller = nation;
		offer.MaxUnits = amount;
		// The price per unit is always reset to 1, including when editing.
		offer.CostsPerUnit = 1f;
		// Each active toggle is mapped by its label text to the nation's matching resource; a
		// label that matches nothing leaves Offering unchanged.
		foreach (Toggle toggle in TogglesSell.ActiveToggles())
		{
			if (!toggle.isOn)
			{
				continue;
			}
			if (toggle.transform.Find("Label").GetComponent<Text>().text == "金属")
			{
				offer.Offering = nation.ResourceMetal.GetComponent<Resource>();
			}
			if (toggle.transform.Find("Label").GetComponent<Text>().text == "石油")
			{
				offer.Offering = nation.ResourceOil.GetComponent<Resource>();
			}
			if (toggle.transform.Find("Label").GetComponent<Text>().text == "材料")
			{
				offer.Offering = nation.ResourceMaterial.GetComponent<Resource>();
			}
			if (toggle.transform.Find("Label").GetComponent<Text>().text == "金钱")
			{
				offer.Offering = nation.ResourceMoney.GetComponent<Resource>();
			}
		}
		foreach (Toggle togglePrice in TogglesPrice.ActiveToggles())
		{
			if (!togglePrice.isOn)
			{
				continue;
			}
			if (togglePrice.transform.Find("Label").GetComponent<Text>().text == "金属")
			{
				offer.WannaHave = nation.ResourceMetal.GetComponent<Resource>();
			}
			if (togglePrice.transform.Find("Label").GetComponent<Text>().text == "石油")
			{
				offer.WannaHave = nation.ResourceOil.GetComponent<Resource>();
			}
			if (togglePrice.transform.Find("Label").GetComponent<Text>().text == "材料")
			{
				offer.WannaHave = nation.ResourceMaterial.GetComponent<Resource>();
			}
			if (togglePrice.transform.Find("Label").GetComponent<Text>().text == "金钱")
			{
				offer.WannaHave = nation.ResourceMoney.GetComponent<Resource>();
			}
		}
		similarOffers = MarketController.Instance.GetSimilarOffers(offer);
		// Runs after the resources are set. A similar offer absorbs this amount and this offer is
		// removed; for example, an existing 10 units plus 5 new units gives 15.
		if (similarOffers.Count > 0)
		{
			similarOffers[0].MaxUnits += offer.MaxUnits;
			MarketController.Instance.DeleteOffer(offer);
		}
		PopupMarket.Instance.Show(nation);
		Close();
	}
}
