using UnityEngine;

/// <summary>
/// Uses only base Technology behaviour, with no effects of its own.
/// </summary>
public class TechMaterial : Technology
{
    public TechMaterial():base()
    {
        
    }
}
