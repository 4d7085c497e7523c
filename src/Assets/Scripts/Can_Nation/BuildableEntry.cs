using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A buildable in the production popup's lists; a click selects it.
/// </summary>
public class BuildableEntry : MonoBehaviour
{
    public Text Title;
    public Buildable LinkedBuildable;
    public bool Selected;

    public void Entry_Click()
    {
        PopupProduction.Instance.BuildableEntry_Click(this);
    }
}
