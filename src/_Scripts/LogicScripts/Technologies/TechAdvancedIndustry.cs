/*
 * Technology subclass with no behavior of its own; base Technology does everything.
 */
using UnityEngine;

public class TechAdvancedIndustry : Technology
{
    public TechAdvancedIndustry():base()
    {
        
    }
}
