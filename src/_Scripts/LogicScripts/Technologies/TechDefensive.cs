/*
 * Empty Technology subclass; research, locking and saving come from Technology.
 */
using UnityEngine;

public class TechDefensive : Technology
{
    public TechDefensive():base()
    {
        
    }
}
