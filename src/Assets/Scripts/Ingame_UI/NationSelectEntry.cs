using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A nation, shown by its flag, in the command popup's list of targets; a click picks it.
/// </summary>
public class NationSelectEntry : MonoBehaviour
{
    private Nation nation;

    public void SetNation(Nation nation)
    {
        this.nation = nation;
        nation.ShowFlag(this.GetComponent<Image>());
    }

    public void Entry_Click()
    {
        this.GetComponentInParent<PopupCommand>().Nation_Click(this.gameObject);
    }

    public Nation GetLinkedNation()
    {
        return this.nation;
    }
}
