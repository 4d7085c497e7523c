using UnityEngine;
using UnityEngine.UI;

public class PopupEnhancements : PopupGeneral
{
    public void Show(Province province)
    {
        throw new System.NotImplementedException("Province enhancements (PopupEnhancements.Show)");
    }
}
