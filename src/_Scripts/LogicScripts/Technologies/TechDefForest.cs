/*
 * Empty Technology subclass; level and research handled by the base.
 */
using UnityEngine;

public class TechDefForest : Technology
{
    public TechDefForest():base()
    {
        
    }
}
