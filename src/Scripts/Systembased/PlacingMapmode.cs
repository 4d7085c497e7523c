using UnityEngine;

/// <summary>
/// Puts the player's placeable divisions as a corps on a clicked own province.
/// </summary>
public class PlacingMapmode : Mapmode
{
    public override void OnProvinceClick(Province clicked)
    {
        Nation nation = Player.Instance.Controlling;
        if (MainCamera.Instance.GetComponent<CamTouchScrolling>().CurrentScrollDistance > 0.25f || clicked.OwnedBy != nation || clicked.ControlledBy != nation || nation.Production.PlacableDivisions.Count == 0)
        {
            return;
        }
        MilitaryController.Instance.CreateCorps(clicked, nation, nation.Production.PlacableDivisions.ConvertAll(d => d.GetComponent<Division>()));
        WorldController.Instance.SwitchMapmode(WorldController.Instance.MapmodePolitical, nation);
    }
}
