using UnityEngine;

/// <summary>
/// The side menu: the clicked province (Panel_Province_Code) or the corps on it (Panel_Corps_Code).
/// </summary>
public class Panel_Sidemenu_Code : MonoBehaviour
{
    public static Panel_Sidemenu_Code Instance;

    void Awake()
    {
        Instance = this;
    }

    public void ShowProvince(Province province)
    {
        Panel_Corps_Code.Instance.gameObject.SetActive(false);
        Panel_Province_Code.Instance.gameObject.SetActive(true);
        Panel_Province_Code.Instance.Show(province);
    }

    public void ShowCorps(Province province)
    {
        Panel_Province_Code.Instance.gameObject.SetActive(false);
        Panel_Corps_Code.Instance.gameObject.SetActive(true);
        Panel_Corps_Code.Instance.Show(province);
    }
}
