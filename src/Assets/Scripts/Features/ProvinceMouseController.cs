/*
 * Forwards a completed click on this province to the current map mode.
 */
using UnityEngine;

public class ProvinceMouseController : MonoBehaviour
{

    void OnMouseUpAsButton()
    {
        WorldController.Instance.CurrentMapmode.GetComponent<Mapmode>().OnProvinceClick(GetComponent<Province>());
    }
}
