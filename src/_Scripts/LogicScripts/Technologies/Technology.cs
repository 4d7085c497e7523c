/*
 * Research component for a nation. While active, DoNextRound counts TimeLeft down and raises Level
 * when it reaches zero, then either restarts the countdown or stops. Subclasses override Init and
 * ActivateEffects to apply a level's effects. UpdateLockedState unlocks the technology once its
 * prerequisites are met, and lock, level, active state and countdown are saved to and read from
 * XML attributes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Xml;

public class Technology : MonoBehaviour, XMLManageable
{
	public string TechName;
	public string Description;
	public int Level;
	public int MaxLevel;
	public int NeededTime;
	public int TimeLeft;
	public float MoneyCostsPerRound;
	
	private bool active;
	public bool Active
	{
		get { return active; }
		set
		{
			active = value;
			// Activating restarts the countdown at the full NeededTime.
			if (active)
			{
				TimeLeft = NeededTime;
			}
		}
	}
	
	public bool Locked;
	public bool Placeholder;

	public Color Color;
    
    public List<Technology> RequiresFully;
	public List<Technology> RequiresOneLevel;

	private Nation owner;
	
	//=========================
	public Technology()
	{
		
	}
	//=========================
	public virtual void DoNextRound()
	{
		if(Active)
		{
			if (Level < MaxLevel)
			{
				TimeLeft--;
				if(TimeLeft == 0)
				{
					Level++;
					// Research stops at MaxLevel, and for nations the player does not control
					// after every level. With NeededTime 3, three rounds raise Level by one, then
					// the player's countdown resets to 3.
					if (Level == MaxLevel || owner != Player.Instance.Controlling)
					{
						Active = false;
						TimeLeft = 0;
					}
					else
					{
						TimeLeft = NeededTime;
					}
				}
			}
		}
	}
	//=========================
	public virtual void ActivateEffects()
	{
	}
	//=========================
	protected Nation GetOwner()
	{
		// Requires the hierarchy Nation > intermediate object > technology.
		return transform.parent.parent.GetComponent<Nation>();
	}
	//=========================
	public void UpdateLockedState()
	{
		if (owner == null)
			owner = GetOwner();

		// Returns early while any RequiresFully tech is below its MaxLevel or any RequiresOneLevel
		// tech is at Level 0; with empty lists it unlocks at once.
		if (Locked)
		{
			bool OK = true;
			foreach (Technology tech in RequiresFully)
			{
				if (owner.Research.GetTech(tech).Level < owner.Research.GetTech(tech).MaxLevel)
				{
					return;
				}
			}
			foreach (Technology tech in RequiresOneLevel)
			{
				if (owner.Research.GetTech(tech).Level == 0)
				{
					return;
				}
			}
			Locked = !OK;
		}
	}
	//=========================
	public virtual string GetDescription ()
	{
		return Description;
	}
	//=========================
	public virtual void Init ()
	{
	}

	//=========================
	// Save- and Loadsystem
	#region XML Management
	/// <summary>
	/// Gets the XML element representing the object.
	/// </summary>
    public XmlElement GetXMLElement(XmlDocument document)
	{
		// Spaces in TechName become underscores, since XML element names cannot contain spaces.
		XmlElement tech = document.CreateElement(TechName.Replace(' ', '_'));
		tech.SetAttribute("locked", Locked.ToString());
		tech.SetAttribute("level", Level.ToString());
		tech.SetAttribute("active", Active.ToString());
		tech.SetAttribute("timeLeft", TimeLeft.ToString());
		return tech;
	}

	/// <summary>
	/// Parses the fields of the object from the XML.
	/// </summary>
	/// <param name="element">The XML element representing the object.</param>
	public void ParseFromXML(XmlElement element)
	{
		Locked = bool.Parse(element.GetAttribute("locked"));
		Level = int.Parse(element.GetAttribute("level"));
		// The Active setter resets TimeLeft to NeededTime when true, so the saved countdown is
		// read after it.
		Active = bool.Parse(element.GetAttribute("active"));
		TimeLeft = int.Parse(element.GetAttribute("timeLeft"));
	}
	#endregion
}
