/*
 * Exercises the economy in a running game: the production queue, research, the industry split
 * between supplies and production, province enhancements, and supply ratios. NewGame sets each
 * basic resource of the player's nation to one amount and its industry points separately, so costs
 * can be read as differences. Some tests drive the UI through the host console and read the screen
 * text. Others call Production, Research and Industry directly and advance with Play.NextRound,
 * and Division looks up a buildable division prefab by its shown name.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class EconomyTests
{
    /// <summary>
    /// A new game; the player's nation gets the amount of each resource and the industry points.
    /// </summary>
    private static Nation NewGame(out HostConsole host, float amount, float industry = 20)
    {
        host = Play.NewRandomGame();
        Nation nation = Player.Instance.Controlling;
        Give(nation, amount);
        nation.ResourceIndustry.GetComponent<Resource>().Amount = industry;
        return nation;
    }

    private static void Give(Nation nation, float amount)
    {
        // Manpower is set along with the trade resources, but industry is not; NewGame sets
        // industry on its own.
        foreach (GameObject resource in new[] { nation.ResourceMetal, nation.ResourceOil, nation.ResourceMaterial, nation.ResourceMoney, nation.ResourceManpower })
        {
            resource.GetComponent<Resource>().Amount = amount;
        }
    }

    private static float Money(Nation nation)
    {
        return nation.ResourceMoney.GetComponent<Resource>().Amount;
    }

    private static GameObject Division(Nation nation, string name)
    {
        // Returns the entry of the buildable list itself, so a lock or stat change on it shows on
        // later lookups. List.Find gives null when no name matches.
        return nation.Production.BuildableDivisions.Find(d => d.GetComponent<Division>().DivisionName == name);
    }

    [Fact]
    public void ProductionBuildsPaysAndCancels()
    {
        Nation nation = NewGame(out HostConsole host, 10);
        host.Execute("click BtnMenu");
        host.Execute("click BtnProduction");
        Assert.Contains("BuildButton] 修建", host.Execute("click BuildOptionList/BuildableIcon(Clone)"));
        // With 10 of each resource, queuing one infantry spends all the money, so the build button
        // then reports missing resources. Selecting the queued entry and pressing the button again
        // cancels it and refunds the 10.
        string screen = host.Execute("click BuildButton");
        Assert.Contains("BuildingList/BuildableIcon(Clone)] 步兵 (3 回合)", screen);
        Assert.Contains("BuildButton] 缺少资源 (不可用)", screen);
        Assert.Single(nation.Production.CurrentlyBuilding);
        Assert.Equal(0, Money(nation));
        host.Execute("click BuildingList/BuildableIcon(Clone)");
        host.Execute("click BuildButton");
        Assert.Empty(nation.Production.CurrentlyBuilding);
        Assert.Equal(10, Money(nation));
        Assert.Empty(Engine.LoggedExceptions);
    }

    [Fact]
    public void ResearchStartsAndCostsMoneyPerRound()
    {
        Nation nation = NewGame(out HostConsole host, 10);
        // Updates the per-round figures first so the income read before research is current.
        nation.UpdateNationalResources();
        float income = nation.ResourceMoney.GetComponent<Resource>().ProductionPerRound;
        host.Execute("click BtnMenu");
        host.Execute("click BtnResearch");
        GridLayoutGroup grid = PopupResearch.Instance.Grid.GetComponent<GridLayoutGroup>();
        // Rounds the child count up to whole rows of three, e.g. 8 elements give (8 + 2) / 3 = 3
        // rows. The check is that the rows, the gaps between them and the padding fit the grid's
        // height.
        int rows = (grid.transform.childCount + 2) / 3;
        Assert.True(rows * (grid.cellSize.y + grid.spacing.y) - grid.spacing.y + grid.padding.top + grid.padding.bottom <= grid.GetComponent<RectTransform>().rect.height);
        // Element #7 is locked, so selecting it hides the research button. Element #5 can be
        // researched; starting it shows a cost of 2 and 3 rounds.
        Assert.Contains("TechGridElement(Clone)] > 平原防御 0/2 (锁定)", host.Execute("click TechGridElement(Clone)#7"));
        Assert.DoesNotContain("BtnResearch", host.Execute("screen"));
        Assert.Contains("TechGridElement(Clone)] > 进攻战术 0/3", host.Execute("click TechGridElement(Clone)#5"));
        string screen = host.Execute("click BtnResearch");
        Assert.Contains("TextFinalCosts: 2.00", screen);
        Assert.Contains("进攻战术 0/3 (研究中: 3 回合)", screen);
        host.Execute("click PopupResearch(Clone)/BtnClose");
        // Starting research lowers the money income per round by that cost of 2.
        Assert.Equal(income - 2, nation.ResourceMoney.GetComponent<Resource>().ProductionPerRound, 3);
        Assert.Empty(Engine.LoggedExceptions);
    }

    [Fact]
    public void IndustryPopupSharesThePointsBetweenSuppliesAndProduction()
    {
        Nation nation = NewGame(out HostConsole host, 10);
        host.Execute("click BtnMenu");
        Assert.Contains("TxtIndustry: 工业点数: 20.0", host.Execute("click BtnIndustry"));
        // With 20 industry points and 80% to supplies, production gets 20 × 0.2 = 4.0.
        string screen = host.Execute("type SliderSupplies 0.8");
        Assert.Equal(0.8f, nation.Industry.SuppliesShare);
        Assert.Contains("TxtShare: 补给: 80%  生产: 20%", screen);
        Assert.Contains("TxtProduction: 生产: 4.0 / 需要 0.0", screen);
        host.Execute("click PopupIndustry(Clone)/BtnClose");
        Assert.Empty(Engine.LoggedExceptions);
    }

    [Fact]
    public void EnhancementsPopupQueuesALevelOrLacksResources()
    {
        Nation nation = NewGame(out HostConsole host, 1000);
        Province province = WorldController.Instance.GetCentralProvince(nation);
        Play.Tap(host, province);
        host.Execute("click BtnBuild");
        // The first button queues one level of the industry enhancement and spends money out of
        // the 1000. Once every resource is zeroed, the popup shows a level as lacking resources
        // and no second build is queued.
        Assert.Contains("(+1 建设中)", host.Execute("click BtnBuild1"));
        Assert.Equal(province.EnhancementIndustry, nation.Production.CurrentlyBuilding[0].GetComponent<Buildable>().LinkedEnhancement);
        Assert.True(Money(nation) < 1000);
        Give(nation, 0);
        Assert.Contains("BtnBuild2] 缺少资源 (不可用)", host.Execute("click BtnBuild0"));
        Assert.Single(nation.Production.CurrentlyBuilding);
        Assert.Empty(Engine.LoggedExceptions);
    }

    [Fact]
    public void CanAffordNeedsEveryCostAndAbortRefundsThem()
    {
        Nation nation = NewGame(out HostConsole host, 10);
        // The tank costs more than the 10 metal or money given. Setting exactly its metal and
        // money costs is enough, so its other costs fit within 10.
        Buildable tank = Division(nation, "坦克").GetComponent<Buildable>();
        Assert.False(nation.Production.CanAfford(tank));
        nation.ResourceMetal.GetComponent<Resource>().Amount = tank.CostsMetal;
        nation.ResourceMoney.GetComponent<Resource>().Amount = tank.CostsMoney;
        Assert.True(nation.Production.CanAfford(tank));
        // Building takes its oil cost from the 10. Aborting refunds every cost, so the tank can be
        // afforded again.
        nation.Production.BuildDivision(tank.GetComponent<Division>());
        Assert.Equal(10 - tank.CostsOil, nation.ResourceOil.GetComponent<Resource>().Amount);
        nation.Production.AbortBuilding(nation.Production.CurrentlyBuilding[0]);
        Assert.Equal(10, nation.ResourceOil.GetComponent<Resource>().Amount);
        Assert.Equal(tank.CostsMoney, Money(nation));
        Assert.True(nation.Production.CanAfford(tank));
    }

    [Fact]
    public void BuildsAdvanceOnlyWithIndustryForProductionAndFinish()
    {
        Nation nation = NewGame(out HostConsole host, 1000);
        Province province = WorldController.Instance.GetCentralProvince(nation);
        byte level = province.EnhancementCS.Level;
        nation.Production.BuildDivision(Division(nation, "步兵").GetComponent<Division>());
        nation.Production.BuildEnhancement(province.EnhancementCS);
        nation.Production.BuildElse(nation.Production.PrefabICBM.GetComponent<Buildable>());
        // With all industry going to supplies, none is left for production, so after a round the
        // infantry still has 3 rounds left.
        nation.Industry.SuppliesShare = 1;
        Play.NextRound(host);
        Assert.Equal(3, nation.Production.CurrentlyBuilding[0].GetComponent<Buildable>().RoundsLeft);
        // All industry then goes to production and the province gets 100 industry points. Five
        // rounds finish all three builds: the infantry becomes placable, the enhancement rises one
        // level and one ICBM is ready.
        nation.Industry.SuppliesShare = 0;
        province.ResourceIndustry.Amount = 100;
        for (int round = 0; round < 5; round++)
        {
            Play.NextRound(host);
        }
        Assert.Empty(nation.Production.CurrentlyBuilding);
        Assert.Equal("步兵", nation.Production.PlacableDivisions[0].GetComponent<Division>().DivisionName);
        Assert.Equal(level + 1, province.EnhancementCS.Level);
        Assert.Equal(1, nation.Production.ReadyICBMs);
        Assert.Empty(Engine.LoggedExceptions);
    }

    [Fact]
    public void LockedTechnologiesWaitForTheirPrerequisites()
    {
        Nation nation = NewGame(out HostConsole host, 10);
        TechDefPlane plane = nation.Research.GetTech<TechDefPlane>();
        TechCamouflage camouflage = nation.Research.GetTech<TechCamouflage>();
        // Locks are rechecked during a round: TechDefPlane unlocks after TechDefensive reaches
        // level 1 and a round runs, while TechCamouflage stays locked.
        Play.NextRound(host);
        Assert.True(plane.Locked);
        nation.Research.GetTech<TechDefensive>().Level = 1;
        Play.NextRound(host);
        Assert.False(plane.Locked);
        Assert.True(camouflage.Locked);
        Assert.Empty(Engine.LoggedExceptions);
    }

    [Fact]
    public void AReachedLevelTakesEffect()
    {
        Nation nation = NewGame(out HostConsole host, 10);
        TechVehicles vehicles = nation.Research.GetTech<TechVehicles>();
        Buildable tank = Division(nation, "坦克").GetComponent<Buildable>();
        float hardAttack = tank.GetComponent<Division>().HardAttack;
        // After activation the tank stays locked until NeededTime rounds have run. The tech then
        // reads level 2 and is still active, the tank is unlocked, and its hard attack has risen.
        vehicles.Active = true;
        for (int round = 0; round < vehicles.NeededTime; round++)
        {
            Assert.True(tank.Locked);
            Play.NextRound(host);
        }
        Assert.Equal(2, vehicles.Level);
        Assert.True(vehicles.Active);
        Assert.False(tank.Locked);
        Assert.True(tank.GetComponent<Division>().HardAttack > hardAttack);
        // Setting the level directly changes the factor without a round.
        nation.Research.GetTech<TechOffensive>().Level = 2;
        Assert.Equal(1.2f, nation.Research.OffensiveFactor, 3);
        Assert.Empty(Engine.LoggedExceptions);
    }

    [Fact]
    public void SuppliesRatioIsGivenOverNeeded()
    {
        Nation nation = NewGame(out HostConsole host, 0, 10);
        // With no corps nothing is needed, so the ratio is 1.
        Assert.Equal(1, nation.Industry.GetRealSuppliesRatio());
        List<Division> divisions = new List<Division> { Object.Instantiate(Division(nation, "步兵")).GetComponent<Division>(), Object.Instantiate(Division(nation, "坦克")).GetComponent<Division>() };
        // A corps of one infantry and one tank makes their combined supply usage the need.
        MilitaryController.Instance.CreateCorps(WorldController.Instance.GetCentralProvince(nation), nation, divisions);
        float needed = divisions[0].SupplyUsage + divisions[1].SupplyUsage;
        // A share of needed / 20 of the 10 points supplies needed / 2, a ratio of 0.5. The oil
        // ratio is 0 with no oil and 1 once there are 100 oil and all points go to supplies.
        nation.Industry.SuppliesShare = needed / 20;
        Assert.Equal(0.5f, nation.Industry.GetRealSuppliesRatio(), 3);
        Assert.Equal(0, nation.Industry.GetRealSuppliesOilRatio());
        nation.ResourceOil.GetComponent<Resource>().Amount = 100;
        nation.Industry.SuppliesShare = 1;
        Assert.Equal(1, nation.Industry.GetRealSuppliesOilRatio());
    }
}
