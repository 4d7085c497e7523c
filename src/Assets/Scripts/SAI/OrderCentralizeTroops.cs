/*
 * A strategic order with no target that sends the nation's troops to the single province
 * WorldController reports as its central one; it returns an empty set when there is none.
 */
using UnityEngine;
using System.Collections.Generic;

public class OrderCentralizeTroops : StrategicOrder
{

    public override string GetName()
    {
        return "集中军队";
    }

    public override string GetDescription()
    {
        return "你们的军队将聚集在你们国家的中部.";
    }

    public override bool NeedsTarget()
    {
        return false;
    }

    public override HashSet<Province> GetTargetProvinces()
    {
        HashSet<Province> returnList = new HashSet<Province>();
        Province prov = WorldController.Instance.GetCentralProvince(GetNation());
        if (prov != null)
        {
            returnList.Add(prov);
        }
        return returnList;
    }
}
