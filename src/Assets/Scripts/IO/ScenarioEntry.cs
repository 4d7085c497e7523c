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
        set { this.selected = value; }
    }

    public void Entry_Click()
    {
        PopupNewGame.Instance.ScenarioEntry_Click(this);
    }

    public void ParseFromXML(XmlElement element)
    {
        throw new System.NotImplementedException("Scenario world (ScenarioEntry.ParseFromXML)");
    }

    public List<XmlElement> GetNationsXMLElements()
    {
        throw new System.NotImplementedException("Scenario world (ScenarioEntry.GetNationsXMLElements)");
    }
}
