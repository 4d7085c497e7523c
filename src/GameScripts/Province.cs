using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A map province. Corps standing on it are its direct child transforms.
/// </summary>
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

    /// <summary>
    /// Water that touches land (WorldGenerator.DetectBeaches).
    /// </summary>
    public bool Coast;

    private bool fogged;
    private bool selected;
    private static Province selectedProvince;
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

    /// <summary>
    /// One province at a time is selected: selecting one deselects the one before.
    /// </summary>
    public bool Selected
    {
        get { return this.selected; }
        set
        {
            if (value && selectedProvince != null && selectedProvince != this)
            {
                // The field is written directly rather than the property, so the other province
                // does not touch selectedProvince.
                selectedProvince.selected = false;
            }
            this.selected = value;
            // Deselecting the selected province clears the static pointer. Deselecting any other
            // province leaves the pointer as it is.
            selectedProvince = value ? this : selectedProvince == this ? null : selectedProvince;
        }
    }

    void Awake()
    {
        // AllResources includes inactive children as well.
        this.Neighbours = new HashSet<Province>();
        this.AllResources = new List<Resource>(this.GetComponentsInChildren<Resource>(true));
    }

    public Corps[] GetCorpsArray()
    {
        List<Corps> result = new List<Corps>();
        // Only direct children are checked; deeper descendants are not counted.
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
        return this.Count(corps => corps.OwnedBy == nation);
    }

    public int CountCorpsInBattle()
    {
        return this.Count(corps => corps.IsInBattle());
    }

    public int CountCorpsNotInBattleOf(Nation nation)
    {
        return this.Count(corps => corps.OwnedBy == nation && !corps.IsInBattle());
    }

    /// <summary>
    /// Corps of the nation that neither fight nor march off.
    /// </summary>
    public int CountStandingCorpsNotInBattleOf(Nation nation)
    {
        return this.Count(corps => corps.OwnedBy == nation && !corps.IsInBattle() && !corps.HasMoveOrder());
    }

    private int Count(System.Predicate<Corps> match)
    {
        return System.Array.FindAll(this.GetCorpsArray(), match).Length;
    }

    public List<Nation> GetNationsOnIt()
    {
        List<Nation> result = new List<Nation>();
        foreach (Corps corps in this.GetCorpsArray())
        {
            // Each nation appears once, in the order of its first corps.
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
        return this.Count(corps => corps.OwnedBy == nation && corps.IsInBattleDefender()) > 0;
    }

    /// <summary>
    /// Whether the nation may not enter this province: it is held by a nation that is neither at war with it nor its ally.
    /// </summary>
    public bool AbandonedBy(Nation nation)
    {
        // A province without a controller, or one the nation controls itself, is never barred.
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

    /// <summary>
    /// The owner's colour (white without owner), water in its own blue (lighter on the coast); darker where fogged.
    /// </summary>
    public void UpdateColor()
    {
        this.ShowColor(!this.Terrain.Water ? this.color : this.Coast ? new Color(0.45f, 0.65f, 0.95f) : new Color(0.2f, 0.4f, 0.8f));
    }

    /// <summary>
    /// Shows the colour on the map, darker where the province is fogged.
    /// </summary>
    public void ShowColor(Color shown)
    {
        // A fogged province is shown halfway between its colour and black.
        this.SpriteRenderer.color = this.Fogged ? Color.Lerp(shown, Color.black, 0.5f) : shown;
    }

    /// <summary>
    /// A corps at war with the controller takes the province when no corps of the controller or its allies is left in it.
    /// </summary>
    public void UpdateControllingNation()
    {
        Nation taker = null;
        foreach (Corps corps in this.GetCorpsArray())
        {
            // A single corps of the controller or of its ally stops the takeover at once.
            // Otherwise the last corps at war with the controller, in child order, becomes the
            // taker. Water never changes hands.
            if (corps.OwnedBy == this.ControlledBy || corps.OwnedBy.Diplomacy.HasActive<ContractAlliance>(corps.OwnedBy, this.ControlledBy))
            {
                return;
            }
            if (!this.Terrain.Water && (this.ControlledBy == null || MilitaryController.Instance.AtWar(corps.OwnedBy, this.ControlledBy)))
            {
                taker = corps.OwnedBy;
            }
        }
        if (taker != null)
        {
            WorldController.Instance.SetProvinceController(this, taker);
        }
    }

    /// <summary>
    /// Shows one army symbol with all divisions on the province, none where it is fogged.
    /// </summary>
    public void UpdateArmySymbol()
    {
        Corps[] corpsArray = this.GetCorpsArray();
        int divisions = 0;
        foreach (Corps corps in corpsArray)
        {
            divisions += corps.Divisions.Count;
        }
        for (int i = 0; i < corpsArray.Length; i++)
        {
            // Only the first corps shows its symbol, carrying the total division count. Corps with
            // 3 and 2 divisions show "5".
            corpsArray[i].ArmySymbol.gameObject.SetActive(i == 0 && !this.Fogged);
            if (i == 0)
            {
                corpsArray[i].ArmySymbol.UpdateData();
                corpsArray[i].ArmySymbol.SetText(divisions.ToString());
            }
        }
    }

    /// <summary>
    /// A border piece on the edge to each neighbour of another owner: black between two nations (drawn by the lower
    /// province of the two), grey towards water and land without owner.
    /// </summary>
    public void GetBorderPositions(out List<Vector2> positions, out List<Vector3> rotations, out List<Vector3> scales, out List<Color> colors)
    {
        positions = new List<Vector2>();
        rotations = new List<Vector3>();
        scales = new List<Vector3>();
        colors = new List<Color>();
        float width = WorldController.Instance.Width * 0.5f;
        foreach (Province neighbour in this.Neighbours)
        {
            Vector2 delta = neighbour.transform.position - this.transform.position;
            // An unowned province draws nothing. Between two owners only the lower province draws,
            // or the left one at equal height, so each edge is drawn once. Towards unowned land or
            // water the owned side always draws.
            if (this.OwnedBy == null || neighbour.OwnedBy == this.OwnedBy || (neighbour.OwnedBy != null && (delta.y < 0 || (delta.y == 0 && delta.x < 0))))
            {
                continue;
            }
            // Here width is Width × 0.5 world units. A gap longer than half of it is taken the
            // other way round the horizontal wrap: with width 20, a dx of 18 becomes -2.
            if (System.Math.Abs(delta.x) > width / 2)
            {
                delta.x -= System.Math.Sign(delta.x) * width;
            }
            // The piece sits halfway between the two centres. The extra 90 degrees turns its long
            // 0.3 side along the shared edge, across the line between the centres.
            positions.Add(delta / 2);
            rotations.Add(new Vector3(0, 0, (float)(System.Math.Atan2(delta.y, delta.x) * 180 / System.Math.PI) + 90));
            scales.Add(new Vector3(0.3f, 0.04f, 1));
            colors.Add(neighbour.OwnedBy != null ? Color.black : new Color(0.3f, 0.3f, 0.3f));
        }
    }
}
