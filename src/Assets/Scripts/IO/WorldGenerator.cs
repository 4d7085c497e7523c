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

    public float Amount_Of_Forests;
    public float Size_Min_Forests;
    public float Size_Max_Forests;

    void Awake()
    {
        Instance = this;
    }

    public void GenerateWorld(int width, int height, int amountNations)
    {
        throw new System.NotImplementedException("World generation (GenerateWorld)");
    }

    /// <summary>
    /// Replaces the province's terrain with a new one made from the prefab.
    /// </summary>
    public void CreateTerrainType(GameObject terrainPrefab, Province province)
    {
        throw new System.NotImplementedException("World generation (CreateTerrainType)");
    }

    public void CreateTerrain(GameObject terrainPrefab, int amount, int sizeMin, int sizeMax)
    {
        throw new System.NotImplementedException("World generation (CreateTerrain)");
    }

    public void DetectProvinceNeighbours(bool worldEffect)
    {
        throw new System.NotImplementedException("World generation (DetectProvinceNeighbours)");
    }

    public void CreateAllResources()
    {
        throw new System.NotImplementedException("World generation (CreateAllResources)");
    }

    public void CompressMap(HashSet<Province> lakes, int scaleLevel)
    {
        throw new System.NotImplementedException("World generation (CompressMap)");
    }

    public void DetectBeaches()
    {
        throw new System.NotImplementedException("World generation (DetectBeaches)");
    }

    public void SaveWaterProvinces()
    {
        throw new System.NotImplementedException("World generation (SaveWaterProvinces)");
    }

    public void DetectWholeWaters()
    {
        throw new System.NotImplementedException("World generation (DetectWholeWaters)");
    }

    public void CreateGlobalAims()
    {
        throw new System.NotImplementedException("World generation (CreateGlobalAims)");
    }

    public void DistributeStartRessources()
    {
        throw new System.NotImplementedException("World generation (DistributeStartRessources)");
    }
}
