using UnityEngine;
using UnityEngine.UI;

public partial class MainScene
{
    /// <summary>
    /// The market popup: its offer list with the entry template, new offer and close; the pictures of the nation's
    /// tradable resources, which PopupOfferBuy shows.
    /// </summary>
    partial void BuildMarket()
    {
        PopupMarket market = this.PopupMarket.GetComponent<PopupMarket>();
        Transform root = this.PopupMarket.transform;
        MakeText("Title", root, 0, 330, "市场");
        MakeText("InfoTxt", root, -100, 290, "点击一个报价来购买, 或者编辑你自己的报价.", 600);
        market.OfferList = MakeUI("OfferList", root, -100, 250, 600, 30);
        market.PrefabOfferEntry = MakeTemplate("OfferEntry", market.OfferList.transform, typeof(Image), typeof(Button));
        market.PrefabOfferEntry.GetComponent<RectTransform>().sizeDelta = new Vector2(600, 30);
        MakeImage("Flag", market.PrefabOfferEntry.transform, -270, 0, 50, 30);
        MakeText("Text", market.PrefabOfferEntry.transform, 30, 0, string.Empty, 540);
        MakeButton("BtnNewOffer", root, 340, -300, "新报价", market.Create_Click);
        MakeButton("BtnClose", root, 500, -300, "关闭", market.Close_Click, 100);
        foreach (Resource resource in this.NationPrefab.GetTradableResources_Internal())
        {
            resource.Icon = BlankSprite(resource.ResourceName);
        }
    }
}
