/*
 * Holds a stock amount and a per-round production for one kind of resource, marked by its boolean
 * flags, and grows the stock on request; both numbers are saved as attributes of an XML element
 * named after ResourceName with spaces turned into underscores.
 */
using System.Xml;
using UnityEngine;

public class Resource : MonoBehaviour,XMLManageable
{
    public float Amount;
    public float ProductionPerRound;
    public Sprite Icon;
    public bool Metal;
    public bool Oil;
    public bool Material;
    public bool CS;
    public bool Industry;
    public bool Manpower;
    public bool Money;
    public string ResourceName = "Resource";
  

    void Awake()
    {
        Amount = 0;
        ProductionPerRound = 0;
    }

    /// <summary>
    /// Adds the production scaled by factor: 3 per round with factor 0.5 adds 1.5.
    /// </summary>
    public void IncreaseAmount(float factor = 1f)
    {
            Amount += ProductionPerRound * factor;
        
        
    }

    public XmlElement GetXMLElement(XmlDocument document)
    {
        XmlElement eRessource = document.CreateElement(ResourceName.Replace(' ', '_'));
       
        eRessource.SetAttribute("amount", Amount.ToString());
        eRessource.SetAttribute("productionPerRound", ProductionPerRound.ToString());
        return eRessource;
    }

    public void ParseFromXML(XmlElement element)
    {
        Amount = float.Parse(element.GetAttribute("amount"));
        ProductionPerRound = float.Parse(element.GetAttribute("productionPerRound"));
    }
}
