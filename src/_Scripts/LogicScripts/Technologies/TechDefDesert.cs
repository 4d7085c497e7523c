/*
 * Technology subclass with no overrides; all logic lives in Technology.
 */
using UnityEngine;

public class TechDefDesert : Technology
{
    public TechDefDesert():base()
    {
        
    }
}
