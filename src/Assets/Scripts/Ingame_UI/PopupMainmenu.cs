/*
 * Main menu popup whose buttons each close it. Two buttons open the new-game popup, passing false
 * for a new game and true for a scenario. The third loads the savegame and switches the scene from
 * the menu view into play.
 */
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
        SavegameManager.Instance.LoadSavegame(SavegameManager.SavegamePath);
        this.Close();
        // The request entries are rebuilt from the loaded nation's incoming messages, and the
        // panel is shown only if at least one message passes the filter.
        Panel_Requests.Instance.Clear();
        foreach (DiplomaticMessage message in Player.Instance.Controlling.Diplomacy.IncomingMessages)
        {
            //The offers that the requests panel showed when the game was saved.
            if ((message.IsOffer || message.IsInvitation) && !message.AlreadyProcessed && !message.RelatedContract.NotDeniable && message.RelatedContract.Initiator != null)
            {
                Panel_Requests.Instance.CreateEntry(message);
                Panel_Requests.Instance.gameObject.SetActive(true);
            }
        }
        // Swaps the preview camera for the main camera with its light, and shows the in-game
        // panels and the round display.
        PreviewCamera.Instance.gameObject.SetActive(false);
        MainCamera.Instance.gameObject.SetActive(true);
        MainCamera.Instance.PointLight.gameObject.SetActive(true);
        Panel_Nation_Code.Instance.gameObject.SetActive(true);
        Panel_Sidemenu_Code.Instance.gameObject.SetActive(true);
        Panel_Mapmode_Code.Instance.gameObject.SetActive(true);
        Can_Game_UI_Code.Instance.PanelRound.SetActive(true);
        Can_Game_UI_Code.Instance.UpdateRoundPanel();
    }
}
