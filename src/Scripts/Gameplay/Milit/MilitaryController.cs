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

    /// <summary>
    /// Makes a corps of the divisions (built ones leave the owner's placeable divisions) on the province.
    /// </summary>
    public Corps CreateCorps(Province province, Nation owner, IEnumerable<Division> divisions)
    {
        Corps corps = Instantiate(this.PrefabCorps).GetComponent<Corps>();
        corps.transform.SetParent(province.transform);
        corps.transform.localPosition = Vector3.zero;
        corps.OwnedBy = owner;
        corps.OldPlace = province;
        foreach (Division division in divisions)
        {
            owner.Production.PlacableDivisions.Remove(division.gameObject);
            division.transform.SetParent(corps.transform);
            division.OwnedBy = owner;
            corps.Divisions.Add(division);
        }
        WorldController.Instance.CorpsList.Add(corps);
        if (province.Terrain.Water)
        {
            corps.OnEnteringWater();
        }
        province.UpdateArmySymbol();
        return corps;
    }

    public void GiveOrderMove(Corps corps, Province target)
    {
        if (target != corps.GetMoveTarget() && corps.IsInBattleAttacker())
        {
            corps.CancelAttack();
        }
        corps.MoveTo(target);
    }

    public void SplitCorps(Division[] divisions)
    {
        if (divisions.Length == 0 || divisions.Length == divisions[0].GetCorps().Divisions.Count)
        {
            return;
        }
        Corps corps = divisions[0].GetCorps();
        foreach (Division division in divisions)
        {
            corps.Divisions.Remove(division);
        }
        this.CreateCorps(corps.GetPlace(), corps.OwnedBy, divisions);
    }

    /// <summary>
    /// Sends the corps' divisions back to the owner's placeable divisions and deletes the corps.
    /// </summary>
    public void SuspendCorps(Corps corps)
    {
        if (corps.GetPlace().Terrain.Water)
        {
            corps.OnEnteringLand();
        }
        foreach (Division division in corps.Divisions)
        {
            division.transform.SetParent(corps.OwnedBy.Production.transform);
            corps.OwnedBy.Production.PlacableDivisions.Add(division.gameObject);
        }
        this.DeleteCorps(corps);
    }

    public void DeleteCorps(Corps corps)
    {
        Province place = corps.GetPlace();
        corps.LeaveAllBattles();
        WorldController.Instance.CorpsList.Remove(corps);
        DestroyImmediate(corps.gameObject);
        place.UpdateArmySymbol();
    }

    public bool AtWar(Nation a, Nation b)
    {
        return a != b && a.Diplomacy.HasActive<ContractWar>(a, b);
    }

    /// <summary>
    /// The corps on the province that fight the corps' owner (surrendered ones do not).
    /// </summary>
    public List<Corps> GetEnemies(Corps corps, Province place)
    {
        List<Corps> result = new List<Corps>();
        foreach (Corps other in place.GetCorpsArray())
        {
            if (!other.Surrendered && this.AtWar(corps.OwnedBy, other.OwnedBy))
            {
                result.Add(other);
            }
        }
        return result;
    }

    private bool MovedIntoEnemies(Corps corps)
    {
        return corps.OldPlace != null && corps.OldPlace != corps.GetPlace() && !corps.IsInBattle() && this.GetEnemies(corps, corps.GetPlace()).Count > 0;
    }

    /// <summary>
    /// Beaten corps (no organisation left) retreat, or are destroyed where there is nowhere to go.
    /// </summary>
    public void CheckForRetreats()
    {
        foreach (Corps corps in new List<Corps>(WorldController.Instance.CorpsList))
        {
            if (corps.IsInBattle() && corps.GetOrg() <= 0)
            {
                corps.Retreat();
            }
        }
    }

    public void DeleteObsoleteBattles()
    {
        foreach (Battle battle in new List<Battle>(this.Battles))
        {
            if (battle.DestroyNeeded())
            {
                battle.DestroySelf();
            }
        }
    }

    /// <summary>
    /// Hostile fleets block a sea: a corps that sails into it ends its course there.
    /// </summary>
    public void CheckForSeaBlockades()
    {
        foreach (Corps corps in WorldController.Instance.CorpsList)
        {
            if (corps.GetPlace().Terrain.Water && this.MovedIntoEnemies(corps))
            {
                corps.MoveTo(corps.GetPlace());
            }
        }
    }

    /// <summary>
    /// A corps that moved into a province with enemies goes back where it came from and attacks them from there.
    /// </summary>
    public void CheckForNewBattles()
    {
        foreach (Corps corps in WorldController.Instance.CorpsList)
        {
            if (!this.MovedIntoEnemies(corps))
            {
                continue;
            }
            Province target = corps.GetPlace();
            corps.transform.SetParent(corps.OldPlace.transform, true);
            corps.WorldIsDirty = true;
            if (target.Terrain.Water && !corps.OldPlace.Terrain.Water)
            {
                corps.OnEnteringLand();
            }
            if (!target.Terrain.Water && corps.OldPlace.Terrain.Water)
            {
                corps.OnEnteringWater();
            }
            Battle battle = this.Battles.Find(b => b.Attackers[0].GetPlace() == corps.OldPlace && b.Defenders[0].GetPlace() == target);
            if (battle == null)
            {
                battle = Instantiate(this.PrefabBattle).GetComponent<Battle>();
                battle.transform.SetParent(this.transform);
                foreach (Corps enemy in this.GetEnemies(corps, target))
                {
                    battle.LetJoinAsDefender(enemy);
                }
                this.Battles.Add(battle);
            }
            battle.LetJoinAsAttacker(corps);
        }
    }

    /// <summary>
    /// Corps in an attacked province that fight the attackers join its defence.
    /// </summary>
    public void CheckForJoiningBattles()
    {
        foreach (Battle battle in this.Battles)
        {
            foreach (Corps corps in battle.Defenders[0].GetPlace().GetCorpsArray())
            {
                if (!corps.IsInBattle() && !corps.Surrendered && this.AtWar(corps.OwnedBy, battle.Attackers[0].OwnedBy))
                {
                    battle.LetJoinAsDefender(corps);
                }
            }
        }
    }

    /// <summary>
    /// Surrendered corps that stand among enemies are taken prisoner.
    /// </summary>
    public void ManageSurrenders()
    {
        foreach (Corps corps in new List<Corps>(WorldController.Instance.CorpsList))
        {
            if (corps.Surrendered && this.GetEnemies(corps, corps.GetPlace()).Count > 0)
            {
                WorldController.Instance.CreateFieldSymbol(corps.transform.position, corps.DeathSymbol, 0.35f);
                this.DeleteCorps(corps);
            }
        }
    }

    /// <summary>
    /// Gives each battle its emitters and shows them only where the province is not fogged.
    /// </summary>
    public void ManageEmitters()
    {
        foreach (Battle battle in this.Battles)
        {
            if (battle.Emitters.Count == 0)
            {
                battle.CreateParticleEmitters();
            }
            foreach (BattleParticles emitter in battle.Emitters)
            {
                emitter.SetPSActive(!emitter.GetSource().Fogged);
                emitter.SetLightActive(!emitter.GetSource().Fogged);
            }
        }
    }

    /// <summary>
    /// The missiles targeted last round strike: the corps in the target province are destroyed.
    /// </summary>
    public void ExecuteICBMs()
    {
        foreach (Transform icon in WorldController.Instance.ContainerICBMGfx.transform)
        {
            foreach (Corps corps in this.GetICBMTarget(icon).GetCorpsArray())
            {
                this.DeleteCorps(corps);
            }
            GameObject particles = Instantiate(WorldController.Instance.PrefabICBMParticles, icon.position, Quaternion.identity);
            particles.transform.SetParent(this.transform, true);
            Destroy(icon.gameObject);
        }
    }

    /// <summary>
    /// The province that an ICBM icon (WorldController.CreateICBMIcon) marks as the missile's target.
    /// </summary>
    public Province GetICBMTarget(Transform icon)
    {
        foreach (Province province in WorldController.Instance.Provinces)
        {
            if (province.transform.position == icon.position)
            {
                return province;
            }
        }
        return null;
    }

    /// <summary>
    /// Corps out of battle in their own or allied land win back a fifth of their organisation.
    /// </summary>
    public void RegenerateCorps()
    {
        foreach (Corps corps in WorldController.Instance.CorpsList)
        {
            Nation controller = corps.GetPlace().ControlledBy;
            if (!corps.IsInBattle() && (controller == corps.OwnedBy || corps.OwnedBy.Diplomacy.HasActive<ContractAlliance>(corps.OwnedBy, controller)))
            {
                foreach (Division division in corps.Divisions)
                {
                    division.Organisation = Mathf.Clamp(division.Organisation + division.MaxOrganisation * 0.2f, 0, division.MaxOrganisation);
                }
            }
        }
    }
}
