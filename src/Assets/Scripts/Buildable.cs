/*
 * Describes something that can be built, with its costs and its progress in rounds, and saves and
 * loads its name and remaining rounds. A buildable that is an enhancement also stores the UID of
 * its province. On load, LinkedEnhancement is found again by matching BuildName among that
 * province's enhancements.
 */
using UnityEngine;
using System.Xml;

public class Buildable : MonoBehaviour, XMLManageable
{
    public string BuildName;
    public string Information;
    public Sprite Sprite;
    public bool Locked;
    public float CostsMetal;
    public float CostsMaterial;
    public float CostsOil;
    public float CostsMoney;
    public float CostsManpower;
    public float CostsIndustryPerRound;
    public int RoundsLeft;
    public int RoundsToBuild;
    public ProvinceEnhancement LinkedEnhancement;

    public XmlElement GetXMLElement(XmlDocument document)
    {
        XmlElement e = document.CreateElement("buildable");
        // Spaces become underscores and parsing turns them back, so a name that already had
        // underscores comes back with spaces.
        e.SetAttribute("name", BuildName.Replace(' ', '_'));
        e.SetAttribute("roundsLeft", RoundsLeft.ToString());

        // The province is written only when a ProvinceEnhancement sits on the same object.
        if (GetComponent<ProvinceEnhancement>() != null)
        {
            e.SetAttribute("linkedProvince", LinkedEnhancement.GetProvince().GetComponent<UIDContainer>().UID);
        }

        return e;
    }

    public void ParseFromXML(XmlElement element)
    {
        BuildName = element.GetAttribute("name").Replace('_', ' ');
        RoundsLeft = int.Parse(element.GetAttribute("roundsLeft"));

        if (element.HasAttribute("linkedProvince"))
        {
            Province pro = WorldController.Instance.GetProvinceByUID(element.GetAttribute("linkedProvince"));

            // The first enhancement with the same name wins. If none matches, LinkedEnhancement
            // keeps its earlier value.
            foreach (ProvinceEnhancement pe in pro.GetEnhancements())
            {
                if (pe.GetComponent<Buildable>().BuildName == BuildName)
                {
                    LinkedEnhancement = pe;
                    break;
                }
            }
        }
    }
}
