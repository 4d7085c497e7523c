/*
 * Spends one ready ICBM of the player's nation on the clicked province, then returns to the
 * political map; a click after scrolling more than 0.25, or with no ICBM ready, does nothing.
 */
using UnityEngine;

/// <summary>
/// Picks the target province of the player's next ICBM.
/// </summary>
public class ICBMMapmode : Mapmode
{
    public override void OnProvinceClick(Province clicked)
    {
        Nation nation = Player.Instance.Controlling;
        if (MainCamera.Instance.GetComponent<CamTouchScrolling>().CurrentScrollDistance > 0.25f || nation.Production.ReadyICBMs == 0)
        {
            return;
        }
        nation.Production.ReadyICBMs--;
        WorldController.Instance.CreateICBMIcon(clicked);
        WorldController.Instance.SwitchMapmode(WorldController.Instance.MapmodePolitical, nation);
    }
}
