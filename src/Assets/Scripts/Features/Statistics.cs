using UnityEngine;

/// <summary>
/// A nation's figures over the game, shown by PopupStats.
/// </summary>
public class Statistics : MonoBehaviour
{
    public void UpdateRating()
    {
        throw new System.NotImplementedException("Statistics (UpdateRating)");
    }
}
