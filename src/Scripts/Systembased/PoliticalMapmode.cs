using UnityEngine;

/// <summary>
/// The map in the owners' colours; a click selects provinces and corps and gives move orders.
/// </summary>
public class PoliticalMapmode : Mapmode
{
    /// <summary>
    /// Gives the provinces their owners' colours again, after another mapmode coloured them.
    /// </summary>
    public override void Activate(Nation viewer)
    {
        base.Activate(viewer);
        foreach (Province prov in WorldController.Instance.Provinces)
        {
            prov.UpdateColor();
        }
    }

    public override void OnProvinceClick(Province clicked)
    {
        if (MainCamera.Instance.GetComponent<CamTouchScrolling>().CurrentScrollDistance > 0.25f)
        {
            return;
        }
        WorldController.Instance.Province_Click(clicked);
    }
}
