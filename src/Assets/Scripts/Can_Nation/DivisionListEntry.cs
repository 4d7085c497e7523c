using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A division in the split popup's lists; a click moves it to the other list.
/// </summary>
public class DivisionListEntry : MonoBehaviour
{
    public Text Title;
    public Division LinkedDivision;

    public void Entry_Click()
    {
        PopupSplitCorps.Instance.EntryClick(this);
    }
}
