using UnityEngine;

/// <summary>
/// Picks the target province of the player's next ICBM.
/// </summary>
public class ICBMMapmode : Mapmode
{
    public override void OnProvinceClick(Province clicked)
    {
        throw new System.NotImplementedException("Military (ICBMMapmode.OnProvinceClick)");
    }
}
