using UnityEngine;

public class PopupMainmenu : PopupGeneral
{
    public void NewGame_Click()
    {
        this.Close();
        Can_Popups_Code.CreatePopupNewGame(false);
    }

    public void Scenario_Click()
    {
        this.Close();
        Can_Popups_Code.CreatePopupNewGame(true);
    }

    public void Load_Click()
    {
        throw new System.NotImplementedException("Save and load (PopupMainmenu.Load_Click)");
    }
}
