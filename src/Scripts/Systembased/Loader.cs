/*
 * Scene bootstrapper that exposes itself as a static Instance. On start it caps the frame rate,
 * hides the in-game panels, opens the main menu popup and caches both cameras. GoBackToMainMenu
 * reverses a running game: it closes the popups, destroys the world and hides the game UI before
 * rebuilding the menu.
 */
using UnityEngine;

public class Loader : MonoBehaviour
{
    public static Loader Instance;

    public GameObject GameWorldPrefab;
    public Camera MainCameraObj;
    public Camera PreviewCameraObj;

    void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        // Caps rendering at 30 frames per second.
        Application.targetFrameRate = 30;
        Panel_Nation_Code.Instance.gameObject.SetActive(false);
        Panel_Sidemenu_Code.Instance.gameObject.SetActive(false);
        Panel_Mapmode_Code.Instance.gameObject.SetActive(false);
        Can_Game_UI_Code.Instance.PanelRound.SetActive(false);

        Can_Popups_Code.CreatePopupMainmenu();

        // do not destroy so it saves time:
        MainCameraObj = MainCamera.CameraInstance;
        // Reads the static camera fields, so MainCamera and PreviewCamera must have run Awake
        // before this Start.
        PreviewCameraObj = PreviewCamera.CameraInstance;
    }

    public void GoBackToMainMenu()
    {
        // destroy all popups
        foreach (PopupGeneral pop in new System.Collections.Generic.List<PopupGeneral>(Can_Popups_Code.Instance.ActivePopups))
        {
            pop.Close();
        }

        // destroy all world stuff
        if (WorldController.Instance != null)
        {
            // The world may not exist yet, e.g. when this is called from the menu itself.
            Destroy(WorldController.Instance.gameObject);
        }

        // hide game ui stuff
        Panel_Nation_Code.Instance.gameObject.SetActive(false);
        Panel_Sidemenu_Code.Instance.gameObject.SetActive(false);
        Panel_Mapmode_Code.Instance.gameObject.SetActive(false);
        Can_Game_UI_Code.Instance.PanelRound.SetActive(false);
        PreviewCamera.Instance.gameObject.SetActive(false);

        // build main menu
        Can_Popups_Code.CreatePopupMainmenu();
    }
}
