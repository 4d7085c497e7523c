/*
 * Component that carries a single float Bonus; it has no logic.
 */
using UnityEngine;

public class TechWithBonus : MonoBehaviour
{
    public float Bonus;
    
    public TechWithBonus()
    {
        
    }
}
