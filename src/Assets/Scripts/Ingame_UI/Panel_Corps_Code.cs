using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The corps on the clicked province, in the side menu.
/// </summary>
public class Panel_Corps_Code : MonoBehaviour
{
    public static Panel_Corps_Code Instance;

    void Awake()
    {
        Instance = this;
    }

    public void Show(Province province)
    {
        throw new System.NotImplementedException("Military (Panel_Corps_Code.Show)");
    }

    public void UpdateData()
    {
        throw new System.NotImplementedException("Military (Panel_Corps_Code.UpdateData)");
    }

    public void MarkEntriesAsDirty()
    {
        throw new System.NotImplementedException("Military (Panel_Corps_Code.MarkEntriesAsDirty)");
    }
}
