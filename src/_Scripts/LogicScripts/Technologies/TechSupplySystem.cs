using UnityEngine;

/// <summary>
/// Uses only base Technology behaviour, with no effects of its own.
/// </summary>
public class TechSupplySystem : Technology
{
    public TechSupplySystem():base()
    {
        
    }
}
