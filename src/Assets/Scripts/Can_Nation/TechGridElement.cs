using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A technology in the research popup's grid; a click selects it.
/// </summary>
public class TechGridElement : MonoBehaviour
{
    public Text Title;
    public Technology LinkedTechnology;
    public bool Selected;
    public bool dirty;

    public void Element_Click()
    {
        PopupResearch.Instance.Tech_Click(this);
    }
}
