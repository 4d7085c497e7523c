using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The symbol over a corps on the map: the owner's flag and the number of divisions.
/// </summary>
public class ArmySymbol : MonoBehaviour
{
    public void SetText(string text)
    {
        throw new System.NotImplementedException("Military (ArmySymbol.SetText)");
    }

    public void UpdateData()
    {
        throw new System.NotImplementedException("Military (ArmySymbol.UpdateData)");
    }
}
