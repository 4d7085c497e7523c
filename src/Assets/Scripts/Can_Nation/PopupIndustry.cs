using UnityEngine;
using UnityEngine.UI;

public class PopupIndustry : PopupGeneral
{
    public void Show(Nation nation)
    {
        throw new System.NotImplementedException("Industry (PopupIndustry.Show)");
    }
}
