using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The symbol over a corps on the map: the owner's flag and the number of divisions.
/// </summary>
public class ArmySymbol : MonoBehaviour
{
    public Text Text;
    public Image Flag;

    public void SetText(string text)
    {
        this.Text.text = text;
    }

    public void UpdateData()
    {
        Corps corps = this.transform.parent.GetComponent<Corps>();
        this.Text.text = corps.Divisions.Count.ToString();
        corps.OwnedBy.ShowFlag(this.Flag);
    }
}
