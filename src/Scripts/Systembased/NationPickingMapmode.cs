using UnityEngine;

/// <summary>
/// The map of the new-game preview; a click picks the nation that owns the province.
/// </summary>
public class NationPickingMapmode : Mapmode
{
    public override void OnProvinceClick(Province clicked)
    {
        PopupNewGame.Instance.OnNationSelect(clicked.OwnedBy);
    }
}
