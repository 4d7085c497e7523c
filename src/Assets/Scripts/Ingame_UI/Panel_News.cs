using UnityEngine;
using UnityEngine.UI;

public class Panel_News : MonoBehaviour
{
    public static Panel_News Instance;

    void Awake()
    {
        Instance = this;
    }

    public void CreateNews(string content, params Nation[] nations)
    {
        throw new System.NotImplementedException("Messages (Panel_News.CreateNews)");
    }
}
