/*
 * Holds the singleton for the human player: the nation it controls, its tutorials and, for each
 * sending nation, the contract names to accept automatically. Setting Controlling also passes the
 * nation to the StrategicManager on the same object. Awake clears this state for a new game and
 * removes the strategic orders attached to the object. GetXMLElement and ParseFromXML write and
 * read the same state, storing nations by their UID.
 */
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

public class Player : MonoBehaviour
{
	public static Player Instance;

	/// <summary>
	/// The Lite version: scenarios that are not in it cannot be played, and adverts are shown between rounds.
	/// </summary>
	public bool Demo_Mode = true;

	public PlayerTutorials Tutorials;

	private Nation controlling;
	private Dictionary<Nation, HashSet<string>> AutoAccept;

	public Nation Controlling
	{
		get { return this.controlling; }
		set
		{
			this.controlling = value;
			this.GetComponent<StrategicManager>().ParentNation = value;
		}
	}

	/// <summary>
	/// Resets the player for a new game (also run by Unity when the scene starts).
	/// </summary>
	public void Awake()
	{
		Instance = this;
		this.Controlling = null;
		this.Tutorials = new PlayerTutorials(this.Tutorials);
		this.AutoAccept = new Dictionary<Nation, HashSet<string>>();
		foreach (StrategicOrder order in this.GetComponents<StrategicOrder>())
		{
			// DestroyImmediate removes the orders at once rather than at the end of the frame, so
			// a GetComponents call later in the same frame no longer finds them.
			DestroyImmediate(order);
		}
	}

	public List<Corps> GetSelectedCorps()
	{
		List<Corps> result = new List<Corps>();
		foreach (Corps corps in WorldController.Instance.GetCorpsOf(this.Controlling))
		{
			if (corps.Selected)
			{
				result.Add(corps);
			}
		}
		return result;
	}

	public void AddContractToAutoAccept(Nation sender, string contractName)
	{
		if (!this.AutoAccept.ContainsKey(sender))
		{
			this.AutoAccept.Add(sender, new HashSet<string>());
		}
		// The first contract from a sender creates its set; a name added twice is stored once,
		// because it is a HashSet.
		this.AutoAccept[sender].Add(contractName);
	}

	public bool HasContractInAutoAccept(Nation sender, string contractName)
	{
		return this.AutoAccept.ContainsKey(sender) && this.AutoAccept[sender].Contains(contractName);
	}

	public void RemoveNationFromAutoAccept(Nation nation)
	{
		this.AutoAccept.Remove(nation);
	}

	/// <summary>
	/// The controlling nation, the auto-accepted contracts and the tutorials, for the savegame.
	/// </summary>
	public XmlElement GetXMLElement(XmlDocument document)
	{
		XmlElement element = document.CreateElement("player");
		// Controlling must be set before saving, because Awake leaves it null and its UID is read
		// here.
		element.SetAttribute("controlling", this.Controlling.GetComponent<UIDContainer>().UID);
		foreach (KeyValuePair<Nation, HashSet<string>> pair in this.AutoAccept)
		{
			foreach (string contractName in pair.Value)
			{
				XmlElement accept = document.CreateElement("autoAccept");
				accept.SetAttribute("nation", pair.Key.GetComponent<UIDContainer>().UID);
				accept.SetAttribute("contract", contractName);
				element.AppendChild(accept);
			}
		}
		element.AppendChild(this.Tutorials.GetXMLElement(document));
		return element;
	}

	public void ParseFromXML(XmlElement element)
	{
		// The nations must already be loaded, since both the controlling nation and the
		// auto-accept senders are looked up by UID through WorldController.
		this.Controlling = WorldController.Instance.GetNationByUID(element.GetAttribute("controlling"));
		foreach (XmlElement accept in element.GetElementsByTagName("autoAccept"))
		{
			this.AddContractToAutoAccept(WorldController.Instance.GetNationByUID(accept.GetAttribute("nation")), accept.GetAttribute("contract"));
		}
		this.Tutorials.ParseFromXML(element["tutorials"]);
	}
}
