/*
 * Sets up the economy part of the scene in code. The technologies, the division types and the ICBM
 * buildable are added as child objects of the nation prefab's research and production objects. The
 * industry and enhancements popups get their texts, slider and buttons wired to their handlers.
 * Techs returned here are passed as prerequisites to later ones, so each must be made before the
 * techs that name it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public partial class MainScene
{
    /// <summary>
    /// The nation prefab's technologies, divisions and ICBM, and the industry and enhancements popups.
    /// </summary>
    partial void BuildEconomy()
    {
        // The arguments after the description are: start level, max level, needed time, money per
        // round, bonus, a tech required fully and a tech required at one level. Infantry and
        // vehicles start at level 1 with no bonus.
        this.MakeTech<TechInfantry>("步兵", null, 1, 3, 4, 3, 0);
        this.MakeTech<TechVehicles>("车辆", null, 1, 3, 3, 4, 0);
        TechMilitaryEdTraining education = this.MakeTech<TechMilitaryEdTraining>("军事教育", "每级: 组织 +10%", 0, 3, 3, 2, 0.1f);
        // Supply system starts locked, with military education as its one-level prerequisite.
        this.MakeTech<TechSupplySystem>("补给系统", "每级: 补给消耗 -10%", 0, 3, 3, 2, 0.1f, null, education);
        this.MakeTech<TechOffensive>("进攻战术", "每级: 攻击 +10%", 0, 3, 3, 2, 0.1f);
        TechDefensive defensive = this.MakeTech<TechDefensive>("防御战术", "每级: 防御 +10%", 0, 3, 3, 2, 0.1f);
        this.MakeTech<TechDefPlane>("平原防御", "每级: 平原防御 +10%", 0, 2, 2, 1, 0.1f, null, defensive);
        this.MakeTech<TechDefForest>("森林防御", "每级: 森林防御 +10%", 0, 2, 2, 1, 0.1f, null, defensive);
        this.MakeTech<TechDefMountains>("山地防御", "每级: 山地防御 +10%", 0, 2, 2, 1, 0.1f, null, defensive);
        this.MakeTech<TechDefDesert>("沙漠防御", "每级: 沙漠防御 +10%", 0, 2, 2, 1, 0.1f, null, defensive);
        // Camouflage passes defensive as the seventh argument, so it requires defensive tactics
        // fully, unlike the terrain techs above, which take it as the one-level prerequisite.
        this.MakeTech<TechCamouflage>("伪装", "每级: 防御 +5%", 0, 2, 3, 2, 0.05f, defensive);
        // Nation.UpdateNationalResourceAmount adds the bonuses of early and advanced industry into
        // its industry multiplier. The ICBM tech requires advanced industry fully, which in turn
        // requires early industry fully.
        TechEarlyIndustry early = this.MakeTech<TechEarlyIndustry>("早期工业", "每级: 工业点数 +10%", 0, 2, 3, 2, 0.1f);
        TechAdvancedIndustry advanced = this.MakeTech<TechAdvancedIndustry>("先进工业", "每级: 工业点数 +15%", 0, 2, 4, 3, 0.15f, early);
        this.MakeTech<TechICBM>("洲际导弹", "可以建造洲际导弹", 0, 1, 6, 5, 0, advanced);
        this.MakeTech<TechMetal>("金属开采", "每级: 金属产量 +10%", 0, 3, 3, 1, 0.1f);
        this.MakeTech<TechOil>("石油开采", "每级: 石油产量 +10%", 0, 3, 3, 1, 0.1f);
        this.MakeTech<TechMaterial>("材料生产", "每级: 材料产量 +10%", 0, 3, 3, 1, 0.1f);

        // The stat arrays are soft attack, hard attack, organisation, defense, static defense and
        // supply usage. The cost array is metal, oil, material, money, manpower and industry per
        // round. Infantry thus costs 5 metal, 5 material, 10 money and 10 manpower, and then 2
        // industry in each of its 3 rounds.
        this.MakeDivision("Infantry", "步兵", "标准的步兵部门.", false, new float[] { 4, 1, 30, 4, 5, 1 }, new float[] { 8, 3, 45, 8, 10, 1.5f }, new float[] { 5, 0, 5, 10, 10, 2 }, 3).AI_Standard_Div = true;
        Division guard = this.MakeDivision("BorderGuard", "边防部队", "守卫边境的廉价部门.", false, new float[] { 2, 0, 20, 2, 6, 0.5f }, new float[] { 4, 1, 30, 4, 12, 0.75f }, new float[] { 2, 0, 3, 5, 5, 1 }, 2);
        // The border guard is never built by the AI and is handed to the player's StrategicManager
        // as DivBorderGuard.
        guard.AI_Never_Build = true;
        this.Player.GetComponent<StrategicManager>().DivBorderGuard = guard.gameObject;
        Division tank = this.MakeDivision("Tank", "坦克", "强大的装甲部门, 需要石油.", true, new float[] { 6, 8, 25, 8, 4, 2 }, new float[] { 12, 14, 40, 14, 8, 3 }, new float[] { 15, 10, 5, 20, 8, 4 }, 5);
        tank.UsesOil = true;
        // Overrides the vehicle tech level of 1 that MakeDivision sets, so tanks need vehicles at
        // level 2.
        tank.RequiredVehTechLvl = 2;

        // The ICBM is a plain Buildable under production but stays out of BuildableDivisions; when
        // it is finished, NationProduction counts it in ReadyICBMs.
        Buildable missile = MakeNode("ICBM", this.NationPrefab.Production.transform, typeof(Buildable)).GetComponent<Buildable>();
        SetBuildable(missile, "洲际导弹", "一枚核导弹, 可以摧毁任何省份的部队.", new float[] { 20, 20, 20, 50, 0, 5 }, 5);
        this.NationPrefab.Production.PrefabICBM = missile.gameObject;
        // Matches the supplies slider's starting value of 0.5 below.
        this.NationPrefab.Industry.SuppliesShare = 0.5f;

        PopupIndustry industry = this.PopupIndustry.GetComponent<PopupIndustry>();
        Transform root = this.PopupIndustry.transform;
        MakeText("Title", root, 0, 200, "工业");
        industry.TxtIndustry = MakeText("TxtIndustry", root, 0, 150, string.Empty, 500);
        industry.SliderSupplies = MakeSlider("SliderSupplies", root, 0, 100, 0, 1, 0.5f, false);
        industry.SliderSupplies.onValueChanged.AddListener(industry.SliderSupplies_Changed);
        industry.TxtShare = MakeText("TxtShare", root, 0, 60, string.Empty, 500);
        industry.TxtSupplies = MakeText("TxtSupplies", root, 0, 20, string.Empty, 500);
        industry.TxtOilSupplies = MakeText("TxtOilSupplies", root, 0, -20, string.Empty, 500);
        industry.TxtProduction = MakeText("TxtProduction", root, 0, -60, string.Empty, 500);
        MakeButton("BtnClose", root, 0, -150, "关闭", industry.Close_Click);

        PopupEnhancements enhancements = this.PopupEnhancements.GetComponent<PopupEnhancements>();
        root = this.PopupEnhancements.transform;
        MakeText("Title", root, 0, 200, "建设");
        enhancements.TxtTitles = new Text[4];
        enhancements.TxtCosts = new Text[4];
        enhancements.Buttons = new Button[4];
        for (int i = 0; i < 4; i++)
        {
            // The lambda needs its own copy: a for loop shares i across iterations, so capturing i
            // would pass 4 to every button.
            int index = i;
            // Rows are 70 units apart, so the title of row 0 is at y 140 and that of row 3 at y
            // -70; each cost line sits 30 below its title.
            enhancements.TxtTitles[i] = MakeText("TxtTitle" + i, root, -150, 140 - i * 70, string.Empty);
            enhancements.TxtCosts[i] = MakeText("TxtCosts" + i, root, -50, 110 - i * 70, string.Empty, 600);
            enhancements.Buttons[i] = MakeButton("BtnBuild" + i, root, 250, 140 - i * 70, "修建", () => enhancements.Build_Click(index), 120);
        }
        MakeButton("BtnClose", root, 0, -200, "关闭", enhancements.Close_Click);
    }

    /// <summary>
    /// A technology of the nation prefab; one with prerequisites starts locked, one with a bonus per level gets TechWithBonus.
    /// </summary>
    private T MakeTech<T>(string name, string description, int level, int maxLevel, int time, float costs, float bonus, Technology requiresFully = null, Technology requiresOneLevel = null) where T : Technology
    {
        // The tech becomes a child of the prefab's research object and is also listed in
        // Technologies below.
        T tech = MakeNode(typeof(T).Name, this.NationPrefab.Research.transform, typeof(T)).GetComponent<T>();
        tech.TechName = name;
        tech.Description = description;
        tech.Level = level;
        tech.MaxLevel = maxLevel;
        tech.NeededTime = time;
        tech.MoneyCostsPerRound = costs;
        tech.RequiresFully = new List<Technology>();
        tech.RequiresOneLevel = new List<Technology>();
        if (requiresFully != null)
        {
            tech.RequiresFully.Add(requiresFully);
        }
        if (requiresOneLevel != null)
        {
            tech.RequiresOneLevel.Add(requiresOneLevel);
        }
        // Locked only when a prerequisite was given; a tech without one is open from the start.
        tech.Locked = requiresFully != null || requiresOneLevel != null;
        // A bonus of 0 adds no TechWithBonus, so infantry, vehicles and the ICBM tech get none.
        if (bonus > 0)
        {
            tech.gameObject.AddComponent<TechWithBonus>().Bonus = bonus;
        }
        this.NationPrefab.Research.Technologies.Add(tech.gameObject);
        return tech;
    }

    /// <summary>
    /// A division type of the nation prefab; stats at the first and the last level (soft and hard attack, organisation,
    /// defense, static defense, supply usage), costs as for SetBuildable. It is unlocked by TechInfantry or TechVehicles.
    /// </summary>
    private Division MakeDivision(string objectName, string name, string information, bool hardTarget, float[] start, float[] end, float[] costs, int rounds)
    {
        // Each division type is a child of the prefab's production object and carries Division,
        // DivisionModernizer and Buildable together.
        Division division = MakeNode(objectName, this.NationPrefab.Production.transform, typeof(Division), typeof(DivisionModernizer), typeof(Buildable)).GetComponent<Division>();
        division.DivisionName = name;
        division.HardTarget = hardTarget;
        division.OwnedBy = this.NationPrefab;
        division.RequiredInfTechLvl = 1;
        division.RequiredVehTechLvl = 1;
        DivisionModernizer modernizer = division.GetComponent<DivisionModernizer>();
        modernizer.LinkedNation = this.NationPrefab;
        modernizer.CurrentLevel = 1;
        modernizer.StartSoftAttack = start[0];
        modernizer.StartHardAttack = start[1];
        modernizer.StartOrganisation = modernizer.StartMaxOrganisation = start[2];
        modernizer.StartDefense = start[3];
        modernizer.StartStaticDefense = start[4];
        modernizer.StartSupplyUsage = start[5];
        modernizer.EndSoftAttack = end[0];
        modernizer.EndHardAttack = end[1];
        modernizer.EndOrganisation = modernizer.EndMaxOrganisation = end[2];
        modernizer.EndDefense = end[3];
        modernizer.EndStaticDefense = end[4];
        modernizer.EndSupplyUsage = end[5];
        // The terrain defense factors are 1 at both the first and the last level.
        modernizer.StartBonusDefForest = modernizer.StartBonusDefPlane = modernizer.StartBonusDefMountains = modernizer.StartBonusDefDesert = 1;
        modernizer.EndBonusDefForest = modernizer.EndBonusDefPlane = modernizer.EndBonusDefMountains = modernizer.EndBonusDefDesert = 1;
        SetBuildable(division.GetComponent<Buildable>(), name, information, costs, rounds);
        this.NationPrefab.Production.BuildableDivisions.Add(division.gameObject);
        return division;
    }

    /// <summary>
    /// A locked buildable; costs: metal, oil, material, money, manpower, industry per round.
    /// </summary>
    private static void SetBuildable(Buildable buildable, string name, string information, float[] costs, int rounds)
    {
        buildable.BuildName = name;
        buildable.Information = information;
        buildable.Sprite = BlankSprite(name);
        // Every division type and the ICBM start locked.
        buildable.Locked = true;
        buildable.CostsMetal = costs[0];
        buildable.CostsOil = costs[1];
        buildable.CostsMaterial = costs[2];
        buildable.CostsMoney = costs[3];
        buildable.CostsManpower = costs[4];
        // Build does not take this last cost up front; NationProduction.DoNextRound spends it from
        // each round's industry.
        buildable.CostsIndustryPerRound = costs[5];
        buildable.RoundsToBuild = rounds;
    }
}
