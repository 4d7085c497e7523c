/*
 * One unit inside a Corps: a set of combat stats that DivisionModernizer fills in from its level
 * and that Corps overwrites when crossing water. GetValue scores the stats as one number, and the
 * XML methods store the name, the current organisation and the nested modernizer level.
 */
using System.Xml;
using UnityEngine;

public class Division : MonoBehaviour, XMLManageable
{
    public string DivisionName;

    public float SoftAttack;
    public float HardAttack;
    public float Organisation;
    public float MaxOrganisation;
    public float Defense;
    public float StaticDefense;

    public float SupplyUsage;
    public bool UsesOil;

    public float BonusDefForest;
    public float BonusDefPlane;
    public float BonusDefMountains;
    public float BonusDefDesert;

    public bool HardTarget;

    public Nation OwnedBy;

    [Header("AI decision params")]
    public int RequiredInfTechLvl;
    public int RequiredVehTechLvl;
    public bool AI_Standard_Div;
    public bool AI_Never_Build;

    /// <summary>
    /// Example: soft 5, hard 2, defense 10, static 4, max organisation 40, supply 3 and all terrain
    /// bonuses 1 give 7 + 12 + 10 - 3 + 2 = 28. Results below zero become 0.
    /// </summary>
    public float GetValue()
    {
        float val = 0;

        val += SoftAttack + HardAttack;
        val += Defense + StaticDefense * 0.5f;
        val += MaxOrganisation * 0.25f;

        val -= SupplyUsage;

        // The four terrain bonuses are multiplied together, so one bonus of zero cancels this
        // whole term.
        val += 2 * BonusDefDesert * BonusDefForest * BonusDefMountains * BonusDefPlane;

        if (val < 0)
        {
            val = 0;
        }

        return val;
    }

    public Corps GetCorps()
    {
        return transform.parent.GetComponent<Corps>();
    }

    public XmlElement GetXMLElement(XmlDocument document)
    {
        XmlElement node = document.CreateElement("division");
        node.SetAttribute("name", DivisionName.Replace(' ', '_'));
        node.SetAttribute("org", Organisation.ToString());

        node.AppendChild(GetComponent<DivisionModernizer>().GetXMLElement(document));

        return node;
    }

    public void ParseFromXML(XmlElement element)
    {
        // Level is restored first; organisation comes from the attribute afterwards.
        GetComponent<DivisionModernizer>().ParseFromXML((XmlElement)element.GetElementsByTagName("divModernizer")[0]);

        Organisation = float.Parse(element.GetAttribute("org"));
    }
}
