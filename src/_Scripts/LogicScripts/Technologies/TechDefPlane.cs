/*
 * Technology subclass with no added logic; base Technology handles everything.
 */
using UnityEngine;

public class TechDefPlane : Technology
{
    public TechDefPlane():base()
    {
        
    }
}
