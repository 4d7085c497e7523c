using UnityEngine;

/// <summary>
/// The map coloured by the viewer's relations and contracts.
/// </summary>
public class DiplomacyMapmode : Mapmode
{
    public override void Activate(Nation viewer)
    {
        throw new System.NotImplementedException("Map views (DiplomacyMapmode.Activate)");
    }
}
