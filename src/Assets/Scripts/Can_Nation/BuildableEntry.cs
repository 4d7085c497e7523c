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

    /// <summary>
    /// The caption: the build's name, the rounds left of a queued build, a mark when selected.
    /// </summary>
    void Update()
    {
        this.Title.text = (this.Selected ? "> " : string.Empty) + this.LinkedBuildable.BuildName + (this.LinkedBuildable.RoundsLeft > 0 ? " (" + this.LinkedBuildable.RoundsLeft + " 回合)" : string.Empty);
    }

    public void Entry_Click()
    {
        PopupProduction.Instance.BuildableEntry_Click(this);
    }
}
