/*
 * A targetless strategic order whose targets are the border provinces the AI reports as controlled
 * by the nation, narrowed to those the nation also owns, so foreign land it holds is left out.
 */
using UnityEngine;
using System.Collections.Generic;

public class OrderProtectBorders : StrategicOrder
{
    public override string GetName()
    {
        return "保护所有的边界";
    }

    public override string GetDescription()
    {
        return "你的部队将平均分布在你所有的边境省份.";
    }

    public override bool NeedsTarget()
    {
        return false;
    }

    public override HashSet<Province> GetTargetProvinces()
    {
        HashSet<Province> returnList = new HashSet<Province>();
        foreach (Province prov in GetNation().GetComponent<AIMain>().GetControlledBorderProvinces_Internal(false))
        {
            if (prov.OwnedBy == GetNation())
            {
                returnList.Add(prov);
            }
        }
        return returnList;
    }
}
