using UnityEngine;
using UnityEngine.UI;

public class PopupMarket : PopupGeneral
{
    public static PopupMarket Instance;

    void Awake()
    {
        Instance = this;
    }

    public void Show(Nation nation)
    {
        throw new System.NotImplementedException("Market (PopupMarket.Show)");
    }
}
