using UnityEngine;

/// <summary>
/// Uses only base Technology behaviour, with no effects of its own.
/// </summary>
public class TechMilitaryEdTraining : Technology
{
    public TechMilitaryEdTraining():base()
    {
        
    }
}
