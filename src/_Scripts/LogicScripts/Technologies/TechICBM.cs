/*
 * Unlocks the owner's ICBM prefab for building once Level reaches MaxLevel, both at Init and on
 * each activation.
 */
using UnityEngine;

public class TechICBM : Technology
{
	public TechICBM():base()
	{
	}

	public override void Init ()
	{
		base.Init ();
		ActivateEffects();
	}

	public override void ActivateEffects ()
	{
		base.ActivateEffects ();
		if (Level == MaxLevel)
		{
			GetOwner().Production.PrefabICBM.GetComponent<Buildable>().Locked = false;
		}
	}
}
