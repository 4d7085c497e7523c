/*
 * Builds a world from a scenario's image maps and XML. The nations map creates one province per
 * non-black pixel, water for white pixels and a nation for each distinct other colour; the XML
 * then adds flags and aims to the nation with the matching colour. Terrain and compress maps are
 * matched back to provinces by inverting the pixel-to-position layout, and LoadScenario runs these
 * readers between WorldGenerator steps in a fixed order.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml;

public class ScenarioLoader : MonoBehaviour {

    public static ScenarioLoader Instance;

	// Use this for initialization
	void Awake () {
        Instance = this;
	}

    public  void LoadScenario(ScenarioEntry scenario)
    {
        // Provinces and nations have to exist first, because every later step works on
        // WorldController's province and nation lists.
        ReadProvincesAndNations(scenario.NationsMapFile);
        WorldController.Instance.MarkWorldAsDirty();
        ReadNationsDetails(scenario);
        WorldGenerator.Instance.DetectProvinceNeighbours(scenario.WorldEffect);
        WorldController.Instance.WorldEffect = scenario.WorldEffect;
        // The forest count is Amount_Of_Forests times the province count, truncated: 0.1 with 250
        // provinces gives 25 forests.
        int amount = (int)(WorldGenerator.Instance.Amount_Of_Forests * WorldController.Instance.Provinces.Count);
        WorldGenerator.Instance.CreateTerrain(WorldGenerator.Instance.TerrainForestPrefab, amount, (int)WorldGenerator.Instance.Size_Min_Forests, (int)WorldGenerator.Instance.Size_Max_Forests);
        ReadTerrain(scenario.TerrainMapFile);
        WorldGenerator.Instance.CreateAllResources();
        // Compression runs only when the compress map yields provinces; beach, water and
        // whole-water detection come after it and work on the map as it stands at that point.
        HashSet<Province> lakes = ReadCompressMap(scenario.CompressMapFile);
        if(lakes.Count>0)
            WorldGenerator.Instance.CompressMap(lakes, 1);
        WorldGenerator.Instance.DetectBeaches();


        WorldGenerator.Instance.SaveWaterProvinces();
        WorldGenerator.Instance.DetectWholeWaters();



        WorldGenerator.Instance.CreateGlobalAims();
        WorldGenerator.Instance.DistributeStartRessources();
        

        MainCamera.Instance.GetComponent<CamTouchScrolling>().DetectBounds();
        // Pathfinding is initialised for the first nation, and only when at least one nation
        // exists.
        if(WorldController.Instance.Nations.Count>0)
            Pathfinder.InitializeMap(WorldController.Instance.Nations[0],true,false,false,false);
    }

    /// <summary>
    /// Reads the provinces and nations from a nation map
    /// </summary>
    private void ReadProvincesAndNations(string nationsMapPath)
    {
        Texture2D Map = (Texture2D)Resources.Load(nationsMapPath);
        WorldController.Instance.Width = Map.width;
        WorldController.Instance.Height = Map.height;
        Dictionary<Color, Nation> createdNations = new Dictionary<Color, Nation>();
        // Row i sits at y = i*0.36, odd rows shift right by 0.25, and columns are 0.5 apart, so
        // pixel (3, 1) lands at (1.75, 0.36).
        for (int i = 0; i < Map.height; i++)
        {
            float shiftY = i * 0.36f;
            float shiftX = (i % 2) * 0.25f;
            for (int j = 0; j < Map.width; j++)
            {
                Color color = Map.GetPixel(j, i);
                if (color == Color.black)
                    continue;
                Province p = WorldController.Instance.CreateProvince();
                p.transform.position = new Vector2((j * 0.5f) + shiftX, shiftY);
                // White becomes a water province with no nation; every other colour becomes land
                // of a nation.
                if (color == Color.white) //Change to water
                {
                    WorldGenerator.Instance.CreateTerrainType(WorldGenerator.Instance.TerrainWaterPrefab,p);
                }
                if (color != Color.white)
                {
                    Nation nat = null;
                    if (createdNations.ContainsKey(color))
                        nat = createdNations[color];
                    // Each distinct colour creates its nation once, tinted with that colour, and
                    // later pixels of the same colour reuse it as both controller and owner.
                    if (nat == null)
                    {
                        nat = WorldController.Instance.CreateNation();
                        nat.SetColor(color.r, color.g, color.b);
                        createdNations.Add(color,nat);
                    }
                    WorldController.Instance.SetProvinceController(p, nat,false);
                    WorldController.Instance.SetProvinceOwner(p, nat,false);
                   

                }
            }

        }
    }

    private void ReadNationsDetails(ScenarioEntry scenario)
    {
        foreach (XmlElement eNation in scenario.GetNationsXMLElements())
        {
            if (eNation.HasAttribute("color"))
            {
                string[] parts = eNation.GetAttribute("color").Split(',');
                // The colour attribute is r,g,b in 0 to 255 and is scaled to 0 to 1 to match the
                // colour taken from the map pixel: 255,0,0 becomes (1, 0, 0).
                Color color = new Color(float.Parse(parts[0])/255, float.Parse(parts[1]) / 255, float.Parse(parts[2]) / 255);
                foreach (Nation nat in WorldController.Instance.Nations)
                {
                    if (nat.NationColor == color)
                    {
                        nat.ParseFlagFromXML(eNation);
                        nat.ParseAimsFromXML(eNation);
                        // Any globalAims element at any depth below the nation element sets the
                        // flag.
                        if(eNation.GetElementsByTagName("globalAims").Count>0)
                            nat.WorldGenerator_IgnoreAims = true;
                    }
                }
            }
        }
    }

    private void ReadTerrain(string terrainMapPath)
    {
        Texture2D terrainMap = (Texture2D)Resources.Load(terrainMapPath);
        // Without a loadable terrain map, or with an empty path, no mountains or deserts are
        // added.
        if (terrainMap != null && terrainMapPath.Trim() != string.Empty)
        {
            
            Color colorMountains = new Color(128f / 255, 128f / 255, 128f / 255);
            Color colorDesert = new Color(64f / 255, 64f / 255, 64f / 255);

            Province[,] provinceArray = new Province[terrainMap.width, terrainMap.height];

            //mapArray initialisieren
            for (int i = 0; i < terrainMap.height; i++)
            {
                for (int j = 0; j < terrainMap.width; j++)
                {
                    provinceArray[j,i] = null;
                }
            }

            //Provinzen in Array zuweisen
            foreach (Province prov in WorldController.Instance.Provinces)
            {
                // Inverts the layout of ReadProvincesAndNations: a province at (1.75, 0.36) gives
                // i = 1 and j = round((1.75 - 0.25) / 0.5) = 3.
                int i =Mathf.RoundToInt(prov.transform.position.y/0.36f);
                int j = Mathf.RoundToInt((prov.transform.position.x - (i%2)*0.25f) / 0.5f);
                provinceArray[j, i] = prov;
            }

            //Terrain einfügen
            for (int i = 0; i < terrainMap.height; i++)
            {
                for (int j = 0; j < terrainMap.width; j++)
                {
                    Province prov = null;
                    prov = provinceArray[j, i];
                   
                    if (prov != null)
                    {
                        Color color = terrainMap.GetPixel(j, i);
                        // Only pixels matching these two colours change the terrain; any other
                        // colour leaves the province as it was.
                        if (color == colorMountains) //Mountains
                        {
                            WorldGenerator.Instance.CreateTerrainType(WorldGenerator.Instance.TerrainMountainsPrefab,prov);
                        }
                        if (color == colorDesert) //Desert
                        {
                            WorldGenerator.Instance.CreateTerrainType(WorldGenerator.Instance.TerrainDesertPrefab,prov);
                        }
                    }
                }
            }
        }
    }

    private HashSet<Province> ReadCompressMap(string compressMapPath)
    {
        HashSet<Province> returnList = new HashSet<Province>();
        // An empty path or a missing texture returns an empty set, so LoadScenario skips
        // compression.
        if (compressMapPath.Trim() != string.Empty)
        {
            Texture2D land = (Texture2D)Resources.Load(compressMapPath);
            if (land != null)
            {
                Color colorLake = new Color(128f / 255, 128f / 255, 128f / 255);

                Province[,] provinceArray = new Province[land.width, land.height];

                //mapArray initialisieren
                for (int i = 0; i < land.height; i++)
                {
                    for (int j = 0; j < land.width; j++)
                    {
                        provinceArray[j, i] = null;
                    }
                }

                //Provinzen in Array zuweisen
                foreach (Province prov in WorldController.Instance.Provinces)
                {
                    int i = Mathf.RoundToInt(prov.transform.position.y / 0.36f);
                    int j = Mathf.RoundToInt((prov.transform.position.x - (i % 2) * 0.25f) / 0.5f);
                    provinceArray[j, i] = prov;
                }

                //See-Provinzen raussuchen
                for (int i = 0; i < land.height; i++)
                {
                    for (int j = 0; j < land.width; j++)
                    {
                        Province prov = null;
                        prov = provinceArray[j, i];

                        if (prov != null)
                        {
                            Color color = land.GetPixel(j, i);
                            if (color == colorLake) 
                            {
                                returnList.Add(prov); //Provinzen zu Seen machen
                            }
                        }
                    }
                }
                // When a compress map is present, every water province joins the lake provinces in
                // the returned set.
                foreach (Province prov in WorldController.Instance.Provinces)
                {
                    if (prov.Terrain.Water)
                        returnList.Add(prov);
                }
            }
        }
        return returnList;
    }
}
