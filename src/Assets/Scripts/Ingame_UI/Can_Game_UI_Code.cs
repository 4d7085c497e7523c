using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The canvas of the game's panels (the nation panel has its own canvas and stays when this one hides).
/// </summary>
public class Can_Game_UI_Code : MonoBehaviour
{
    public static Can_Game_UI_Code Instance;

    public GameObject PanelRound;
    public Text TxtRound;
    public bool IsZooming;

    void Awake()
    {
        Instance = this;
    }

    void Update()
    {
        if (this.PanelRound.activeSelf)
        {
            this.UpdateRoundPanel();
        }
    }

    public static bool IsActive()
    {
        return Instance.gameObject.activeSelf;
    }

    /// <summary>
    /// Hides the game's panels, so only the nation panel stays beside a nation popup.
    /// </summary>
    public static void OnlyShowNationPanel()
    {
        Instance.gameObject.SetActive(false);
    }

    public void UpdateRoundPanel()
    {
        this.TxtRound.text = "回合 " + (WorldController.Instance.Round + 1);
    }
}
