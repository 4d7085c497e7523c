/*
 * Scene-wide game switches and manpower rates, reached through Instance, which the last awakened
 * copy sets.
 */
using UnityEngine;

public class WorldSettings : MonoBehaviour
{
    public static WorldSettings Instance;

    public bool AI_Enabled = true;
    public bool FogOfWar = true;
    public float ManpowerRatePerCS;
    public float ManpowerRatePerProvince;

    void Awake()
    {
        Instance = this;
    }
}
