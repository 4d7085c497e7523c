/*
 * Buttons of the in-game menu: they open popups for the nation the player controls, save the game,
 * or go back to the main menu after a yes/no question.
 */
using UnityEngine;

/// <summary>
/// The menu of the nation's popups, opened from the mapmode panel.
/// </summary>
public class Panel_Controlmenu : MonoBehaviour
{
    public static Panel_Controlmenu Instance;

    void Awake()
    {
        Instance = this;
        // Starts hidden; the menu button of Panel_Mapmode_Code shows and hides it.
        this.gameObject.SetActive(false);
    }

    public void Production_Click()
    {
        Can_Popups_Code.CreatePopupProduction(Player.Instance.Controlling);
    }

    public void Research_Click()
    {
        Can_Popups_Code.CreatePopupResearch(Player.Instance.Controlling);
    }

    public void Industry_Click()
    {
        Can_Popups_Code.CreatePopupIndustry(Player.Instance.Controlling);
    }

    public void Diplomacy_Click()
    {
        // Diplomacy opens with no nation passed, so no target is preselected.
        Can_Popups_Code.CreatePopupDiplomacy(null);
    }

    public void Market_Click()
    {
        Can_Popups_Code.CreatePopupMarket(Player.Instance.Controlling);
    }

    public void Command_Click()
    {
        Can_Popups_Code.CreatePopupCommand();
    }

    public void Save_Click()
    {
        SavegameManager.Instance.CreateSavegame(SavegameManager.SavegamePath);
        Can_Popups_Code.CreatePopupInfo("保存", "游戏已保存.", false, new Nation[0]);
    }

    public void MainMenu_Click()
    {
        // The menu closes before the question appears. Only a yes calls GoBackToMainMenu.
        this.gameObject.SetActive(false);
        PopupYesNo popup = Can_Popups_Code.CreatePopupYesNo("主菜单", "回到主菜单? 没有保存的进度会丢失.");
        popup.YesClicked = Loader.Instance.GoBackToMainMenu;
    }
}
