/*
 * Base component for a nation's time-limited aim toward one TargetNation. Duration starts at 20 in
 * Awake. The aim is obsolete once the target is null or Duration reaches zero, and subclasses add
 * their own conditions. Target UID and duration are saved to and read from XML.
 */
using System;
using System.Xml;
using UnityEngine;

public abstract class LocalAim : MonoBehaviour, XMLManageable
{
	public virtual bool IsObsolete()
	{
		return this.TargetNation == null || this.Duration <= 0;
	}

	public Nation GetNation()
	{
		return base.GetComponent<Nation>();
	}

	private void Awake()
	{
		this.Duration = 20;
	}

	public XmlElement GetXMLElement(XmlDocument document)
	{
		XmlElement element = document.CreateElement(base.GetType().Name);
		element.SetAttribute("target", this.TargetNation.GetComponent<UIDContainer>().UID);
		element.SetAttribute("duration", this.Duration.ToString());
		return element;
	}

	public void ParseFromXML(XmlElement element)
	{
		this.TargetNation = WorldController.Instance.GetNationByUID(element.GetAttribute("target"));
		this.Duration = int.Parse(element.GetAttribute("duration"));
		if (this.TargetNation == null)
		{
			UnityEngine.Object.Destroy(this);
		}
	}

	public Nation TargetNation;

	public int Duration;
}
