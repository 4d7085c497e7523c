/*
 * Drives a running game through HostConsole and checks map colouring, fog, resource markers, news,
 * tutorial advice, help tooltips and camera limits. Small helpers read a province's sprite colour,
 * format positions for drag commands, and pick a nation's first land province. Most tests finish
 * by requiring an empty Engine exception log.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class ViewsTests
{
    private static Color ColorOf(Province province)
    {
        return province.GetComponent<SpriteRenderer>().color;
    }

    private static string Xy(Vector3 v)
    {
        // Invariant culture keeps the decimal point a "." under any locale, so the drag command
        // gets the same text everywhere.
        return v.x.ToString(System.Globalization.CultureInfo.InvariantCulture) + " " + v.y.ToString(System.Globalization.CultureInfo.InvariantCulture);
    }

    private static Province FirstOf(Nation nation)
    {
        // First throws if the nation owns no land province, and water provinces are skipped
        // because their colour is not the nation's.
        return WorldController.Instance.GetOwnedProvinces(nation).First(p => !p.Terrain.Water);
    }

    [Fact]
    public void MapViewsColourByRelationsHideFarProvincesAndShowResources()
    {
        HostConsole host = Play.NewRandomGame(10, 0.04f);
        Nation me = Player.Instance.Controlling;
        Nation enemy = WorldController.Instance.Nations.First(n => n != me);
        // The nation must differ from both the player and the enemy, so the map needs at least
        // three nations.
        Nation neutral = WorldController.Instance.Nations.Last(n => n != me && n != enemy);
        // A war contract with the enemy makes the diplomacy view colour it differently from the
        // neutral nation.
        me.Diplomacy.Send(WorldController.Instance.PrefabContractWar, enemy);

        host.Execute("click BtnDiplomacy");
        Assert.NotEqual(ColorOf(FirstOf(enemy)), ColorOf(FirstOf(neutral)));
        Assert.NotEqual(ColorOf(FirstOf(me)), ColorOf(FirstOf(neutral)));
        host.Execute("click BtnPolitical");
        Assert.Equal(me.NationColor, ColorOf(FirstOf(me)));

        // A province is far when neither it nor any of its neighbours belongs to the player; such
        // provinces must be fogged.
        Province far = WorldController.Instance.Provinces.First(p => p.OwnedBy != me && !p.Neighbours.Any(n => n.OwnedBy == me));
        Assert.True(far.Fogged);
        Assert.False(FirstOf(me).Fogged);

        // The eco view button toggles the resource markers: the first click shows some and the
        // second hides them all.
        host.Execute("click BtnEcoView");
        Assert.Contains(WorldController.Instance.Provinces, p => p.AllResources.Any(r => r.GetComponent<SpriteRenderer>().enabled));
        host.Execute("click BtnEcoView");
        Assert.DoesNotContain(WorldController.Instance.Provinces, p => p.AllResources.Any(r => r.GetComponent<SpriteRenderer>().enabled));
        Assert.Empty(Engine.LoggedExceptions);
    }

    [Fact]
    public void NewsTutorialsAndHelpAppearAndClose()
    {
        HostConsole host = Play.NewRandomGame(10, 0.04f, 1, true);
        Nation other = WorldController.Instance.Nations.First(n => n != Player.Instance.Controlling);
        // News queued before the round must appear once the next round starts.
        WorldController.Instance.CreateInfoMessage("测试新闻", false, true, other);

        string round = Play.NextRound(host);
        Assert.Contains("NewsItem(Clone)] 测试新闻", round);
        Assert.Contains("NewsItem(Clone)/Flag(Clone): <", round);
        Assert.Contains("PopupAdvice(Clone)/Title: 教程 1/5", round);
        // Checking hide before OK marks the first tutorial hidden, which the next assertion
        // checks.
        host.Execute("click ToggleHide");
        host.Execute("click PopupAdvice(Clone)/BtnOK");
        Assert.True(Player.Instance.Tutorials.Tutorials[0].Hide);
        // Clicking a news item closes it; the "-" prefix marks an entry that disappeared.
        Assert.Contains("- [Can_Game_UI_Code/Panel_News/NewsItem(Clone)] 测试新闻", host.Execute("click NewsItem(Clone)"));

        round = Play.NextRound(host);
        Assert.Contains("PopupAdvice(Clone)/Title: 教程 2/5", round);
        host.Execute("click PopupAdvice(Clone)/BtnOK");

        host.Execute("click BtnMenu");
        host.Execute("click BtnResearch");
        // The help button in the research menu opens a tooltip that describes that menu.
        Assert.Contains("Tooltip(Clone)/Text: 研究菜单", host.Execute("click BtnHelp"));
        Assert.Contains("- Can_Tooltips/Tooltip(Clone)/Text", host.Execute("click Tooltip(Clone)/BtnClose"));
        Assert.Empty(Engine.LoggedExceptions);
    }

    [Fact]
    public void CameraScrollsWithinBoundsZoomsWithinLimitsAndPicksOnThePreview()
    {
        HostConsole host = new HostConsole();
        host.Execute("click BtnNewGame");
        host.Execute("type SliderMapSize 10");
        host.Execute("click BtnGenerate");
        Camera preview = PreviewCamera.CameraInstance;
        float size = preview.orthographicSize;
        host.Execute("wheel 1");
        // One wheel step zooms the preview in by exactly 1 unit, compared to 3 decimal places.
        Assert.Equal(size - 1, preview.orthographicSize, 3);
        Assert.Contains("InfoPanelPicked/Flag", Play.Tap(host, FirstOf(WorldController.Instance.Nations[0])));
        host.Execute("click BtnPlay");
        host.Execute("click PopupInfo(Clone)/BtnOK");

        Camera main = MainCamera.CameraInstance;
        CamTouchScrolling scrolling = main.GetComponent<CamTouchScrolling>();
        Vector3 start = main.transform.position;
        // The target mirrors the scroll centre about the start. Example: start (3,2) and centre
        // (1,1) give to = (5,3); the drag moves the camera by (-2,-1), onto the centre.
        Vector3 to = start * 2 - scrolling.ScrollCenter;
        host.Execute("drag " + Xy(start) + " " + Xy(to));
        Assert.Equal(0, (main.transform.position - scrolling.ScrollCenter).magnitude, 0.01f);
        // A drag far past the limit must leave the camera exactly MaxDistanceFromCenter away from
        // the centre.
        host.Execute("drag " + Xy(scrolling.ScrollCenter) + " " + Xy(scrolling.ScrollCenter + new Vector3(100, 100, 0)));
        Assert.Equal(scrolling.MaxDistanceFromCenter, (main.transform.position - scrolling.ScrollCenter).magnitude, 0.01f);

        Province province = WorldController.Instance.Provinces.First(p => p.ScaleLevel == 0);
        // At the starting zoom a scale-level-0 province uses the 75 sprite; after zooming in to
        // size 2 it uses the full sprite.
        Assert.Same(province.Terrain.TerrainSprite75, province.GetComponent<SpriteRenderer>().sprite);
        host.Execute("wheel 3");
        Assert.Equal(2, main.orthographicSize, 3);
        Assert.Same(province.Terrain.TerrainSprite, province.GetComponent<SpriteRenderer>().sprite);
        host.Execute("wheel 5");
        // Further wheel steps stop at the minimum size 1.5, and PageUp 90 stops at the maximum of
        // 10.
        Assert.Equal(1.5f, main.orthographicSize, 3);
        host.Execute("key PageUp 90");
        Assert.Equal(10, main.orthographicSize, 3);
        host.Execute("key PageDown 3");
        // PageDown 3 from 10 is expected to zoom in by 0.7 in total, leaving 9.3.
        Assert.Equal(10 - 0.7f, main.orthographicSize, 3);
        Assert.Empty(Engine.LoggedExceptions);
    }

    [Fact]
    public void HiddenAdvicesAreSkippedAndTipsOnlyFollowTheTutorials()
    {
        // The console is created only so that the popup canvas exists for the tutorials to use.
        new HostConsole();
        PlayerTutorials tutorials = new PlayerTutorials(null);
        // The first call yields exactly one popup, which Skip(1) later leaves out of the compared
        // list.
        tutorials.ShowTutorials();
        Assert.Single(Can_Popups_Code.Instance.ActivePopups);

        tutorials.Active = true;
        // Everything is hidden except tutorial 4 and tip 2, so only those can produce popups.
        tutorials.Tutorials.ForEach(t => t.Hide = t != tutorials.Tutorials[4]);
        tutorials.Tips.ForEach(t => t.Hide = t != tutorials.Tips[2]);
        tutorials.ShowTips();
        // Tips shown before any tutorial add no popup.
        Assert.Single(Can_Popups_Code.Instance.ActivePopups);
        tutorials.ShowTutorials();
        tutorials.ShowTutorials();
        tutorials.ShowTips();
        tutorials.ShowTips();
        string[] shown = Can_Popups_Code.Instance.ActivePopups.Skip(1).Select(p => ((PopupAdvice)p).Content.text).ToArray();
        // Tutorial 4 is expected only once across two calls, while tip 2 is expected after each
        // call.
        Assert.Equal(new[] { tutorials.Tutorials[4].Text, tutorials.Tips[2].Text, tutorials.Tips[2].Text }, shown);
    }

    [Fact]
    public void NewsKeepsTheLastThreeAndHidesWhenAllAreClosed()
    {
        HostConsole host = Play.NewRandomGame();
        // Four items are created, but only the last three are kept, so "新闻 1" is dropped.
        for (int i = 1; i <= 4; i++)
        {
            Panel_News.Instance.CreateNews("新闻 " + i);
        }
        // RunUntilIdle lets the queued news reach the screen before it is read.
        host.RunUntilIdle();
        string screen = host.Execute("screen");
        Assert.DoesNotContain("新闻 1", screen);
        Assert.Contains("NewsItem(Clone)] 新闻 2", screen);
        host.Execute("click NewsItem(Clone)");
        host.Execute("click NewsItem(Clone)");
        host.Execute("click NewsItem(Clone)");
        // Once all three remaining items are closed, the news panel itself is deactivated.
        Assert.False(Panel_News.Instance.gameObject.activeSelf);
    }
}
