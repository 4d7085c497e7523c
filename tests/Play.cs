using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Plays the game through the host console, as a player would.
/// </summary>
public static class Play
{
    /// <summary>
    /// A new random world of mapSize x mapSize provinces, the first nation picked and the game started.
    /// </summary>
    public static HostConsole NewRandomGame(int mapSize = 10, float nationShare = 0.04f, int seed = 1, bool tutorials = false)
    {
        HostConsole host = new HostConsole(seed);
        host.Execute("click BtnNewGame");
        host.Execute("type SliderMapSize " + mapSize);
        // Invariant culture writes the share with a dot on every locale, so the slider reads 0.04
        // and not a comma form.
        host.Execute("type SliderNations " + nationShare.ToString(System.Globalization.CultureInfo.InvariantCulture));
        host.Execute("click BtnGenerate");
        // Tapping the first nation's central province picks that nation for the player before play
        // starts.
        Tap(host, WorldController.Instance.GetCentralProvince(WorldController.Instance.Nations[0]));
        if (!tutorials)
        {
            // The toggle flips the setting, and tutorials start on, so it is clicked only when
            // they are not wanted.
            host.Execute("click ToggleTutorial");
        }
        host.Execute("click BtnPlay");
        // Closes the info popup that opens when play begins.
        host.Execute("click PopupInfo(Clone)/BtnOK");
        return host;
    }

    /// <summary>
    /// Divisions as production finishes them, placed as a corps: the player's through the placing mapmode.
    /// </summary>
    public static Corps Place(HostConsole host, Nation nation, Province province, int divisions = 1)
    {
        for (int i = 0; i < divisions; i++)
        {
            GameObject division = Object.Instantiate(nation.Production.BuildableDivisions[0]);
            division.transform.SetParent(nation.Production.transform);
            nation.Production.PlacableDivisions.Add(division);
        }
        // Only the player's corps goes through the placing mapmode. Other nations get theirs
        // straight from the military controller, holding every placable division.
        if (nation != Player.Instance.Controlling)
        {
            return MilitaryController.Instance.CreateCorps(province, nation, nation.Production.PlacableDivisions.ConvertAll(d => d.GetComponent<Division>()));
        }
        host.Execute("click BtnPlacing");
        Tap(host, province);
        // The new corps is taken as the last one in the province's array.
        Corps[] corps = province.GetCorpsArray();
        return corps[corps.Length - 1];
    }

    public static string Tap(HostConsole host, Province province)
    {
        Vector3 position = province.transform.position;
        // Invariant culture keeps the decimal point in the coordinates, whatever the locale.
        return host.Execute("tap " + position.x.ToString(System.Globalization.CultureInfo.InvariantCulture) + " " + position.y.ToString(System.Globalization.CultureInfo.InvariantCulture));
    }

    /// <summary>
    /// Presses the turn button and waits until the round is done.
    /// </summary>
    public static string NextRound(HostConsole host)
    {
        return host.Execute("click TurnButton");
    }
}
