/*
 * Technology subclass without overrides; inherits all research and saving logic.
 */
using UnityEngine;

public class TechDefMountains : Technology
{
    public TechDefMountains():base()
    {
        
    }
}
