/*
 * Handles the map bar's buttons: the next round, four map modes for the player's nation, the eco
 * view and showing or hiding the control menu.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The mapmode buttons, the control menu button and the turn button.
/// </summary>
public class Panel_Mapmode_Code : MonoBehaviour
{
    public static Panel_Mapmode_Code Instance;

    public Button TurnButton;

    private bool ecoView;

    void Awake()
    {
        Instance = this;
    }

    void OnEnable()
    {
        // Only the local flag resets here; SwitchEcoView is not called, so the next click always
        // sends true.
        this.ecoView = false;
    }

    public void TurnButton_Click()
    {
        WorldController.Instance.DoNextRound();
    }

    public void Political_Click()
    {
        WorldController.Instance.SwitchMapmode(WorldController.Instance.MapmodePolitical, Player.Instance.Controlling, true);
    }

    public void Diplomacy_Click()
    {
        WorldController.Instance.SwitchMapmode(WorldController.Instance.MapmodeDiplomacy, Player.Instance.Controlling, true);
    }

    public void EcoView_Click()
    {
        // The flag flips first, and its new value is passed on.
        this.ecoView = !this.ecoView;
        WorldController.Instance.SwitchEcoView(this.ecoView);
    }

    public void Menu_Click()
    {
        Panel_Controlmenu.Instance.gameObject.SetActive(!Panel_Controlmenu.Instance.gameObject.activeSelf);
    }

    public void Placing_Click()
    {
        WorldController.Instance.SwitchMapmode(WorldController.Instance.MapmodePlacing, Player.Instance.Controlling, true);
    }

    public void ICBM_Click()
    {
        WorldController.Instance.SwitchMapmode(WorldController.Instance.MapmodeICBM, Player.Instance.Controlling, true);
    }
}
