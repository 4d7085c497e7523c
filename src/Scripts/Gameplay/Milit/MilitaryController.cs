using System.Collections.Generic;
using UnityEngine;

public class MilitaryController : MonoBehaviour
{
    public static MilitaryController Instance;

    public GameObject PrefabCorps;
    public GameObject PrefabBattle;
    public GameObject PrefabBattleParticles;
    public GameObject PrefabBattleParticlesWater;

    public List<Battle> Battles = new List<Battle>();

    void Awake()
    {
        Instance = this;
        this.Battles = new List<Battle>();
    }

    public void GiveOrderMove(Corps corps, Province target)
    {
        throw new System.NotImplementedException("Military (GiveOrderMove)");
    }

    public void SplitCorps(Division[] divisions)
    {
        throw new System.NotImplementedException("Military (SplitCorps)");
    }

    public void SuspendCorps(Corps corps)
    {
        throw new System.NotImplementedException("Military (SuspendCorps)");
    }

    public void DeleteCorps(Corps corps)
    {
        throw new System.NotImplementedException("Military (DeleteCorps)");
    }

    public void CheckForRetreats()
    {
        throw new System.NotImplementedException("Military (CheckForRetreats)");
    }

    public void DeleteObsoleteBattles()
    {
        throw new System.NotImplementedException("Military (DeleteObsoleteBattles)");
    }

    public void CheckForSeaBlockades()
    {
        throw new System.NotImplementedException("Military (CheckForSeaBlockades)");
    }

    public void CheckForNewBattles()
    {
        throw new System.NotImplementedException("Military (CheckForNewBattles)");
    }

    public void CheckForJoiningBattles()
    {
        throw new System.NotImplementedException("Military (CheckForJoiningBattles)");
    }

    public void ManageSurrenders()
    {
        throw new System.NotImplementedException("Military (ManageSurrenders)");
    }

    public void ManageEmitters()
    {
        throw new System.NotImplementedException("Military (ManageEmitters)");
    }

    public void ExecuteICBMs()
    {
        throw new System.NotImplementedException("Military (ExecuteICBMs)");
    }

    public void RegenerateCorps()
    {
        throw new System.NotImplementedException("Military (RegenerateCorps)");
    }
}
