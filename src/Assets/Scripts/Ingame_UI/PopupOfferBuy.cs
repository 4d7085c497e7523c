/*
 * Lets the controlling nation buy units from a market offer. Show must run first, because Update
 * reads offer every frame. Update clamps the typed amount to offer.MaxUnits and shows the total
 * cost, and Buy_Click validates the purchase through MarketController before refreshing both
 * nations and the market popup.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopupOfferBuy : PopupGeneral
{
	public Image ImgSelling;

	public Image ImgPrice;

	public InputField InputBuy;

	public Text TxtAvailable;

	public Text TxtPrice;

	public Text TxtPriceTotal;

	private Nation nation;

	private MarketOffer offer;

	private void Awake()
	{
		InputBuy.text = "0.00";
	}

	public override void Update()
	{
		if (InputBuy.isFocused)
		{
			// Minus signs are stripped while the field is edited, so a typed amount cannot go
			// negative.
			InputBuy.text = InputBuy.text.Replace("-", string.Empty);
		}
		// Text that does not parse counts as 0. Example: for an offer of 5 units at 2 each, typing
		// 8 clamps to 5.00 and shows a total of 10.
		float.TryParse(InputBuy.text, out float amount);
		if (amount > offer.MaxUnits)
		{
			amount = offer.MaxUnits;
			InputBuy.text = amount.ToString("0.00");
		}
		TxtPriceTotal.text = "(总花费: " + offer.CostsPerUnit * amount + ")";
	}

	public void Show(Nation nation, MarketOffer offer)
	{
		this.nation = nation;
		this.offer = offer;
		ImgSelling.sprite = offer.Offering.Icon;
		ImgPrice.sprite = offer.WannaHave.Icon;
		TxtAvailable.text = offer.MaxUnits.ToString("0.00");
		TxtPrice.text = offer.CostsPerUnit.ToString("0.00");
	}

	public void Buy_Click()
	{
		InputBuy.DeactivateInputField();
		Nation seller = null;
		float.TryParse(InputBuy.text, out float amount);
		// If the purchase is refused, an info popup is shown and this popup stays open.
		if (MarketController.Instance.CanBuy(offer, amount, this.nation, true, true))
		{
			seller = offer.Seller;
			MarketController.Instance.LetBuy(offer, amount, this.nation);
		}
		else
		{
			Can_Popups_Code.CreatePopupInfo("信息", "你的国家没有足够的资源来进行这项交易.", false, new Nation[] { Player.Instance.Controlling });
			return;
		}
		this.nation.UpdateNationalResources();
		if ((bool)seller)
		{
			seller.UpdateNationalResources();
		}
		Panel_Nation_Code.Instance.Show(Player.Instance.Controlling);
		PopupMarket.Instance.Show(Player.Instance.Controlling);
		Close();
	}

	public void BuyAll_Click()
	{
		// Fills in the full amount, then reuses Buy_Click's parsing and checks.
		InputBuy.text = offer.MaxUnits.ToString("0.00");
		Buy_Click();
	}

	public void Cancel_Click()
	{
		Close();
	}
}
