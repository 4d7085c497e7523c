using UnityEngine;

/// <summary>
/// Uses only base Technology behaviour, with no effects of its own.
/// </summary>
public class TechMetal : Technology
{
    public TechMetal():base()
    {
        
    }
}
