/*
 * A strategic order that needs a target nation and returns, as a fresh set, the nation's owned
 * border provinces facing Target as reported by its AIMain component.
 */
using UnityEngine;
using System.Collections.Generic;

public class OrderProtectBordersTo : StrategicOrder
{
    public override string GetName()
    {
        return "保护边界 ...";
    }

    public override string GetDescription()
    {
        return "你的部队将平均分布在与选定国家接壤的省份.";
    }

    public override bool NeedsTarget()
    {
        return true;
    }

    public override HashSet<Province> GetTargetProvinces()
    {
        HashSet<Province> returnList = new HashSet<Province>();
        foreach (Province prov in GetNation().GetComponent<AIMain>().GetOwnedBorderProvincesTo(Target, false))
        {
            returnList.Add(prov);
        }
        return returnList;
    }
}
