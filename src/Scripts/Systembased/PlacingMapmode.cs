using UnityEngine;

/// <summary>
/// Puts the player's placeable divisions as a corps on a clicked own province.
/// </summary>
public class PlacingMapmode : Mapmode
{
    public override void OnProvinceClick(Province clicked)
    {
        throw new System.NotImplementedException("Military (PlacingMapmode.OnProvinceClick)");
    }
}
