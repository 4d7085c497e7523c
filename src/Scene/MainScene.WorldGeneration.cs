/*
 * Sets up the map generator's terrain prefabs and forest values, a province prefab with four base
 * resources and four enhancements, the border prefab, twelve blank flag sprites and the province
 * side panel. Everything is built under the inactive Prefabs root and handed to the WorldGenerator
 * and WorldController components that BuildGameWorld placed on the GameWorld prefab. The panel
 * controls go to the Panel_Province_Code that BuildGameUI made, so this must run after both.
 * MakeEnhancement builds on MakeProvinceResource, and MakeProvinceResource places each resource's
 * eco-view symbol by the province's current child count, so the order in which children are added
 * decides the layout.
 */
using UnityEngine;
using UnityEngine.UI;

public partial class MainScene
{
    /// <summary>
    /// The terrain types, the province and border prefabs, the flags, the generator's values and the province panel.
    /// </summary>
    partial void BuildWorldGeneration()
    {
        this.Generator.TerrainPlanePrefab = this.MakeTerrain("TerrainPlane", "平原");
        this.Generator.TerrainWaterPrefab = this.MakeTerrain("TerrainWater", "水域");
        this.Generator.TerrainWaterPrefab.GetComponent<TerrainType>().Water = true;
        this.Generator.TerrainForestPrefab = this.MakeTerrain("TerrainForest", "森林");
        this.Generator.TerrainForestPrefab.GetComponent<TerrainType>().Forest = true;
        this.Generator.TerrainMountainsPrefab = this.MakeTerrain("TerrainMountains", "山地");
        this.Generator.TerrainMountainsPrefab.GetComponent<TerrainType>().Mountains = true;
        this.Generator.TerrainDesertPrefab = this.MakeTerrain("TerrainDesert", "沙漠");
        this.Generator.TerrainDesertPrefab.GetComponent<TerrainType>().Desert = true;
        this.Generator.TerrainPlanePrefab.GetComponent<TerrainType>().Plane = true;
        // Forest values go straight onto the generator component of the GameWorld prefab.
        this.Generator.Amount_Of_Forests = 0.03f;
        this.Generator.Size_Min_Forests = 2;
        this.Generator.Size_Max_Forests = 4;

        // The province's SpriteRenderer is cached on it, and its transform is scaled 0.5 by 0.36.
        Province province = MakeNode("Province", this.Prefabs, typeof(SpriteRenderer), typeof(Province), typeof(UIDContainer)).GetComponent<Province>();
        province.transform.localScale = new Vector3(0.5f, 0.36f, 1);
        province.SpriteRenderer = province.GetComponent<SpriteRenderer>();
        // The Terrain node must be the province's first child. MakeProvinceResource numbers slots
        // from childCount - 1, so this child makes metal slot 0. Adding a child before the
        // resources would shift every symbol.
        province.Terrain = MakeNode("Terrain", province.transform, typeof(TerrainType)).GetComponent<TerrainType>();
        province.Terrain.Plane = true;
        // The names and titles arrays are parallel: entry i of each describes resources[i], and
        // the type flags below rely on this order.
        string[] names = { "Metal", "Oil", "Money", "Manpower" };
        string[] titles = { "金属", "石油", "金钱", "人力" };
        Resource[] resources = new Resource[4];
        for (int i = 0; i < 4; i++)
        {
            resources[i] = MakeProvinceResource(names[i], province.transform, titles[i]);
        }
        resources[0].Metal = true;
        resources[1].Oil = true;
        resources[2].Money = true;
        resources[3].Manpower = true;
        // Only the manpower resource is kept in a province field; metal, oil and money exist here
        // only as children of the province.
        province.ResourceManpower = resources[3];
        // Costs follow MakeEnhancement's order. For civil structures that is 10 material, 20 money
        // and 1 industry per round, with a maximum level of 5 and 3 passed as rounds.
        province.EnhancementCS = MakeEnhancement("CivilStructures", province.transform, "民用建筑", "每级增加人力", 5, new float[] { 0, 0, 10, 20, 0, 1 }, 3);
        // The Resource component exists because non-fortress enhancements are built through
        // MakeProvinceResource.
        province.ResourceCivilStructures = province.EnhancementCS.GetComponent<Resource>();
        province.ResourceCivilStructures.CS = true;
        province.EnhancementIndustry = MakeEnhancement("Industry", province.transform, "工业", "每级增加工业点数", 5, new float[] { 10, 0, 10, 20, 0, 2 }, 4);
        province.ResourceIndustry = province.EnhancementIndustry.GetComponent<Resource>();
        province.ResourceIndustry.Industry = true;
        province.EnhancementMaterial = MakeEnhancement("Material", province.transform, "材料", "每级增加材料产量", 5, new float[] { 5, 0, 0, 15, 0, 1 }, 3);
        province.EnhancementMaterial.GetComponent<Resource>().Material = true;
        // The fortress is made as a plain node with no Resource component, so no resource flag
        // follows it. Its maximum level is 3.
        province.EnhancementFortress = MakeEnhancement("Fortress", province.transform, "要塞", "每级增加防御", 3, new float[] { 10, 0, 10, 10, 5, 1 }, 3);
        this.World.PrefabProvince = province.gameObject;

        Border border = MakeNode("Border", this.Prefabs, typeof(SpriteRenderer), typeof(Border)).GetComponent<Border>();
        border.BorderSprite = BlankSprite("Border");
        this.World.PrefabBorder = border.gameObject;
        // The bounds 1 to 12 inclusive give twelve flag sprites, named with suffixes 1 to 12.
        for (int i = 1; i <= 12; i++)
        {
            this.World.FlagSprites.Add(BlankSprite("旗帜" + i));
        }

        Panel_Province_Code panel = this.PanelProvince.GetComponent<Panel_Province_Code>();
        MakeText("Title", this.PanelProvince.transform, 0, 250, "省份", 220);
        panel.Flag = MakeImage("Flag", this.PanelProvince.transform, 0, 200, 60, 40);
        panel.TxtTerrain = MakeText("TxtTerrain", this.PanelProvince.transform, 0, 150, string.Empty, 220);
        panel.TxtResources = MakeText("TxtResources", this.PanelProvince.transform, 0, 20, string.Empty, 220, 220);
        panel.BtnBuild = MakeButton("BtnBuild", this.PanelProvince.transform, 0, -150, "建设", panel.Build_Click);
        // The build button starts hidden on the panel.
        panel.BtnBuild.gameObject.SetActive(false);
    }

    /// <summary>
    /// A terrain type prefab; a blank sprite for each detail level.
    /// </summary>
    private GameObject MakeTerrain(string objectName, string name)
    {
        // Returns a TerrainType prefab under Prefabs with eight sprites: the name itself, the name
        // plus 75, 50 and 25, and the same four with the 大 suffix inserted. Terrain flags are left
        // for the caller.
        TerrainType terrain = MakeNode(objectName, this.Prefabs, typeof(TerrainType)).GetComponent<TerrainType>();
        terrain.Name = name;
        terrain.TerrainSprite = BlankSprite(name);
        terrain.TerrainSprite75 = BlankSprite(name + "75");
        terrain.TerrainSprite50 = BlankSprite(name + "50");
        terrain.TerrainSprite25 = BlankSprite(name + "25");
        terrain.TerrainSpriteScale1 = BlankSprite(name + "大");
        terrain.TerrainSpriteScale1_75 = BlankSprite(name + "大75");
        terrain.TerrainSpriteScale1_50 = BlankSprite(name + "大50");
        terrain.TerrainSpriteScale1_25 = BlankSprite(name + "大25");
        return terrain.gameObject;
    }

    /// <summary>
    /// A resource of the province with its symbol for the eco view (hidden until shown), around the centre.
    /// </summary>
    private static Resource MakeProvinceResource(string name, Transform province, string resourceName, params System.Type[] components)
    {
        // n is read before MakeResource adds the new child, so it counts the existing children
        // minus the Terrain child. Metal, oil, money and manpower get n = 0 to 3, giving x =
        // -0.15, -0.05, 0.05 and 0.15 on the upper row at y 0.1. The three enhancements get n = 4
        // to 6 on the lower row at y -0.1.
        int n = province.childCount - 1;
        Resource resource = MakeResource(name, province, resourceName, components);
        SpriteRenderer symbol = resource.gameObject.AddComponent<SpriteRenderer>();
        // The same blank sprite is both the renderer's sprite and the resource's Icon.
        symbol.sprite = resource.Icon = BlankSprite(resourceName);
        // The symbol starts disabled, and sortingOrder 2 draws it above renderers at the default
        // order 0.
        symbol.enabled = false;
        symbol.sortingOrder = 2;
        resource.transform.localPosition = new Vector3(-0.15f + (n % 4) * 0.1f, n < 4 ? 0.1f : -0.1f, 0);
        resource.transform.localScale = new Vector3(0.08f, 0.08f, 1);
        return resource;
    }

    /// <summary>
    /// An enhancement of the province; costs: metal, oil, material, money, manpower, industry per round. All but the
    /// fortress are a resource of the province too.
    /// </summary>
    private static ProvinceEnhancement MakeEnhancement(string name, Transform province, string title, string information, byte maxLevel, float[] costs, int rounds)
    {
        // Only the name "Fortress" takes the plain-node branch. Every other enhancement becomes a
        // province resource, with ProvinceEnhancement and Buildable added on the same object and a
        // symbol slot taken.
        GameObject go = name == "Fortress" ? MakeNode(name, province, typeof(ProvinceEnhancement), typeof(Buildable)) : MakeProvinceResource(name, province, title, typeof(ProvinceEnhancement), typeof(Buildable)).gameObject;
        ProvinceEnhancement enhancement = go.GetComponent<ProvinceEnhancement>();
        enhancement.Title = title;
        enhancement.MaxLevel = maxLevel;
        enhancement.Icon = BlankSprite(title);
        Buildable buildable = go.GetComponent<Buildable>();
        // SetBuildable receives the title, description, six costs and rounds. The lines after it
        // then unlock the buildable and link it back to this enhancement.
        SetBuildable(buildable, title, information, costs, rounds);
        buildable.Locked = false;
        buildable.Sprite = enhancement.Icon;
        buildable.LinkedEnhancement = enhancement;
        return enhancement;
    }
}
