/*
 * A targetless strategic order whose target set is every beach province the nation both owns and
 * controls; occupied beaches are left out, and the set is empty when none qualify.
 */
using UnityEngine;
using System.Collections.Generic;

public class OrderProtectBeaches : StrategicOrder
{
    public override string GetName()
    {
        return "保护海滩";
    }

    public override string GetDescription()
    {
        return "你的部队将平均分布在你所有的海滩省份.";
    }

    public override bool NeedsTarget()
    {
        return false;
    }

    public override HashSet<Province> GetTargetProvinces()
    {
        HashSet<Province> returnList = new HashSet<Province>();
        foreach (Province prov in WorldController.Instance.GetOwnedProvinces_Internal(GetNation()))
        {
            if (prov.IsBeach() && prov.ControlledBy == GetNation())
            {
                returnList.Add(prov);
            }
        }
        return returnList;
    }
}
