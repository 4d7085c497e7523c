using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The clicked province, in the side menu.
/// </summary>
public class Panel_Province_Code : MonoBehaviour
{
    public static Panel_Province_Code Instance;

    void Awake()
    {
        Instance = this;
    }

    public void Show(Province province)
    {
        throw new System.NotImplementedException("New world (Panel_Province_Code.Show)");
    }

    public void UpdateData()
    {
        throw new System.NotImplementedException("New world (Panel_Province_Code.UpdateData)");
    }
}
