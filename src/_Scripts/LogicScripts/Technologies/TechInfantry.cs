/*
 * Applies the infantry research level to the owner's divisions that are not hard targets.
 * Buildable templates whose required infantry level has been reached are unlocked; buildable
 * templates, placeable templates and fielded divisions all get their modernizer level set and
 * values recalculated; GetDescription lists what the next level will unlock.
 */
using UnityEngine;

public class TechInfantry : Technology
{
    public TechInfantry():base()
    {
        
    }

	public override void Init ()
	{
		// Init only reapplies effects, so a loaded Level restores unlocks and modernizer values.
		ActivateEffects();
	}

	public override void ActivateEffects()
	{
		base.ActivateEffects();
		foreach(GameObject g in GetOwner().Production.BuildableDivisions)
		{
			Division d = g.GetComponent<Division>();
			// Unlocking here is one-way; e.g. RequiredInfTechLvl 2 unlocks at Level 2 or above.
			if (d.RequiredInfTechLvl <= Level && !d.HardTarget)
			{
				d.GetComponent<Buildable>().Locked = false;
			}
		}
		foreach(GameObject g in GetOwner().Production.BuildableDivisions)
		{
			Division d = g.GetComponent<Division>();
			if (!d.HardTarget)
			{
				d.GetComponent<DivisionModernizer>().CurrentLevel = Level;
				d.GetComponent<DivisionModernizer>().CalculateFinalValues(false);
			}
		}
		foreach(GameObject g in GetOwner().Production.PlacableDivisions)
		{
			Division d = g.GetComponent<Division>();
			if (!d.HardTarget)
			{
				d.GetComponent<DivisionModernizer>().CurrentLevel = Level;
				d.GetComponent<DivisionModernizer>().CalculateFinalValues(true);
			}
		}
		foreach(Division d in WorldController.Instance.GetDivisionsOf(GetOwner()))
		{
			if (!d.HardTarget)
			{
				d.GetComponent<DivisionModernizer>().CurrentLevel = Level;
				d.GetComponent<DivisionModernizer>().CalculateFinalValues(true);
				// Fielded corps currently on water terrain get the water-entry handling again
				// after recalculation.
				if (d.GetCorps().GetPlace().Terrain.Water)
					d.GetCorps().OnEnteringWater(50);
			}
		}
	}

	public override string GetDescription ()
	{
		string names = string.Empty;
		foreach(GameObject d in GetOwner().Production.BuildableDivisions)
		{
			Division div = d.GetComponent<Division>();
			// Only divisions needing exactly Level+1 are listed: at Level 1, those requiring 2,
			// joined with commas.
			if (div.RequiredInfTechLvl == Level+1 && !div.HardTarget)
			{
				if (names != string.Empty)
					names += ", ";
				names += div.DivisionName;
			}
		}
		return "新部门 可用的:\n" + names;
	}
}
