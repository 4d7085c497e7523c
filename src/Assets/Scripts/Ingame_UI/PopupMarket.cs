/*
 * Market popup that lists every offer of MarketController as a clickable row and routes clicks by
 * seller. The viewing nation's own offers open the create-offer popup with that offer, and other
 * nations' offers open the buy popup. Show must run before any click, since it stores the nation
 * that the buttons and Create_Click use.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopupMarket : PopupGeneral
{
    public static PopupMarket Instance;

    public GameObject OfferList;
    public GameObject PrefabOfferEntry;

    private Nation nation;

    void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// Lists the offers anew: seller's flag, units, what is sold, for what and the price per unit.
    /// </summary>
    public void Show(Nation nation)
    {
        this.nation = nation;
        // Every child except the template row is destroyed, so Show can be called again to refresh
        // the list.
        foreach (Transform child in this.OfferList.transform)
        {
            if (child.gameObject != this.PrefabOfferEntry)
            {
                Destroy(child.gameObject);
            }
        }
        int row = 0;
        foreach (MarketOffer offer in MarketController.Instance.Offers)
        {
            GameObject entry = Instantiate(this.PrefabOfferEntry);
            entry.transform.SetParent(this.OfferList.transform);
            entry.transform.localScale = Vector3.one;
            // Rows sit 35 units apart going down: row 0 at y 0, row 2 at y -70.
            entry.transform.localPosition = new Vector3(0, -35 * row++, 0);
            Image flag = entry.transform.Find("Flag").GetComponent<Image>();
            offer.Seller.ShowFlag(flag);
            entry.transform.Find("Text").GetComponent<Text>().text = "出售 " + offer.MaxUnits.ToString("0.00") + " " + offer.Offering.ResourceName + ", 价格: " + offer.CostsPerUnit.ToString("0.00") + " " + offer.WannaHave.ResourceName + "/单位";
            // The listener captures this per-row variable, so each row's button passes its own
            // offer.
            MarketOffer linked = offer;
            entry.GetComponent<Button>().onClick.AddListener(() => this.Offer_Click(linked));
            entry.SetActive(true);
        }
    }

    private void Offer_Click(MarketOffer offer)
    {
        if (offer.Seller == this.nation)
        {
            Can_Popups_Code.CreatePopupCreateOffer(this.nation, offer);
        }
        else
        {
            Can_Popups_Code.CreatePopupBuyOffer(this.nation, offer);
        }
    }

    public void Create_Click()
    {
        Can_Popups_Code.CreatePopupCreateOffer(this.nation);
    }

    public void Close_Click()
    {
        // Closing the market also hides the control menu panel.
        Panel_Controlmenu.Instance.gameObject.SetActive(false);
        this.Close();
    }
}
