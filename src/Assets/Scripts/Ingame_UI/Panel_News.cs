using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The news of the last rounds: a text and the flags of the nations it names, newest on top; a click closes one.
/// </summary>
public class Panel_News : MonoBehaviour
{
    public static Panel_News Instance;

    public GameObject PrefabNewsItem;
    private const int MaxItems = 3;
    private const float ItemHeight = 32;

    private List<GameObject> items = new List<GameObject>();

    void Awake()
    {
        Instance = this;
        this.gameObject.SetActive(false);
    }

    /// <summary>
    /// The news belong to a game: they go with its world.
    /// </summary>
    void Update()
    {
        if (WorldController.Instance == null)
        {
            foreach (GameObject item in new List<GameObject>(this.items))
            {
                this.News_Click(item);
            }
        }
    }

    public void CreateNews(string content, params Nation[] nations)
    {
        GameObject item = Instantiate(this.PrefabNewsItem);
        item.transform.SetParent(this.transform);
        item.transform.Find("Text").GetComponent<Text>().text = content;
        GameObject flag = item.transform.Find("Flag").gameObject;
        for (int i = 0; i < nations.Length; i++)
        {
            GameObject icon = Instantiate(flag);
            icon.transform.SetParent(item.transform);
            icon.transform.localPosition = flag.transform.localPosition - new Vector3(i * 45, 0, 0);
            nations[i].ShowFlag(icon.GetComponent<Image>());
            icon.SetActive(true);
        }
        item.SetActive(true);
        this.items.Insert(0, item);
        if (this.items.Count > MaxItems)
        {
            this.News_Click(this.items[MaxItems]);
        }
        this.UpdateItems();
    }

    /// <summary>
    /// A click on a news item closes it.
    /// </summary>
    public void News_Click(GameObject item)
    {
        this.items.Remove(item);
        Destroy(item);
        this.UpdateItems();
    }

    private void UpdateItems()
    {
        for (int i = 0; i < this.items.Count; i++)
        {
            this.items[i].transform.localPosition = new Vector3(0, (MaxItems - 1) * ItemHeight / 2 - i * ItemHeight, 0);
        }
        this.gameObject.SetActive(this.items.Count > 0);
    }
}
