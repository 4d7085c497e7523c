/*
 * Technology subclass without overrides; the base class drives all its behavior.
 */
using UnityEngine;

public class TechEarlyIndustry : Technology
{
    public TechEarlyIndustry():base()
    {
        
    }
}
