/*
 * Abstract base for strategic orders, which sit as components on the same GameObject as a
 * StrategicManager. Each round the manager calls ClearFromNulledCorps and DestroyIfNeeded, fills
 * or empties CorpsSet by priority and army type, then calls DoNextRound on active orders, which
 * hands CorpsSet and the subclass's target provinces to the manager's SpreadCorps. Subclasses
 * supply name, description, target provinces and whether a target nation is needed; the order's
 * state round-trips through XML.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Xml;

public abstract class StrategicOrder : MonoBehaviour, XMLManageable
{
	public Nation Target;
	/// <summary>
	/// Filled and emptied by the manager's DistributeCorps; a corps found in any order's set is not
	/// handed out again.
	/// </summary>
	public HashSet<Corps> CorpsSet;
	/// <summary>
	/// Only one type is written to XML, so if several flags are set, only the last one survives a
	/// save.
	/// </summary>
	public bool Armytype_UseAll;
	public bool Armytype_GuardsOnly;
	public bool Armytype_NoGuards;

	private bool Active_;
	public bool Active
	{
		get
		{
			return Active_;
		}
		set
		{
			Active_ = value;
			// Emptying the set frees these corps for other orders in the next distribution.
			if (!value)
				CorpsSet.Clear();
		}
	}

	//=======
	protected StrategicManager Manager;
	
	//=======
	void Awake ()
	{
		// Manager is taken from the same GameObject.
		CorpsSet = new HashSet<Corps>();
		Manager = GetComponent<StrategicManager>();
	}
	
	//=======
	public abstract string GetName ();
	public abstract string GetDescription ();

	//=======
	public virtual void DoNextRound ()
	{
        // Skipped when empty; SpreadCorps divides total org by the target province count.
        if (CorpsSet.Count > 0)
			Manager.SpreadCorps(CorpsSet, GetTargetProvinces());
	}

	//=======
	public float GetMaxOrg ()
	{
		// Sum of GetMaxOrgLand, which the manager compares with this order's share of the nation's
		// org.
		float org = 0f;
		foreach(Corps c in CorpsSet)
			org += c.GetMaxOrgLand();
		return org;
	}

	//=======
	public abstract bool NeedsTarget();
	/// <summary>
	/// Refused when an order of the same concrete type already exists and either neither needs a
	/// target, or both need one and the targets match.
	/// </summary>
	public virtual bool CanBeGiven (StrategicManager givenTo, out string errorMsg, Nation target = null)
	{
		StrategicOrder[] Orders = givenTo.GetComponents<StrategicOrder>();

		foreach (StrategicOrder order in Orders)
			if (order.GetType() == GetType())
			{
				if (!NeedsTarget() && !order.NeedsTarget())
				{
					errorMsg = "您现在不能添加此订单，因为已经存在类似订单.";
					return false;
				}
				else if (NeedsTarget() && order.NeedsTarget() && target == order.Target)
				{
					errorMsg = "您现在不能添加此订单，因为已经存在类似订单.";
					return false;
				}
			}
		// An out parameter must be assigned on every path, so success returns an empty message.
		errorMsg = string.Empty;
		return true;
	}

	//=======
	public virtual int GetPriority ()
	{
		// The manager runs distribution only for active orders whose priority equals the highest
		// found, starting from 0.
		return 0;
	}
	
	//=======
	public Nation GetNation ()
	{
		return Manager.ParentNation;
	}
	
	//=======
	public abstract HashSet<Province> GetTargetProvinces();

	//=======
	public virtual void DestroyIfNeeded ()
	{
		// If target is dead, destroy the order
		if (NeedsTarget())
			if (Target == null || !WorldController.Instance.Nations.Contains(Target))
				Destroy(this);
	}

	//=======
	public void ClearFromNulledCorps ()
	{
		// Destroyed Unity objects compare equal to null, so corps destroyed since the last round
		// are dropped here.
		List<Corps> tmp = new List<Corps>(CorpsSet);
		tmp.RemoveAll(item => item == null);
		CorpsSet = new HashSet<Corps>(tmp);
	}

	//=======
	#region XML Management
	/// <summary>
	/// Gets the XML element representing the object.
	/// </summary>
    public XmlElement GetXMLElement(XmlDocument document)
	{
		// Tagged with the concrete type name, so each order subclass gets its own element.
		XmlElement element = document.CreateElement(GetType().ToString());
		if (Target != null)
			element.SetAttribute("target", Target.GetComponent<UIDContainer>().UID);
		if (Armytype_UseAll)
			element.SetAttribute("type", "all");
		if (Armytype_GuardsOnly)
			element.SetAttribute("type", "guardsOnly");
		if (Armytype_NoGuards)
			element.SetAttribute("type", "noGuards");
		element.SetAttribute("active", Active.ToString());
		// Each corps is saved as a corpsUID child carrying its UID; ParseFromXML reads the first
		// corps element.
		XmlElement cs = document.CreateElement("corps");
		element.AppendChild(cs);
		foreach (Corps c in CorpsSet)
		{
			XmlElement a = document.CreateElement("corpsUID");
			a.SetAttribute("uid", c.GetComponent<UIDContainer>().UID);
			cs.AppendChild(a);
		}
		return element;
	}

	/// <summary>
	/// Parses the fields of the object from the XML.
	/// </summary>
	/// <param name="element">The XML element representing the object.</param>
	public void ParseFromXML(XmlElement element)
	{
		if (NeedsTarget())
			Target = WorldController.Instance.GetNationByUID(element.GetAttribute("target"));
		string type = element.GetAttribute("type");
		Armytype_UseAll = type == "all";
		Armytype_GuardsOnly = type == "guardsOnly";
		Armytype_NoGuards = type == "noGuards";
		// Setting false clears CorpsSet, so this runs before the saved corps are added.
		Active = bool.Parse(element.GetAttribute("active"));
		foreach (XmlElement c in element.GetElementsByTagName("corps")[0].ChildNodes)
			CorpsSet.Add(WorldController.Instance.GetCorpsByUID(c.GetAttribute("uid")));
	}
	#endregion
}
