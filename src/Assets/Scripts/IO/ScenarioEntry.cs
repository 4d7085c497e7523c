/*
 * Reads one scenario element into fields and the entry's caption, and keeps the element so the
 * nation elements can be read later. Clicks go to the new-game popup.
 */
using System.Collections.Generic;
using System.Xml;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A scenario in the new-game list: its entry there and the scenario's data from scenarios.xml.
/// </summary>
public class ScenarioEntry : MonoBehaviour
{
    public Text Title;
    public string ScenarioName;
    public string Description;
    public string NationsMapFile;
    public string TerrainMapFile;
    public string CompressMapFile;
    public bool WorldEffect;
    public bool InDemoAvailable;

    private bool selected;
    private XmlElement element;

    public bool Selected
    {
        get { return this.selected; }
        set
        {
            this.selected = value;
            // A selected entry is tinted gold and the others white.
            this.GetComponent<Image>().color = value ? new Color(1f, 0.85f, 0.4f) : Color.white;
        }
    }

    public void Entry_Click()
    {
        PopupNewGame.Instance.ScenarioEntry_Click(this);
    }

    public void ParseFromXML(XmlElement element)
    {
        this.element = element;
        this.ScenarioName = element.GetAttribute("name");
        this.Description = element.GetAttribute("description");
        this.NationsMapFile = element.GetAttribute("nationsMap");
        this.TerrainMapFile = element.GetAttribute("terrainMap");
        this.CompressMapFile = element.GetAttribute("compressMap");
        // A flag is true only for the exact text "true"; GetAttribute returns an empty string for
        // a missing attribute, which reads as false.
        this.WorldEffect = element.GetAttribute("worldEffect") == "true";
        this.InDemoAvailable = element.GetAttribute("inDemo") == "true";
        this.Title.text = this.ScenarioName;
    }

    public List<XmlElement> GetNationsXMLElements()
    {
        List<XmlElement> result = new List<XmlElement>();
        // GetElementsByTagName searches all descendants, so nation elements at any depth are
        // included; ParseFromXML must run first to set the element.
        foreach (XmlElement nation in this.element.GetElementsByTagName("nation"))
        {
            result.Add(nation);
        }
        return result;
    }
}
