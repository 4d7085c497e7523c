/*
 * Builds the military prefabs under the inactive Prefabs root: the corps with its floating army
 * symbol, the battle object and its two particle effects, the waypoint, the field symbol and the
 * ICBM visuals. It then fills the corps side panel, the statistics popup and two extra mapmode
 * buttons. It writes into the World and Military components that BuildGameWorld put on the
 * GameWorld prefab, and into PanelCorps, PopupStats and PanelMapmode, so it relies on
 * BuildGameWorld, BuildGameUI and BuildPopups having run first, which Build ensures.
 * MakeBattleParticles is its only helper; it is called twice and gives each battle particle prefab
 * its own copy of the same hierarchy.
 */
using UnityEngine;
using UnityEngine.UI;

public partial class MainScene
{
    /// <summary>
    /// The corps, battle, waypoint, field symbol and ICBM prefabs, the corps panel, the statistics popup and the
    /// placing and ICBM buttons.
    /// </summary>
    partial void BuildMilitary()
    {
        // The corps prefab sits directly under the inactive Prefabs root, so none of its
        // components wake while it is wired here.
        Corps corps = MakeNode("Corps", this.Prefabs, typeof(Corps), typeof(UIDContainer)).GetComponent<Corps>();
        // The army symbol is a child of the corps and floats 0.2 world units above the corps
        // origin.
        corps.ArmySymbol = MakeNode("ArmySymbol", corps.transform, typeof(ArmySymbol)).GetComponent<ArmySymbol>();
        corps.ArmySymbol.transform.localPosition = new Vector3(0, 0.2f, 0);
        // The flag and text sit in the world rather than on the 1280x720 canvases, so their sizes
        // are in world units: 0.3 by 0.2.
        corps.ArmySymbol.Flag = MakeImage("Flag", corps.ArmySymbol.transform, 0, 0, 0.3f, 0.2f);
        corps.ArmySymbol.Text = MakeText("Text", corps.ArmySymbol.transform, 0, 0, string.Empty, 0.3f, 0.2f);
        // Blank sprites carry only a name; each call makes its own sprite object.
        corps.DeathSymbol = BlankSprite("DeathSymbol");
        corps.SurrenderSymbol = BlankSprite("SurrenderSymbol");
        this.Military.PrefabCorps = corps.gameObject;
        // World receives the army symbol object that is nested inside the corps prefab, not a
        // separate object.
        this.World.PrefabArmySymbol = corps.ArmySymbol.gameObject;

        this.Military.PrefabBattle = MakeNode("Battle", this.Prefabs, typeof(Battle));
        // Each particle prefab gets its own light, arrow and smoke children from
        // MakeBattleParticles.
        this.Military.PrefabBattleParticles = MakeBattleParticles("BattleParticles", this.Prefabs);
        this.Military.PrefabBattleParticlesWater = MakeBattleParticles("BattleParticlesWater", this.Prefabs);

        Waypoint waypoint = MakeNode("Waypoint", this.Prefabs, typeof(SpriteRenderer), typeof(Waypoint)).GetComponent<Waypoint>();
        waypoint.SpriteDot = BlankSprite("WaypointDot");
        waypoint.SpriteArrow = BlankSprite("WaypointArrow");
        // The renderer starts on the dot sprite; SpriteArrow is only stored on the component.
        waypoint.GetComponent<SpriteRenderer>().sprite = waypoint.SpriteDot;
        waypoint.transform.localScale = new Vector3(0.2f, 0.2f, 1);
        this.World.PrefabWaypoint = waypoint.gameObject;
        // WaypointSprite is the same Sprite object as waypoint.SpriteDot, not a second blank
        // sprite.
        this.World.WaypointSprite = waypoint.SpriteDot;
        this.World.PrefabFieldSymbol = MakeNode("FieldSymbol", this.Prefabs, typeof(SpriteRenderer), typeof(FieldSymbol));
        this.World.PrefabICBMIcon = MakeNode("ICBMIcon", this.Prefabs, typeof(SpriteRenderer));
        this.World.PrefabICBMIcon.GetComponent<SpriteRenderer>().sprite = BlankSprite("ICBMIcon");
        this.World.PrefabICBMIcon.transform.localScale = new Vector3(0.4f, 0.4f, 1);
        // This prefab carries a FieldSymbol next to its particle system, so it has both a
        // SpriteRenderer and a ParticleSystemRenderer.
        this.World.PrefabICBMParticles = MakeNode("ICBMParticles", this.Prefabs, typeof(SpriteRenderer), typeof(ParticleSystem), typeof(ParticleSystemRenderer), typeof(FieldSymbol));

        Panel_Corps_Code panelCorps = this.PanelCorps.GetComponent<Panel_Corps_Code>();
        MakeText("Title", this.PanelCorps.transform, 0, 250, "军团", 220);
        // The list is a bare rect, 220 by 60, placed below the panel title.
        panelCorps.List = MakeUI("List", this.PanelCorps.transform, 0, 180, 220, 60);
        // Corps entries are cloned from this inactive template; the Image and Button make each
        // entry clickable.
        panelCorps.PrefabEntry = MakeTemplate("CorpsEntry", panelCorps.List.transform, typeof(Image), typeof(Button));
        panelCorps.PrefabEntry.GetComponent<RectTransform>().sizeDelta = new Vector2(220, 55);
        MakeText("Text", panelCorps.PrefabEntry.transform, -30, 0, string.Empty, 160, 55);
        // The listener is null, so MakeButton attaches no click handler to the split button here.
        MakeButton("BtnSplit", panelCorps.PrefabEntry.transform, 80, 0, "分割", null, 50, 30);

        PopupStats stats = this.PopupStats.GetComponent<PopupStats>();
        MakeText("Title", this.PopupStats.transform, 0, 300, "统计");
        stats.List = MakeUI("List", this.PopupStats.transform, 0, 240, 600, 40);
        // Unlike the other templates, this one gets no Image or Button, so stats entries are not
        // clickable.
        stats.PrefabEntry = MakeTemplate("StatsEntry", stats.List.transform);
        stats.PrefabEntry.GetComponent<RectTransform>().sizeDelta = new Vector2(600, 40);
        MakeImage("Flag", stats.PrefabEntry.transform, -270, 0, 50, 30);
        MakeText("Text", stats.PrefabEntry.transform, 30, 0, string.Empty, 520, 40);
        // This OK button sits at the bottom centre, 300 units below the popup's middle.
        MakeButton("BtnOK", this.PopupStats.transform, 0, -300, "确定", stats.Ok_Click);

        Panel_Mapmode_Code mapmode = this.PanelMapmode.GetComponent<Panel_Mapmode_Code>();
        // These buttons continue the mapmode row. BtnMenu at x 10, width 100, spans -40 to 60.
        // Placing at 115, width 90, spans 70 to 160. ICBM at 210 spans 165 to 255. That leaves a
        // 5-unit gap before TurnButton, which spans 260 to 380.
        MakeButton("BtnPlacing", mapmode.transform, 115, 0, "放置部队", mapmode.Placing_Click, 90);
        MakeButton("BtnICBM", mapmode.transform, 210, 0, "洲际导弹", mapmode.ICBM_Click, 90);
    }

    /// <summary>
    /// Builds one battle particle prefab. A root holds the ParticleSystem, its renderer and
    /// BattleParticles, and three children hang from it: a light, a sprite arrow and a smoke
    /// particle system. Each is wired into a BattleParticles field.
    /// </summary>
    private static GameObject MakeBattleParticles(string name, Transform parent)
    {
        BattleParticles particles = MakeNode(name, parent, typeof(ParticleSystem), typeof(ParticleSystemRenderer), typeof(BattleParticles)).GetComponent<BattleParticles>();
        particles.EffectLight = MakeNode("EffectLight", particles.transform, typeof(Light)).GetComponent<Light>();
        particles.Arrow = MakeNode("Arrow", particles.transform, typeof(SpriteRenderer));
        particles.Arrow.GetComponent<SpriteRenderer>().sprite = BlankSprite("BattleArrow");
        // The arrow is scaled three times taller than wide: 0.1 by 0.3.
        particles.Arrow.transform.localScale = new Vector3(0.1f, 0.3f, 1);
        particles.Smoke = MakeNode("Smoke", particles.transform, typeof(ParticleSystem), typeof(ParticleSystemRenderer)).GetComponent<ParticleSystem>();
        return particles.gameObject;
    }
}
