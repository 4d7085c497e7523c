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

    private bool shownSelected;

    void OnEnable()
    {
        this.dirty = true;
    }

    /// <summary>
    /// The caption, when it changed: name, level, locked or being researched, a mark when selected; locked ones are half transparent.
    /// </summary>
    void Update()
    {
        if (!this.dirty && this.shownSelected == this.Selected)
        {
            return;
        }
        this.dirty = false;
        this.shownSelected = this.Selected;
        Technology tech = this.LinkedTechnology;
        this.Title.text = (this.Selected ? "> " : string.Empty) + tech.TechName + " " + tech.Level + "/" + tech.MaxLevel + (tech.Locked ? " (锁定)" : tech.Active ? " (研究中: " + tech.TimeLeft + " 回合)" : string.Empty);
        this.GetComponent<Image>().color = new Color(1, 1, 1, tech.Locked ? 0.5f : 1);
    }

    public void Element_Click()
    {
        PopupResearch.Instance.Tech_Click(this);
    }
}
