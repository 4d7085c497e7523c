using UnityEngine;
using UnityEngine.UI;

public class PopupStats : PopupGeneral
{
    public void Show(bool globalMode, bool quitAfterClosed)
    {
        throw new System.NotImplementedException("End of the game (PopupStats.Show)");
    }
}
