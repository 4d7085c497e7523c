/*
 * Exercises the main menu through HostConsole, which takes text commands such as "screen" and
 * "click Name" and returns a listing of UI paths and labels. Entries prefixed "+" are ones that
 * just appeared. Each test ends by requiring that Engine logged no exceptions.
 */
using UnityEngine;
using Xunit;

public class StartTests
{
    [Fact]
    public void MainMenuOpensTheNewGameAndTheScenarios()
    {
        HostConsole host = new HostConsole();
        string menu = host.Execute("screen");
        Assert.Contains("BtnNewGame] 新游戏", menu);
        Assert.Contains("BtnScenario] 剧本", menu);
        Assert.Contains("BtnLoad] 读取游戏", menu);
        // The main menu must show without any in-game UI, so the turn button is absent.
        Assert.DoesNotContain("TurnButton", menu);

        Assert.Contains("+ [Can_Popups_Code/PopupNewGame(Clone)/GenerateButtonPanel/BtnGenerate] 生成", host.Execute("click BtnNewGame"));
        // Going back from the new-game popup has to bring the main menu entries back.
        Assert.Contains("+ [Can_Popups_Code/PopupMainmenu(Clone)/BtnNewGame] 新游戏", host.Execute("click BtnBack"));

        string scenarios = host.Execute("click BtnScenario");
        Assert.Contains("ScenarioPanel/ScenarioList/ScenarioEntry(Clone)", scenarios);
        // Scenario entries must replace the main menu, not open alongside the new-game generator.
        Assert.DoesNotContain("BtnGenerate", scenarios);
        Assert.Empty(Engine.LoggedExceptions);
    }

    [Fact]
    public void BackToTheMainMenuEndsTheGameAndANewOneCanStart()
    {
        HostConsole host = Play.NewRandomGame();
        // Tapping the player's central province opens its side panel, which shows that a game is
        // running before it is left.
        Assert.Contains("Panel_Sidemenu/Panel_Province/BtnBuild] 建设", Play.Tap(host, WorldController.Instance.GetCentralProvince(Player.Instance.Controlling)));
        host.Execute("click BtnMenu");
        host.Execute("click BtnMainMenu");
        string menu = host.Execute("click BtnYes");
        Assert.Contains("+ [Can_Popups_Code/PopupMainmenu(Clone)/BtnNewGame] 新游戏", menu);
        Assert.DoesNotContain("TurnButton", host.Execute("screen"));
        // Leaving to the main menu is expected to destroy the world controller, so its singleton
        // is null.
        Assert.True(WorldController.Instance == null);

        host.Execute("click BtnNewGame");
        host.Execute("click BtnGenerate");
        // A nation has to be picked by tapping one of its provinces before play can start.
        Play.Tap(host, WorldController.Instance.GetCentralProvince(WorldController.Instance.Nations[0]));
        host.Execute("click BtnPlay");
        string game = host.Execute("screen");
        Assert.Contains("[Can_Game_UI_Code/Panel_Mapmode/TurnButton] 下一轮", game);
        // A fresh game starts with no province selected, so the side panel is hidden.
        Assert.DoesNotContain("Panel_Sidemenu", game);
        Assert.Empty(Engine.LoggedExceptions);
    }
}
