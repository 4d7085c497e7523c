using System.Collections.Generic;
using UnityEngine;

public class Province : MonoBehaviour
{
    public Nation OwnedBy;
    public Nation ControlledBy;
    public TerrainType Terrain;
    public HashSet<Province> Neighbours = new HashSet<Province>();
    public List<Resource> AllResources = new List<Resource>();

    public Resource ResourceCivilStructures;
    public Resource ResourceIndustry;
    public Resource ResourceManpower;

    public ProvinceEnhancement EnhancementCS;
    public ProvinceEnhancement EnhancementIndustry;
    public ProvinceEnhancement EnhancementMaterial;
    public ProvinceEnhancement EnhancementFortress;

    public SpriteRenderer SpriteRenderer;

    /// <summary>
    /// 1 for the provinces that CompressMap made bigger (lakes and their shores), 0 otherwise.
    /// </summary>
    public int ScaleLevel;

    private bool fogged;
    private bool selected;
    private Color color = Color.white;

    public Plot plot_type
    {
        get { return this.Terrain.Water ? Plot.Sea : Plot.Land; }
    }

    public bool Fogged
    {
        get { return this.fogged; }
        set { this.fogged = value; }
    }

    public bool Selected
    {
        get { return this.selected; }
        set { this.selected = value; }
    }

    void Awake()
    {
        this.Neighbours = new HashSet<Province>();
        this.AllResources = new List<Resource>(this.GetComponentsInChildren<Resource>(true));
    }

    public Corps[] GetCorpsArray()
    {
        List<Corps> result = new List<Corps>();
        foreach (Transform child in this.transform)
        {
            Corps corps = child.GetComponent<Corps>();
            if (corps != null)
            {
                result.Add(corps);
            }
        }
        return result.ToArray();
    }

    public int CountCorps()
    {
        return this.GetCorpsArray().Length;
    }

    public int CountCorpsOf(Nation nation)
    {
        int count = 0;
        foreach (Corps corps in this.GetCorpsArray())
        {
            if (corps.OwnedBy == nation)
            {
                count++;
            }
        }
        return count;
    }

    public int CountCorpsInBattle()
    {
        int count = 0;
        foreach (Corps corps in this.GetCorpsArray())
        {
            if (corps.IsInBattle())
            {
                count++;
            }
        }
        return count;
    }

    public int CountCorpsNotInBattleOf(Nation nation)
    {
        int count = 0;
        foreach (Corps corps in this.GetCorpsArray())
        {
            if (corps.OwnedBy == nation && !corps.IsInBattle())
            {
                count++;
            }
        }
        return count;
    }

    /// <summary>
    /// Corps of the nation that neither fight nor march off.
    /// </summary>
    public int CountStandingCorpsNotInBattleOf(Nation nation)
    {
        int count = 0;
        foreach (Corps corps in this.GetCorpsArray())
        {
            if (corps.OwnedBy == nation && !corps.IsInBattle() && !corps.HasMoveOrder())
            {
                count++;
            }
        }
        return count;
    }

    public List<Nation> GetNationsOnIt()
    {
        List<Nation> result = new List<Nation>();
        foreach (Corps corps in this.GetCorpsArray())
        {
            if (!result.Contains(corps.OwnedBy))
            {
                result.Add(corps.OwnedBy);
            }
        }
        return result;
    }

    public bool HasMoreThan1Nation()
    {
        return this.GetNationsOnIt().Count > 1;
    }

    /// <summary>
    /// Whether a corps of the nation defends this province in a battle.
    /// </summary>
    public bool IsDefendedBy(Nation nation)
    {
        foreach (Corps corps in this.GetCorpsArray())
        {
            if (corps.OwnedBy == nation && corps.IsInBattleDefender())
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Whether the nation may not enter this province: it is held by a nation that is neither at war with it nor its ally.
    /// </summary>
    public bool AbandonedBy(Nation nation)
    {
        if (this.ControlledBy == null || this.ControlledBy == nation)
        {
            return false;
        }
        return !nation.Diplomacy.HasActive<ContractWar>(nation, this.ControlledBy) && !nation.Diplomacy.HasActive<ContractAlliance>(nation, this.ControlledBy);
    }

    public bool IsBeach()
    {
        if (this.Terrain.Water)
        {
            return false;
        }
        foreach (Province neighbour in this.Neighbours)
        {
            if (neighbour.Terrain.Water)
            {
                return true;
            }
        }
        return false;
    }

    public List<ProvinceEnhancement> GetEnhancements()
    {
        return new List<ProvinceEnhancement> { this.EnhancementCS, this.EnhancementIndustry, this.EnhancementMaterial, this.EnhancementFortress };
    }

    public void SetColor(Color color)
    {
        this.color = color;
        this.UpdateColor();
    }

    public void UpdateColor()
    {
        throw new System.NotImplementedException("Province colour (world generation)");
    }

    public void UpdateControllingNation()
    {
        throw new System.NotImplementedException("Province controller (military)");
    }

    public void UpdateArmySymbol()
    {
        throw new System.NotImplementedException("Province army symbol (military)");
    }

    public void GetBorderPositions(out List<Vector2> positions, out List<Vector3> rotations, out List<Vector3> scales, out List<Color> colors)
    {
        throw new System.NotImplementedException("Province borders (world generation)");
    }
}
