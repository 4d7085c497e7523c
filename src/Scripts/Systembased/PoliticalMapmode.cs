using UnityEngine;

/// <summary>
/// The map in the owners' colours; a click selects provinces and corps and gives move orders.
/// </summary>
public class PoliticalMapmode : Mapmode
{
    public override void OnProvinceClick(Province clicked)
    {
        if (MainCamera.Instance.GetComponent<CamTouchScrolling>().CurrentScrollDistance > 0.25f)
        {
            return;
        }
        WorldController.Instance.Province_Click(clicked);
    }
}
