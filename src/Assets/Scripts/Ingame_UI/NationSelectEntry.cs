using UnityEngine;
using UnityEngine.UI;

public class NationSelectEntry : MonoBehaviour
{
    private Nation nation;

    public void SetNation(Nation nation)
    {
        throw new System.NotImplementedException("Strategic orders (NationSelectEntry.SetNation)");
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
