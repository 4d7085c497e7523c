/*
 * A province upgrade whose byte level, through Calculate, sets the Resource on the same object: CS
 * and Industry resources take the level as their amount, CS also resets the parent Province's
 * manpower production, and Material takes the level as its production per round.
 */
using UnityEngine;
using System.Xml;

public class ProvinceEnhancement : MonoBehaviour, XMLManageable
{

    public string Title;
    public byte Level;
    public byte MaxLevel;
    public Sprite Icon;

    public void LevelUp()
    {
        Level++;
        Calculate();
    }

    public void Calculate()
    {
        if (GetComponent<Resource>() != null)
        {
            Resource pRes = GetComponent<Resource>();
            if(pRes.CS || pRes.Industry)
            {
                pRes.Amount = Level;
                // Example: Level 3 with ManpowerRatePerCS 2 and ManpowerRatePerProvince 5 gives
                // 3*2+5 = 11 per round.
                if (pRes.CS)
                    transform.parent.GetComponent<Province>().ResourceManpower.ProductionPerRound = WorldSettings.Instance.ManpowerRatePerCS * pRes.Amount + WorldSettings.Instance.ManpowerRatePerProvince;
                
            }if(pRes.Material)
            {
                pRes.ProductionPerRound = Level;
            }
            
        }
    }

    public Province GetProvince()
    {
       return transform.parent.GetComponent<Province>();
    }

    public XmlElement GetXMLElement(XmlDocument document)
    {
        XmlElement eEnhancement = document.CreateElement(Title.Replace(' ', '_'));
        eEnhancement.SetAttribute("level", Level.ToString());
        return eEnhancement;
    }

    /// <summary>
    /// Restores only the level; Calculate must run afterwards for the level to reach the Resource.
    /// </summary>
    public void ParseFromXML(XmlElement element)
    {
        Level = byte.Parse(element.GetAttribute("level"));
    }
}
