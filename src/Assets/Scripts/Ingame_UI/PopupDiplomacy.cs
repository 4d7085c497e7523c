using UnityEngine;
using UnityEngine.UI;

public class PopupDiplomacy : PopupGeneral
{
    public void Show(Nation preselected)
    {
        throw new System.NotImplementedException("Diplomacy (PopupDiplomacy.Show)");
    }
}
