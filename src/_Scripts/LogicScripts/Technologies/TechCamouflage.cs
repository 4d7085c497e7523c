/*
 * Technology subclass adding no behavior; research progress comes from base Technology.
 */
using UnityEngine;

public class TechCamouflage : Technology
{
    public TechCamouflage():base()
    {
        
    }
}
