/*
 * Builds a new map in WorldController.Instance. It lays out provinces on a grid of shifted rows,
 * links each province to its neighbours, and paints random patches of terrain over plains. Nations
 * then grow over the land in turns, and the last steps fill in resources, coasts, connected
 * waters, aims and starting stocks. GenerateWorld runs the steps in an order the later ones rely
 * on: terrain spreads through neighbour links, and starting stocks count owned provinces.
 * Provinces are picked at random from lists that Sorted puts in row order, so a fixed seed gives
 * the same world.
 */
using System.Collections.Generic;
using UnityEngine;

public class WorldGenerator : MonoBehaviour
{
    public static WorldGenerator Instance;

    public GameObject ContainerNations;
    public GameObject ContainerProvinces;

    public GameObject TerrainPlanePrefab;
    public GameObject TerrainWaterPrefab;
    public GameObject TerrainForestPrefab;
    public GameObject TerrainMountainsPrefab;
    public GameObject TerrainDesertPrefab;

    /// <summary>
    /// Forest patches per province: 0.05 on a 20 by 20 map gives 20 forest patches, plus 10 each of
    /// mountains and desert. The two sizes are cast to int and bound a patch's province count, both
    /// ends included.
    /// </summary>
    public float Amount_Of_Forests;
    public float Size_Min_Forests;
    public float Size_Max_Forests;

    void Awake()
    {
        Instance = this;
    }

    public void GenerateWorld(int width, int height, int amountNations)
    {
        WorldController world = WorldController.Instance;
        for (int i = 0; i < height; i++)
        {
            for (int j = 0; j < width; j++)
            {
                // Odd rows shift a quarter unit to the right, and rows lie 0.36 apart, so row 1,
                // column 2 lands at (1.25, 0.36). DetectProvinceNeighbours and CompressMap turn
                // positions back into grid cells with the same numbers.
                world.CreateProvince().transform.position = new Vector2(j * 0.5f + (i % 2) * 0.25f, i * 0.36f);
            }
        }
        // Links must exist before any terrain is painted, because patches grow through them. The
        // grid there is sized from WorldController.Instance.Width and Height, not from these
        // arguments, so those must already hold the same values.
        this.DetectProvinceNeighbours(world.WorldEffect);
        int count = width * height;
        int patches = (int)(this.Amount_Of_Forests * count);
        // Water goes first: one lake per 16 provinces, each 2 to 6 provinces, so 400 provinces
        // give 25 lakes. Later calls paint only plains, so no terrain overwrites water or another
        // patch.
        this.CreateTerrain(this.TerrainWaterPrefab, count / 16, 2, 6);
        this.CreateTerrain(this.TerrainForestPrefab, patches, (int)this.Size_Min_Forests, (int)this.Size_Max_Forests);
        this.CreateTerrain(this.TerrainMountainsPrefab, patches / 2, (int)this.Size_Min_Forests, (int)this.Size_Max_Forests);
        this.CreateTerrain(this.TerrainDesertPrefab, patches / 2, (int)this.Size_Min_Forests, (int)this.Size_Max_Forests);

        //Each nation starts on a free land province and takes a free land neighbour in turn, until no land is left.
        List<Province> land = Sorted(world.Provinces).FindAll(p => !p.Terrain.Water);
        // fronts[n] is paired with world.Nations[n], so Nations must hold just the nations made in
        // this loop, in creation order.
        List<List<Province>> fronts = new List<List<Province>>();
        for (int n = 0; n < amountNations && land.Count > 0; n++)
        {
            Province start = land[Random.Range(0, land.Count)];
            // Removing the start keeps two nations from sharing it. Every nation takes its start
            // in the first pass, before any other nation takes a second province.
            land.Remove(start);
            Nation nation = world.CreateNation();
            nation.SetColor(Random.Range(0.1f, 0.9f), Random.Range(0.1f, 0.9f), Random.Range(0.1f, 0.9f));
            fronts.Add(new List<Province> { start });
        }
        bool grown = true;
        // Each pass, every nation whose front still holds a free land province takes one at
        // random. The loop ends after a pass in which no nation grew, so land that no start can
        // reach stays unowned.
        while (grown)
        {
            grown = false;
            for (int n = 0; n < fronts.Count; n++)
            {
                // Fronts keep stale entries and duplicates, and they are dropped only here, just
                // before the nation's turn.
                fronts[n].RemoveAll(p => p.OwnedBy != null || p.Terrain.Water);
                if (fronts[n].Count > 0)
                {
                    Province next = fronts[n][Random.Range(0, fronts[n].Count)];
                    world.SetProvinceOwner(next, world.Nations[n], false);
                    world.SetProvinceController(next, world.Nations[n], false);
                    // A province next to several owned ones is added several times, so it is more
                    // likely to be picked.
                    fronts[n].AddRange(Sorted(next.Neighbours));
                    grown = true;
                }
            }
        }
        this.CreateAllResources();
        this.DetectBeaches();
        this.SaveWaterProvinces();
        this.DetectWholeWaters();
        this.CreateGlobalAims();
        this.DistributeStartRessources();
    }

    /// <summary>
    /// Replaces the province's terrain with a new one made from the prefab.
    /// </summary>
    public void CreateTerrainType(GameObject terrainPrefab, Province province)
    {
        // Destroy takes effect at the end of the frame, but Terrain is replaced below, so code
        // later in this frame already reads the new terrain.
        if (province.Terrain != null)
        {
            Destroy(province.Terrain.gameObject);
        }
        GameObject terrain = Instantiate(terrainPrefab);
        terrain.transform.SetParent(province.transform);
        terrain.transform.localPosition = Vector3.zero;
        province.Terrain = terrain.GetComponent<TerrainType>();
        province.SpriteRenderer.sprite = province.Terrain.GetSprite();
        province.UpdateColor();
    }

    /// <summary>
    /// Each patch starts on a random plain and grows through a frontier of neighbours, painting
    /// only plains. It stops at its drawn size or when the frontier empties, so a boxed-in patch
    /// comes out smaller. Sizes 2 and 6 draw Random.Range(2, 7), which gives 2 to 6.
    /// </summary>
    public void CreateTerrain(GameObject terrainPrefab, int amount, int sizeMin, int sizeMax)
    {
        List<Province> planes = Sorted(WorldController.Instance.Provinces).FindAll(p => p.Terrain.Plane);
        for (int n = 0; n < amount && planes.Count > 0; n++)
        {
            List<Province> front = new List<Province> { planes[Random.Range(0, planes.Count)] };
            // size drops only when a province is painted; non-plains drawn from the frontier are
            // thrown away without counting.
            for (int size = Random.Range(sizeMin, sizeMax + 1); size > 0 && front.Count > 0;)
            {
                Province next = front[Random.Range(0, front.Count)];
                front.Remove(next);
                if (next.Terrain.Plane)
                {
                    this.CreateTerrainType(terrainPrefab, next);
                    planes.Remove(next);
                    front.AddRange(Sorted(next.Neighbours));
                    size--;
                }
            }
        }
    }

    /// <summary>
    /// Rebuilds each province's cell from its position. The row is round(y / 0.36) and the column
    /// is round((x - (i % 2) * 0.25) / 0.5), so (1.25, 0.36) gives row 1, column 2. Rounding
    /// absorbs float error.
    /// </summary>
    public void DetectProvinceNeighbours(bool worldEffect)
    {
        int width = WorldController.Instance.Width;
        int height = WorldController.Instance.Height;
        Province[,] grid = new Province[height, width];
        foreach (Province prov in WorldController.Instance.Provinces)
        {
            int i = Mathf.RoundToInt(prov.transform.position.y / 0.36f);
            grid[i, Mathf.RoundToInt((prov.transform.position.x - (i % 2) * 0.25f) / 0.5f)] = prov;
        }
        for (int i = 0; i < height; i++)
        {
            //Odd rows lie a quarter to the right: their neighbours above and below are in columns j and j + 1, those of even rows in j - 1 and j.
            int[,] offsets = { { 0, -1 }, { 0, 1 }, { -1, i % 2 - 1 }, { -1, i % 2 }, { 1, i % 2 - 1 }, { 1, i % 2 } };
            for (int j = 0; j < width; j++)
            {
                for (int k = 0; k < 6 && grid[i, j] != null; k++)
                {
                    int ni = i + offsets[k, 0];
                    // With worldEffect the columns wrap: on a width of 20, the left neighbour of
                    // column 0 is column 19. Without it, columns outside the map fail the range
                    // check below.
                    int nj = worldEffect ? (j + offsets[k, 1] + width) % width : j + offsets[k, 1];
                    if (ni >= 0 && ni < height && nj >= 0 && nj < width && grid[ni, nj] != null && grid[ni, nj] != grid[i, j])
                    {
                        grid[i, j].Neighbours.Add(grid[ni, nj]);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Water gets nothing. Metal appears with chance 0.7 on mountains and 0.2 elsewhere, and oil
    /// with chance 0.7 on desert and 0.15 elsewhere. Each gives 1 or 2 per round, because the int
    /// Random.Range excludes its upper bound. Money always gives 1.
    /// </summary>
    public void CreateAllResources()
    {
        foreach (Province prov in Sorted(WorldController.Instance.Provinces))
        {
            if (prov.Terrain.Water)
            {
                continue;
            }
            foreach (Resource res in prov.AllResources)
            {
                if ((res.Metal && Random.value < (prov.Terrain.Mountains ? 0.7f : 0.2f)) || (res.Oil && Random.value < (prov.Terrain.Desert ? 0.7f : 0.15f)))
                {
                    res.ProductionPerRound = Random.Range(1, 3);
                }
                if (res.Money)
                {
                    res.ProductionPerRound = 1;
                }
            }
            prov.EnhancementCS.Level = (byte)Random.Range(0, 3);
            prov.EnhancementIndustry.Level = (byte)Random.Range(0, 2);
            prov.EnhancementMaterial.Level = (byte)Random.Range(0, 2);
            foreach (ProvinceEnhancement enhancement in prov.GetEnhancements())
            {
                enhancement.Calculate();
            }
        }
    }

    /// <summary>
    /// A water province in an even row and even column stays; even rows have no shift, so x / 0.5
    /// is its column. Each other water province next to a kept one merges into the first such
    /// neighbour in row order: its neighbours are linked to that province both ways, then it is
    /// deleted.
    /// </summary>
    public void CompressMap(HashSet<Province> lakes, int scaleLevel)
    {
        //The water provinces in even rows and columns stay and take over their other water neighbours.
        List<Province> kept = Sorted(lakes).FindAll(p => p.Terrain.Water && Mathf.RoundToInt(p.transform.position.y / 0.36f) % 2 == 0 && Mathf.RoundToInt(p.transform.position.x / 0.5f) % 2 == 0);
        Dictionary<Province, Province> into = new Dictionary<Province, Province>();
        foreach (Province prov in Sorted(lakes))
        {
            Province taker = kept.Find(k => prov.Neighbours.Contains(k));
            if (prov.Terrain.Water && !kept.Contains(prov) && taker != null)
            {
                into.Add(prov, taker);
            }
        }
        foreach (KeyValuePair<Province, Province> pair in into)
        {
            foreach (Province neighbour in pair.Key.Neighbours)
            {
                if (neighbour != pair.Value)
                {
                    neighbour.Neighbours.Add(pair.Value);
                    pair.Value.Neighbours.Add(neighbour);
                }
            }
            WorldController.Instance.DeleteProvince(pair.Key);
        }
        foreach (Province prov in kept)
        {
            prov.ScaleLevel = scaleLevel;
        }
    }

    public void DetectBeaches()
    {
        foreach (Province prov in WorldController.Instance.Provinces)
        {
            prov.Coast = prov.Terrain.Water && new List<Province>(prov.Neighbours).Exists(n => !n.Terrain.Water);
            prov.UpdateColor();
        }
    }

    public void SaveWaterProvinces()
    {
        foreach (Province prov in WorldController.Instance.Provinces)
        {
            if (prov.Terrain.Water)
            {
                WorldController.Instance.GetAllWaters_Internal().Add(prov);
            }
        }
    }

    /// <summary>
    /// Each unvisited water province seeds an Ocean, which a walk over a stack fills with the water
    /// connected to it. A province is marked when pushed, so it lands in exactly one ocean. Two
    /// lakes that touch nowhere become two oceans.
    /// </summary>
    public void DetectWholeWaters()
    {
        WorldController.Instance.Oceans.Clear();
        HashSet<Province> done = new HashSet<Province>();
        foreach (Province prov in Sorted(WorldController.Instance.GetAllWaters_Internal()))
        {
            if (done.Add(prov))
            {
                Ocean ocean = new Ocean();
                Stack<Province> open = new Stack<Province>(new[] { prov });
                while (open.Count > 0)
                {
                    Province next = open.Pop();
                    ocean.Provinces.Add(next);
                    foreach (Province neighbour in next.Neighbours)
                    {
                        if (neighbour.Terrain.Water && done.Add(neighbour))
                        {
                            open.Push(neighbour);
                        }
                    }
                }
                WorldController.Instance.Oceans.Add(ocean);
            }
        }
    }

    public void CreateGlobalAims()
    {
        System.Type[][] groups =
        {
            new[] { typeof(AimMilitaryPower), typeof(AimEconomyPower) },
            new[] { typeof(AimHighTechState), typeof(AimLowTechState) },
            new[] { typeof(AimAlliedState), typeof(AimNeutralState), typeof(AimWorldPolice), typeof(AimWorldDomination) }
        };
        foreach (Nation nation in WorldController.Instance.Nations)
        {
            for (int i = 0; i < groups.Length && !nation.WorldGenerator_IgnoreAims; i++)
            {
                nation.gameObject.AddComponent(groups[i][Random.Range(0, groups[i].Length)]);
            }
        }
    }

    /// <summary>
    /// Overwrites each nation's stocks with a fixed amount per owned province. A nation with 10
    /// provinces starts with 40 metal, 20 oil, 40 material, 80 money and 40 manpower.
    /// </summary>
    public void DistributeStartRessources()
    {
        //Per province owned: metal, oil, material, money, manpower.
        float[] perProvince = { 4, 2, 4, 8, 4 };
        foreach (Nation nation in WorldController.Instance.Nations)
        {
            GameObject[] resources = { nation.ResourceMetal, nation.ResourceOil, nation.ResourceMaterial, nation.ResourceMoney, nation.ResourceManpower };
            for (int i = 0; i < resources.Length; i++)
            {
                resources[i].GetComponent<Resource>().Amount = perProvince[i] * WorldController.Instance.CountOwnedProvinces(nation);
            }
        }
    }

    /// <summary>
    /// The provinces row by row, so that a seeded world comes out the same.
    /// </summary>
    private static List<Province> Sorted(IEnumerable<Province> provinces)
    {
        List<Province> result = new List<Province>(provinces);
        // Exact comparison of y works because every province in a row gets the same y from i *
        // 0.36.
        result.Sort((a, b) => a.transform.position.y != b.transform.position.y ? a.transform.position.y.CompareTo(b.transform.position.y) : a.transform.position.x.CompareTo(b.transform.position.x));
        return result;
    }
}
