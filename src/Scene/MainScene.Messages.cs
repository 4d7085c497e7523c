using UnityEngine;
using UnityEngine.UI;

public partial class MainScene
{
    /// <summary>
    /// The news panel's item: the text, and a flag that is cloned for each nation that the news names.
    /// </summary>
    partial void BuildMessages()
    {
        Panel_News news = this.PanelNews.GetComponent<Panel_News>();
        GameObject item = MakeTemplate("NewsItem", this.PanelNews.transform, typeof(Image), typeof(Button));
        item.GetComponent<RectTransform>().sizeDelta = new Vector2(600, 30);
        MakeText("Text", item.transform, -60, 0, string.Empty, 480, 30);
        MakeImage("Flag", item.transform, 270, 0, 40, 26).gameObject.SetActive(false);
        item.GetComponent<Button>().onClick.AddListener(() => news.News_Click(item));
        news.PrefabNewsItem = item;
    }
}
