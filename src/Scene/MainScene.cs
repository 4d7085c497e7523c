/*
 * Builds the whole game scene in code, in two phases. Load creates a MainScene and calls Build.
 * Build creates every scene root through Root, inactive and recorded in roots, and puts every
 * prefab under the Prefabs root, which is never activated. Load then switches the roots on, so
 * their components wake with all fields already set. Build runs fixed steps whose order matters:
 * cameras and settings first, then BuildGameWorld, whose object the Loader needs, then the UI
 * canvases and popups, whose objects are stored in public fields so that the per-area partial
 * Build methods can fill them last. The static Make helpers all create an object, parent it
 * without moving it, size it and add components.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// The main scene and its prefabs, as the Unity editor holds them: the scene objects, the prefabs
/// (kept under the inactive "Prefabs" root, so they never run themselves), the values that the
/// inspector sets and the listeners that the buttons and toggles call. Load builds it all and then
/// activates the scene, so Awake and Start run. The parts of each area of the game are built in the
/// partial files beside this one (MainScene.Economy.cs, ...).
/// </summary>
public partial class MainScene
{
    /// <summary>
    /// Parent of every prefab. It is deactivated before any child exists and is never added to
    /// roots, so nothing under it becomes active in the hierarchy.
    /// </summary>
    public Transform Prefabs;
    public Can_Popups_Code Popups;
    public Can_Game_UI_Code GameUI;
    public Player Player;
    public GameObject GameWorld;
    /// <summary>
    /// World, Generator, Military and Market are components on the single GameWorld prefab object,
    /// cached by BuildGameWorld.
    /// </summary>
    public WorldController World;
    public WorldGenerator Generator;
    public MilitaryController Military;
    public MarketController Market;
    /// <summary>
    /// BuildMarket reads this prefab's tradable resources, so BuildGameWorld must set it before the
    /// partial methods run.
    /// </summary>
    public Nation NationPrefab;
    /// <summary>
    /// The Popup fields are set in BuildPopups (PopupNewGame in BuildPopupNewGame) and the Panel
    /// fields in BuildGameUI. The partial Build methods use them to add each area's contents, and
    /// reading one before its step gives null.
    /// </summary>
    public GameObject PopupNewGame;
    public GameObject PopupIndustry;
    public GameObject PopupEnhancements;
    public GameObject PopupDiplomacy;
    public GameObject PopupMarket;
    public GameObject PopupStats;
    public GameObject PanelMapmode;
    public GameObject PanelProvince;
    public GameObject PanelCorps;
    public GameObject PanelRequests;
    public GameObject PanelNews;

    /// <summary>
    /// Every object made by Root, in creation order. Load activates them in this order, and each
    /// one's Awake runs during its own SetActive call.
    /// </summary>
    private List<GameObject> roots = new List<GameObject>();

    /// <summary>
    /// Builds the scene and starts it.
    /// </summary>
    public static MainScene Load()
    {
        // Build runs to completion before anything is activated, so no Awake or OnEnable sees a
        // reference that is still unset.
        MainScene scene = new MainScene();
        scene.Build();
        // Following Build's order, activation starts with MainCamera, PreviewCamera, UICamera,
        // Player, WorldSettings, SavegameManager and Loader, and goes on to the game UI, nation,
        // tooltip and popup canvases.
        foreach (GameObject root in scene.roots)
        {
            root.SetActive(true);
        }
        return scene;
    }

    /// <summary>
    /// Each area's partial file may implement one of these. As partial void methods, a call to one
    /// with no implementation is legal and does nothing.
    /// </summary>
    partial void BuildWorldGeneration();
    partial void BuildEconomy();
    partial void BuildDiplomacy();
    partial void BuildMarket();
    partial void BuildMilitary();
    partial void BuildMessages();

    private void Build()
    {
        // Prefabs is created and deactivated before anything is parented to it, so no prefab
        // component wakes while its fields are being set.
        this.Prefabs = new GameObject("Prefabs").transform;
        this.Prefabs.gameObject.SetActive(false);

        Camera mainCamera = this.Root("MainCamera", typeof(Camera), typeof(MainCamera), typeof(CamTouchScrolling), typeof(CamTouchZoom)).GetComponent<Camera>();
        // orthographicSize is half the view height in world units, so 5 shows 10 units top to
        // bottom when the camera draws orthographically. At z -10 the camera looks along +z at the
        // plane z = 0.
        mainCamera.orthographicSize = 5;
        mainCamera.transform.position = new Vector3(0, 0, -10);
        // The light and background are children of the camera and move with it; the background
        // starts inactive.
        mainCamera.GetComponent<MainCamera>().PointLight = MakeNode("PointLight", mainCamera.transform, typeof(Light)).GetComponent<Light>();
        mainCamera.GetComponent<MainCamera>().Background = MakeNode("Background", mainCamera.transform, typeof(SpriteRenderer));
        mainCamera.GetComponent<MainCamera>().Background.SetActive(false);

        // The preview camera uses the same framing as the main camera but has only a background
        // child.
        Camera previewCamera = this.Root("PreviewCamera", typeof(Camera), typeof(PreviewCamera)).GetComponent<Camera>();
        previewCamera.orthographicSize = 5;
        previewCamera.transform.position = new Vector3(0, 0, -10);
        previewCamera.GetComponent<PreviewCamera>().Background = MakeNode("Background", previewCamera.transform, typeof(SpriteRenderer));
        previewCamera.GetComponent<PreviewCamera>().Background.SetActive(false);

        Camera uiCamera = this.Root("UICamera", typeof(Camera), typeof(UICamera)).GetComponent<Camera>();
        // Size 360 at position (640, 360) frames world y 0 to 720 and, at a 16:9 aspect, x 0 to
        // 1280. That is exactly the 1280x720 rect that each canvas root is centred on at (640,
        // 360).
        uiCamera.orthographicSize = 360;
        uiCamera.transform.position = new Vector3(640, 360, -10);

        // The Player object also carries the StrategicManager; only the Player component is kept.
        this.Player = this.Root("Player", typeof(StrategicManager), typeof(Player)).GetComponent<Player>();

        WorldSettings settings = this.Root("WorldSettings", typeof(WorldSettings)).GetComponent<WorldSettings>();
        // These values are written while WorldSettings is still inactive, so they are already in
        // place when it wakes.
        settings.AI_Enabled = true;
        settings.FogOfWar = true;
        settings.ManpowerRatePerCS = 0.5f;
        settings.ManpowerRatePerProvince = 0.25f;

        // No reference to this root is kept here; it only joins roots so that Load activates it.
        this.Root("SavegameManager", typeof(SavegameManager));

        // This must precede the Loader, which takes this.GameWorld as its prefab; run later,
        // GameWorldPrefab would be null.
        this.BuildGameWorld();

        Loader loader = this.Root("Loader", typeof(Loader)).GetComponent<Loader>();
        loader.GameWorldPrefab = this.GameWorld;
        // The Loader receives the Camera components themselves.
        loader.MainCameraObj = mainCamera;
        loader.PreviewCameraObj = previewCamera;

        // Both UI builders run before the partial methods, which add content to the panels and
        // popups stored by these two calls.
        this.BuildGameUI();
        this.BuildPopups();

        // The area builders run last because they write into objects from all the earlier steps.
        // For example, BuildMilitary fills PanelCorps and PopupStats, and BuildMarket reads
        // NationPrefab.
        this.BuildWorldGeneration();
        this.BuildEconomy();
        this.BuildDiplomacy();
        this.BuildMarket();
        this.BuildMilitary();
        this.BuildMessages();
    }

    #region Helpers

    /// <summary>
    /// A scene root, inactive until the scene starts.
    /// </summary>
    private GameObject Root(string name, params System.Type[] components)
    {
        GameObject go = new GameObject(name);
        // Deactivating before AddComponent means the new components get no Awake or OnEnable until
        // Load activates the root. The object has no parent, so it sits at the top level of the
        // scene.
        go.SetActive(false);
        foreach (System.Type type in components)
        {
            go.AddComponent(type);
        }
        this.roots.Add(go);
        return go;
    }

    /// <summary>
    /// A plain object under the parent, with the components.
    /// </summary>
    public static GameObject MakeNode(string name, Transform parent, params System.Type[] components)
    {
        GameObject go = new GameObject(name);
        // With worldPositionStays false, the default local position, rotation and scale are kept,
        // so the node sits exactly at its parent's origin. Components added under an inactive
        // parent stay asleep.
        go.transform.SetParent(parent, false);
        foreach (System.Type type in components)
        {
            go.AddComponent(type);
        }
        return go;
    }

    /// <summary>
    /// A UI element at (x, y) from its parent's centre, of w x h pixels.
    /// </summary>
    public static GameObject MakeUI(string name, Transform parent, float x, float y, float w, float h, params System.Type[] components)
    {
        // Passing RectTransform to the constructor makes the transform a RectTransform from the
        // start. A new RectTransform has both anchors at (0.5, 0.5), so sizeDelta equals the real
        // size. For example, x 100, y 0, w 200, h 40 spans 0 to 200 across and -20 to 20 up,
        // relative to the parent's pivot.
        GameObject go = new GameObject(name, typeof(RectTransform));
        go.transform.SetParent(parent, false);
        go.transform.localPosition = new Vector3(x, y, 0);
        go.GetComponent<RectTransform>().sizeDelta = new Vector2(w, h);
        // Components are added after the rect is sized, so they find it already positioned.
        foreach (System.Type type in components)
        {
            go.AddComponent(type);
        }
        return go;
    }

    public static Text MakeText(string name, Transform parent, float x, float y, string text, float w = 300, float h = 30)
    {
        // Only the string is set, at a default size of 300 by 30; the other Text properties keep
        // the component's defaults.
        Text label = MakeUI(name, parent, x, y, w, h, typeof(Text)).GetComponent<Text>();
        label.text = text;
        return label;
    }

    public static Image MakeImage(string name, Transform parent, float x, float y, float w, float h, Sprite sprite = null)
    {
        Image image = MakeUI(name, parent, x, y, w, h, typeof(Image)).GetComponent<Image>();
        // With the default null sprite, the Image draws a plain rectangle in its colour.
        image.sprite = sprite;
        return image;
    }

    /// <summary>
    /// A button with its caption in the child "Text".
    /// </summary>
    public static Button MakeButton(string name, Transform parent, float x, float y, string caption, UnityAction onClick, float w = 160, float h = 30)
    {
        // The caption child is always named "Text" and matches the button's size.
        // BuildPopupCommand and BuildPopupsOffer find it by that name, so renaming it breaks them.
        Button button = MakeUI(name, parent, x, y, w, h, typeof(Image), typeof(Button)).GetComponent<Button>();
        MakeText("Text", button.transform, 0, 0, caption, w, h);
        // Callers that pass null get a button with no listener; the order buttons in
        // BuildPopupCommand add their own.
        if (onClick != null)
        {
            button.onClick.AddListener(onClick);
        }
        return button;
    }

    /// <summary>
    /// A toggle with its caption in the child "Label".
    /// </summary>
    public static Toggle MakeToggle(string name, Transform parent, float x, float y, string label, bool on, UnityAction<bool> onChanged = null, ToggleGroup group = null)
    {
        // Toggles have a fixed size of 160 by 30, with the label shifted 20 units right of the
        // toggle's centre.
        Toggle toggle = MakeUI(name, parent, x, y, 160, 30, typeof(Image), typeof(Toggle)).GetComponent<Toggle>();
        MakeText("Label", toggle.transform, 20, 0, label, 140, 30);
        // The group is assigned before isOn is set, so the starting state is set with the group
        // already known.
        toggle.group = group;
        toggle.isOn = on;
        // The listener is added after isOn, so setting the starting value does not call onChanged.
        if (onChanged != null)
        {
            toggle.onValueChanged.AddListener(onChanged);
        }
        return toggle;
    }

    public static InputField MakeInput(string name, Transform parent, float x, float y, string text)
    {
        // Input fields have a fixed size of 160 by 30; text is the starting value shown in the
        // field.
        InputField input = MakeUI(name, parent, x, y, 160, 30, typeof(Image), typeof(InputField)).GetComponent<InputField>();
        input.text = text;
        return input;
    }

    public static Slider MakeSlider(string name, Transform parent, float x, float y, float min, float max, float value, bool wholeNumbers)
    {
        Slider slider = MakeUI(name, parent, x, y, 300, 30, typeof(Slider)).GetComponent<Slider>();
        // The range and whole-number mode are set before value, because value is clamped and
        // rounded to the current settings. With the default range 0 to 1, the map size start value
        // of 16 would become 1.
        slider.minValue = min;
        slider.maxValue = max;
        slider.wholeNumbers = wholeNumbers;
        slider.value = value;
        return slider;
    }

    /// <summary>
    /// A blank placeholder for the art that the game's sprites would show.
    /// </summary>
    public static Sprite BlankSprite(string name)
    {
        // The sprite covers the whole 1x1 texture with a centred pivot. At the default 100 pixels
        // per unit it is 0.01 world units wide. Every call creates a new texture, so sprites with
        // equal names are still distinct objects.
        Sprite sprite = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), new Vector2(0.5f, 0.5f));
        sprite.name = name;
        return sprite;
    }

    /// <summary>
    /// A popup prefab with its component T, of the size of the canvas.
    /// </summary>
    public GameObject MakePopup<T>(string name, bool fullscreen) where T : PopupGeneral
    {
        // Popups are prefabs under Prefabs. At 1280 by 720 they cover the whole canvas, and every
        // popup made here is blocking; only FullscreenPopup varies with the argument.
        GameObject popup = MakeUI(name, this.Prefabs, 0, 0, 1280, 720, typeof(Image), typeof(T));
        popup.GetComponent<T>().Blocking = true;
        popup.GetComponent<T>().FullscreenPopup = fullscreen;
        return popup;
    }

    /// <summary>
    /// An inactive template inside a list, that the code clones for each entry.
    /// </summary>
    public static GameObject MakeTemplate(string name, Transform list, params System.Type[] components)
    {
        // The template takes a default size of 300 by 30, and callers resize it afterwards.
        // Because it is inactive, it shows no entry itself, and a clone of it starts inactive
        // until something activates it.
        GameObject template = MakeUI(name, list, 0, 0, 300, 30, components);
        template.SetActive(false);
        return template;
    }

    #endregion

    /// <summary>
    /// The world prefab (Loader.GameWorldPrefab), the nation prefab and the mapmodes.
    /// </summary>
    private void BuildGameWorld()
    {
        // A single object carries all eight world controllers, and the following lines cache four
        // of them. Because it sits under Prefabs, none of them run until the Loader uses it.
        this.GameWorld = MakeNode("GameWorld", this.Prefabs, typeof(WorldController), typeof(WorldGenerator), typeof(WorldLoader), typeof(WorldSaver), typeof(ScenarioLoader), typeof(RelationController), typeof(MilitaryController), typeof(MarketController));
        this.World = this.GameWorld.GetComponent<WorldController>();
        this.Generator = this.GameWorld.GetComponent<WorldGenerator>();
        this.Military = this.GameWorld.GetComponent<MilitaryController>();
        this.Market = this.GameWorld.GetComponent<MarketController>();
        // Empty children of GameWorld, handed to the generator as parents for nations and
        // provinces.
        this.Generator.ContainerNations = MakeNode("Nations", this.GameWorld.transform);
        this.Generator.ContainerProvinces = MakeNode("Provinces", this.GameWorld.transform);

        // Each mapmode is its own prefab under Prefabs, holding only its Mapmode component and its
        // tooltip text.
        this.World.MapmodePolitical = this.MakeMapmode<PoliticalMapmode>("MapmodePolitical", "政治地图");
        this.World.MapmodeDiplomacy = this.MakeMapmode<DiplomacyMapmode>("MapmodeDiplomacy", "外交地图");
        this.World.MapmodePlacing = this.MakeMapmode<PlacingMapmode>("MapmodePlacing", "放置部队: 点击你的一个省份");
        this.World.MapmodeNationPicking = this.MakeMapmode<NationPickingMapmode>("MapmodeNationPicking", "选择一个国家");
        this.World.MapmodeICBM = this.MakeMapmode<ICBMMapmode>("MapmodeICBM", "洲际导弹: 点击目标省份");

        this.World.PrefabInfoMessage = MakeNode("InfoMessage", this.Prefabs, typeof(InfoMessage));

        // The nation prefab carries its AI and statistics components next to Nation, and World
        // uses the same object as PrefabNation.
        this.NationPrefab = MakeNode("Nation", this.Prefabs, typeof(Nation), typeof(UIDContainer), typeof(AIMain), typeof(AIDiplomacy), typeof(AIIndustry), typeof(AIProduction), typeof(AIResearch), typeof(AITrading), typeof(Statistics)).GetComponent<Nation>();
        this.World.PrefabNation = this.NationPrefab.gameObject;
        // The six national resources share a Resources child. Each gets exactly one type flag, and
        // Nation stores the GameObject rather than the Resource.
        Transform resources = MakeNode("Resources", this.NationPrefab.transform).transform;
        this.NationPrefab.ResourceMetal = MakeResource("Metal", resources, "金属").gameObject;
        this.NationPrefab.ResourceMetal.GetComponent<Resource>().Metal = true;
        this.NationPrefab.ResourceOil = MakeResource("Oil", resources, "石油").gameObject;
        this.NationPrefab.ResourceOil.GetComponent<Resource>().Oil = true;
        this.NationPrefab.ResourceMaterial = MakeResource("Material", resources, "材料").gameObject;
        this.NationPrefab.ResourceMaterial.GetComponent<Resource>().Material = true;
        this.NationPrefab.ResourceMoney = MakeResource("Money", resources, "金钱").gameObject;
        this.NationPrefab.ResourceMoney.GetComponent<Resource>().Money = true;
        this.NationPrefab.ResourceManpower = MakeResource("Manpower", resources, "人力").gameObject;
        this.NationPrefab.ResourceManpower.GetComponent<Resource>().Manpower = true;
        this.NationPrefab.ResourceIndustry = MakeResource("Industry", resources, "工业").gameObject;
        this.NationPrefab.ResourceIndustry.GetComponent<Resource>().Industry = true;
        // These nodes are direct children of Nation. The NationIndustry node named "Industry" sits
        // beside "Resources", not inside it, so it is a different object from the Industry
        // resource.
        this.NationPrefab.Research = MakeNode("Research", this.NationPrefab.transform, typeof(NationResearch)).GetComponent<NationResearch>();
        this.NationPrefab.Production = MakeNode("Production", this.NationPrefab.transform, typeof(NationProduction)).GetComponent<NationProduction>();
        this.NationPrefab.Diplomacy = MakeNode("Diplomacy", this.NationPrefab.transform, typeof(NationDiplomacy)).GetComponent<NationDiplomacy>();
        this.NationPrefab.Industry = MakeNode("Industry", this.NationPrefab.transform, typeof(NationIndustry)).GetComponent<NationIndustry>();
    }

    private GameObject MakeMapmode<T>(string name, string tooltip) where T : Mapmode
    {
        // The generic parameter chooses which Mapmode subclass is added; the tooltip is set on
        // that component.
        GameObject mapmode = MakeNode(name, this.Prefabs, typeof(T));
        mapmode.GetComponent<T>().Tooltip = tooltip;
        return mapmode;
    }

    public static Resource MakeResource(string name, Transform parent, string resourceName, params System.Type[] components)
    {
        // Resource is added first, so extra components, such as the ProvinceEnhancement and
        // Buildable from MakeEnhancement, share its object. ResourceName is set last.
        Resource resource = MakeNode(name, parent, typeof(Resource)).GetComponent<Resource>();
        foreach (System.Type type in components)
        {
            resource.gameObject.AddComponent(type);
        }
        resource.ResourceName = resourceName;
        return resource;
    }

    /// <summary>
    /// The canvases of the game's panels, of the nation panel and of the tooltips.
    /// </summary>
    private void BuildGameUI()
    {
        // Adding RectTransform replaces the default Transform. The canvas is centred at (640, 360)
        // and sized 1280 by 720, matching the UI camera's view.
        this.GameUI = this.Root("Can_Game_UI_Code", typeof(RectTransform), typeof(Can_Game_UI_Code)).GetComponent<Can_Game_UI_Code>();
        Transform ui = this.GameUI.transform;
        ui.position = new Vector3(640, 360, 0);
        ui.GetComponent<RectTransform>().sizeDelta = new Vector2(1280, 720);

        // The round panel at (560, 300), 160 by 40, spans x 480 to 640 and y 280 to 320 of a
        // canvas running ±640 by ±360, so it touches the right edge near the top.
        this.GameUI.PanelRound = MakeUI("PanelRound", ui, 560, 300, 160, 40, typeof(Image));
        this.GameUI.TxtRound = MakeText("TxtRound", this.GameUI.PanelRound.transform, 0, 0, string.Empty, 160, 40);

        // The mapmode panel at (-240, -330), 800 by 60, spans x -640 to 160 and y -360 to -300, so
        // it sits flush with the bottom-left corner.
        Panel_Mapmode_Code mapmode = MakeUI("Panel_Mapmode", ui, -240, -330, 800, 60, typeof(Image), typeof(Panel_Mapmode_Code)).GetComponent<Panel_Mapmode_Code>();
        this.PanelMapmode = mapmode.gameObject;
        // Buttons 100 wide placed 110 apart leave 10-unit gaps: Political spans -370 to -270 and
        // Diplomacy spans -260 to -160.
        MakeButton("BtnPolitical", mapmode.transform, -320, 0, "政治", mapmode.Political_Click, 100);
        MakeButton("BtnDiplomacy", mapmode.transform, -210, 0, "外交", mapmode.Diplomacy_Click, 100);
        MakeButton("BtnEcoView", mapmode.transform, -100, 0, "经济", mapmode.EcoView_Click, 100);
        MakeButton("BtnMenu", mapmode.transform, 10, 0, "菜单", mapmode.Menu_Click, 100);
        mapmode.TurnButton = MakeButton("TurnButton", mapmode.transform, 320, 0, "下一轮", mapmode.TurnButton_Click, 120);

        // Eight buttons 30 high, spaced 40 apart from y 140 down to -140, reach ±155, inside the
        // panel's ±165.
        Panel_Controlmenu menu = MakeUI("Panel_Controlmenu", ui, -520, 40, 200, 330, typeof(Image), typeof(Panel_Controlmenu)).GetComponent<Panel_Controlmenu>();
        MakeButton("BtnProduction", menu.transform, 0, 140, "生产", menu.Production_Click);
        MakeButton("BtnResearch", menu.transform, 0, 100, "研究", menu.Research_Click);
        MakeButton("BtnIndustry", menu.transform, 0, 60, "工业", menu.Industry_Click);
        MakeButton("BtnDiplomacy", menu.transform, 0, 20, "外交", menu.Diplomacy_Click);
        MakeButton("BtnMarket", menu.transform, 0, -20, "市场", menu.Market_Click);
        MakeButton("BtnCommand", menu.transform, 0, -60, "战略指令", menu.Command_Click);
        MakeButton("BtnSave", menu.transform, 0, -100, "保存", menu.Save_Click);
        MakeButton("BtnMainMenu", menu.transform, 0, -140, "主菜单", menu.MainMenu_Click);

        Panel_Sidemenu_Code sidemenu = MakeUI("Panel_Sidemenu", ui, 520, 0, 240, 560, typeof(Image), typeof(Panel_Sidemenu_Code)).GetComponent<Panel_Sidemenu_Code>();
        // The province and corps panels share the sidemenu's full rect, stacked on the same spot.
        this.PanelProvince = MakeUI("Panel_Province", sidemenu.transform, 0, 0, 240, 560, typeof(Panel_Province_Code));
        this.PanelCorps = MakeUI("Panel_Corps", sidemenu.transform, 0, 0, 240, 560, typeof(Panel_Corps_Code));

        this.PanelRequests = MakeUI("Panel_Requests", ui, -590, 150, 100, 300, typeof(Image), typeof(Panel_Requests));
        this.PanelNews = MakeUI("Panel_News", ui, 200, -250, 600, 100, typeof(Image), typeof(Panel_News));

        // The nation bar has its own root beside the game UI canvas, with the same centre and
        // size.
        Transform nationCanvas = this.Root("Can_Nation", typeof(RectTransform)).transform;
        nationCanvas.position = new Vector3(640, 360, 0);
        nationCanvas.GetComponent<RectTransform>().sizeDelta = new Vector2(1280, 720);
        // At y 335 and 50 high, the bar spans 310 to 360: the top strip of the canvas.
        Panel_Nation_Code nation = MakeUI("Panel_Nation", nationCanvas, 0, 335, 1280, 50, typeof(Image), typeof(Panel_Nation_Code)).GetComponent<Panel_Nation_Code>();
        nation.Flag = MakeImage("Flag", nation.transform, -610, 0, 50, 40);
        // The resource texts are 180 wide and placed 190 apart, from x -480 to 470, leaving 10
        // units between them.
        nation.TxtMetal = MakeText("TxtMetal", nation.transform, -480, 0, string.Empty, 180);
        nation.TxtOil = MakeText("TxtOil", nation.transform, -290, 0, string.Empty, 180);
        nation.TxtMaterial = MakeText("TxtMaterial", nation.transform, -100, 0, string.Empty, 180);
        nation.TxtMoney = MakeText("TxtMoney", nation.transform, 90, 0, string.Empty, 180);
        nation.TxtManpower = MakeText("TxtManpower", nation.transform, 280, 0, string.Empty, 180);
        nation.TxtIndustry = MakeText("TxtIndustry", nation.transform, 470, 0, string.Empty, 180);

        Can_Tooltips tooltips = this.Root("Can_Tooltips", typeof(RectTransform), typeof(Can_Tooltips)).GetComponent<Can_Tooltips>();
        tooltips.transform.position = new Vector3(640, 360, 0);
        tooltips.GetComponent<RectTransform>().sizeDelta = new Vector2(1280, 720);
        // The tooltip prefab lives under Prefabs, not on the tooltip canvas. Its close button
        // passes that same object, captured by the lambda, to Tooltip_Click.
        GameObject tooltip = MakeUI("Tooltip", this.Prefabs, 0, 0, 400, 200, typeof(Image));
        MakeText("Text", tooltip.transform, 0, 0, string.Empty, 400, 200);
        MakeButton("BtnClose", tooltip.transform, 0, -80, "关闭", () => tooltips.Tooltip_Click(tooltip), 100);
        tooltips.PrefabTooltip = tooltip;
    }

    /// <summary>
    /// The popups canvas and the popup prefabs of the first part of the game.
    /// </summary>
    private void BuildPopups()
    {
        // The popup canvas is the last root created in Build, so it is activated last.
        this.Popups = this.Root("Can_Popups_Code", typeof(RectTransform), typeof(Can_Popups_Code)).GetComponent<Can_Popups_Code>();
        this.Popups.transform.position = new Vector3(640, 360, 0);
        this.Popups.GetComponent<RectTransform>().sizeDelta = new Vector2(1280, 720);

        // The main menu is not fullscreen; its three buttons are 40 units apart.
        GameObject mainmenu = this.MakePopup<PopupMainmenu>("PopupMainmenu", false);
        PopupMainmenu menu = mainmenu.GetComponent<PopupMainmenu>();
        MakeText("Title", mainmenu.transform, 0, 150, "战争与策略");
        MakeButton("BtnNewGame", mainmenu.transform, 0, 60, "新游戏", menu.NewGame_Click);
        MakeButton("BtnScenario", mainmenu.transform, 0, 20, "剧本", menu.Scenario_Click);
        MakeButton("BtnLoad", mainmenu.transform, 0, -20, "读取游戏", menu.Load_Click);
        this.Popups.PrefabPopupMainmenu = mainmenu;

        this.BuildPopupNewGame();

        // The loading popups are built directly with MakeUI rather than MakePopup, so they have
        // neither the full-canvas size nor the Blocking setting.
        this.Popups.PrefabPopupLoading = this.MakeLoading("PopupLoading", 400, 200);
        this.Popups.PrefabPopupLoadingSmall = this.MakeLoading("PopupLoadingSmall", 200, 60);

        GameObject info = this.MakePopup<PopupInfo>("PopupInfo", false);
        PopupInfo popupInfo = info.GetComponent<PopupInfo>();
        popupInfo.Title = MakeText("Title", info.transform, 0, 120, string.Empty);
        popupInfo.Content = MakeText("Content", info.transform, 0, 40, string.Empty, 500, 120);
        // The icon sits inside a 400x40 Icons holder rather than directly on the popup.
        popupInfo.Icon = MakeImage("Icon", MakeUI("Icons", info.transform, 0, -50, 400, 40).transform, 0, 0, 40, 30);
        MakeButton("BtnOK", info.transform, 0, -120, "确定", popupInfo.Ok_Click);
        this.Popups.PrefabPopupInfo = info;

        GameObject yesNo = this.MakePopup<PopupYesNo>("PopupYesNo", false);
        PopupYesNo popupYesNo = yesNo.GetComponent<PopupYesNo>();
        popupYesNo.Title = MakeText("Title", yesNo.transform, 0, 120, string.Empty);
        popupYesNo.Content = MakeText("Content", yesNo.transform, 0, 40, string.Empty, 500, 120);
        MakeButton("BtnYes", yesNo.transform, -90, -120, "是", popupYesNo.Yes_Click);
        MakeButton("BtnNo", yesNo.transform, 90, -120, "否", popupYesNo.No_Click);
        this.Popups.PrefabPopupYesNo = yesNo;

        GameObject advice = this.MakePopup<PopupAdvice>("PopupAdvice", false);
        PopupAdvice popupAdvice = advice.GetComponent<PopupAdvice>();
        popupAdvice.Title = MakeText("Title", advice.transform, 0, 120, string.Empty);
        popupAdvice.Content = MakeText("Content", advice.transform, 0, 40, string.Empty, 500, 120);
        // The lambda drops the toggle's bool, and ToggleHide_Changed is called without it.
        popupAdvice.ToggleHide = MakeToggle("ToggleHide", advice.transform, 0, -60, "不再显示", false, on => popupAdvice.ToggleHide_Changed());
        MakeButton("BtnOK", advice.transform, 0, -120, "确定", popupAdvice.Ok_Click);
        this.Popups.PrefabPopupAdvice = advice;

        GameObject request = this.MakePopup<PopupContractRequest>("PopupContractRequest", false);
        PopupContractRequest popupRequest = request.GetComponent<PopupContractRequest>();
        popupRequest.Title = MakeText("Title", request.transform, 0, 150, string.Empty);
        popupRequest.Content = MakeText("Content", request.transform, 0, 70, string.Empty, 500, 120);
        popupRequest.Icon = MakeImage("Icon", MakeUI("Icons", request.transform, 0, -20, 400, 40).transform, 0, 0, 40, 30);
        // The auto-accept toggle lives inside PanelAutoAccept, so hiding that panel hides the
        // toggle too.
        popupRequest.PanelAutoAccept = MakeUI("PanelAutoAccept", request.transform, 0, -70, 300, 30);
        popupRequest.ToggleAutoAccept = MakeToggle("ToggleAutoAccept", popupRequest.PanelAutoAccept.transform, 0, 0, "总是接受这个国家的这份合同", false);
        popupRequest.BtnAccept = MakeButton("BtnAccept", request.transform, -90, -130, "接受", popupRequest.Accept_Click);
        popupRequest.BtnDecline = MakeButton("BtnDecline", request.transform, 90, -130, "拒绝", popupRequest.Decline_Click);
        this.Popups.PrefabPopupContractRequest = request;

        // Each sub-builder makes one popup prefab and stores it on Popups.
        this.BuildPopupProduction();
        this.BuildPopupResearch();
        this.BuildPopupSplitCorps();
        this.BuildPopupCommand();
        this.BuildPopupPeace();
        this.BuildPopupsOffer();

        // These popups get their contents in the partial Build methods. Each is stored twice: on
        // Popups as the prefab, and in this class's field for those methods to find.
        this.PopupIndustry = this.MakePopup<PopupIndustry>("PopupIndustry", false);
        this.Popups.PrefabPopupIndustry = this.PopupIndustry;
        this.PopupEnhancements = this.MakePopup<PopupEnhancements>("PopupEnhancements", false);
        this.Popups.PrefabPopupEnhancements = this.PopupEnhancements;
        this.PopupDiplomacy = this.MakePopup<PopupDiplomacy>("PopupDiplomacy", true);
        this.Popups.PrefabPopupDiplomacy = this.PopupDiplomacy;
        this.PopupMarket = this.MakePopup<PopupMarket>("PopupMarket", true);
        this.Popups.PrefabPopupMarket = this.PopupMarket;
        this.PopupStats = this.MakePopup<PopupStats>("PopupStats", false);
        this.Popups.PrefabPopupStats = this.PopupStats;
    }

    private GameObject MakeLoading(string name, float w, float h)
    {
        // The title at y 15 and the message at y -15 are each 30 high, so together they fill a
        // 60-high band. The small 200x60 variant fits them exactly.
        GameObject loading = MakeUI(name, this.Prefabs, 0, 0, w, h, typeof(Image), typeof(PopupLoading));
        MakeText("Title", loading.transform, 0, 15, "请稍候...", w, 30);
        loading.GetComponent<PopupLoading>().Message = MakeText("Message", loading.transform, 0, -15, string.Empty, w, 30);
        return loading;
    }

    private void BuildPopupNewGame()
    {
        GameObject popup = this.MakePopup<PopupNewGame>("PopupNewGame", true);
        PopupNewGame newGame = popup.GetComponent<PopupNewGame>();
        Transform root = popup.transform;
        MakeText("Title", root, -500, 330, "新游戏");

        newGame.GeneratePanel = MakeUI("GeneratePanel", root, -500, 200, 260, 160);
        // The first slider runs from 8 to 40 in whole steps and starts at 16. The second is
        // fractional, from 0.01 to 0.05, and starts at 0.02.
        newGame.Slider1 = MakeSlider("SliderMapSize", newGame.GeneratePanel.transform, 0, 50, 8, 40, 16, true);
        newGame.TxtSlider1 = MakeText("TxtSlider1", newGame.GeneratePanel.transform, 0, 20, string.Empty, 260);
        newGame.Slider2 = MakeSlider("SliderNations", newGame.GeneratePanel.transform, 0, -20, 0.01f, 0.05f, 0.02f, false);
        newGame.TxtSlider2 = MakeText("TxtSlider2", newGame.GeneratePanel.transform, 0, -50, string.Empty, 260);
        newGame.GenerateButtonPanel = MakeUI("GenerateButtonPanel", root, -500, 80, 260, 40);
        MakeButton("BtnGenerate", newGame.GenerateButtonPanel.transform, 0, 0, "生成", newGame.Generate_Click);

        newGame.ScenarioPanel = MakeUI("ScenarioPanel", root, -500, 150, 260, 300);
        GameObject list = MakeUI("ScenarioList", newGame.ScenarioPanel.transform, 0, 0, 260, 300);
        // Scenario entries are cloned from this inactive template, and each entry's button calls
        // its own Entry_Click.
        newGame.PrefabScenarioEntry = MakeTemplate("ScenarioEntry", list.transform, typeof(Image), typeof(Button), typeof(ScenarioEntry));
        ScenarioEntry entry = newGame.PrefabScenarioEntry.GetComponent<ScenarioEntry>();
        entry.Title = MakeText("Title", entry.transform, 0, 0, string.Empty);
        entry.GetComponent<Button>().onClick.AddListener(entry.Entry_Click);

        newGame.RenderPanel = MakeUI("RenderPanel", root, -360, -250, 800, 500, typeof(Image));
        // A zero pivot makes localPosition (-360, -250) the panel's bottom-left corner, so the
        // 800x500 rect extends to (440, 250).
        newGame.RenderPanel.GetComponent<RectTransform>().pivot = Vector2.zero;
        // The render texture matches the panel's 800 by 500 size and has a 24-bit depth buffer.
        newGame.CamTexture = new RenderTexture(800, 500, 24);
        newGame.TxtDescription = MakeText("TxtDescription", root, 100, 290, string.Empty, 800, 60);

        newGame.InfoPanelPick = MakeUI("InfoPanelPick", root, -500, -100, 260, 60);
        MakeText("Text", newGame.InfoPanelPick.transform, 0, 0, "点击地图选择你的国家", 260);
        // InfoPanelPicked uses the same rect as InfoPanelPick, so both occupy one spot.
        newGame.InfoPanelPicked = MakeUI("InfoPanelPicked", root, -500, -100, 260, 60);
        MakeText("Text", newGame.InfoPanelPicked.transform, 0, 15, "你的国家:", 260);
        newGame.InfoPanelPickedImage = MakeImage("Flag", newGame.InfoPanelPicked.transform, 0, -15, 50, 30);

        // The tutorial toggle starts on and has no listener.
        newGame.ToggleTutorial = MakeToggle("ToggleTutorial", root, -500, -170, "教程和提示", true);
        newGame.PlayButton = MakeButton("BtnPlay", root, -500, -220, "开始游戏", newGame.Play_Click);
        MakeButton("BtnBack", root, -500, -260, "返回", newGame.Back_Click);
        this.Popups.PrefabPopupNewGame = popup;
        this.PopupNewGame = popup;
    }

    private void BuildPopupProduction()
    {
        GameObject popup = this.MakePopup<PopupProduction>("PopupProduction", true);
        PopupProduction production = popup.GetComponent<PopupProduction>();
        Transform root = popup.transform;
        MakeText("Title", root, 0, 330, "生产");

        MakeText("TxtOptions", root, -450, 290, "可以建设");
        production.BuildOptionList = MakeUI("BuildOptionList", root, -450, 100, 300, 360);
        production.TxtBuilding = MakeText("TxtBuilding", root, -100, 290, string.Empty);
        production.BuildingList = MakeUI("BuildingList", root, -100, 100, 300, 360);
        // This prefab is made directly on the popup root with MakeUI and stays active, unlike the
        // MakeTemplate entries.
        production.PrefabBuildableIcon = MakeUI("BuildableIcon", root, 0, 0, 300, 30, typeof(Image), typeof(Button), typeof(BuildableEntry));
        BuildableEntry entry = production.PrefabBuildableIcon.GetComponent<BuildableEntry>();
        entry.Title = MakeText("Text", entry.transform, 0, 0, string.Empty);
        entry.GetComponent<Button>().onClick.AddListener(entry.Entry_Click);

        // Caption row i is placed at y 290 - 30i. The last row, i = 13, lands at -100, just above
        // TxtDescription at -150.
        string[] captions = { "软攻击", "硬攻击", "防御", "静态防御", "组织", "补给消耗", "需要石油", "成本: 金属", "石油", "材料", "金钱", "人力", "工业/回合", "回合" };
        Text[] values = new Text[captions.Length];
        for (int i = 0; i < captions.Length; i++)
        {
            MakeText("Caption" + i, root, 200, 290 - i * 30, captions[i], 150);
            values[i] = MakeText("Value" + i, root, 350, 290 - i * 30, string.Empty, 150);
        }
        // The fields take values by index, in the order of captions; reordering captions without
        // changing these lines would put values under the wrong labels.
        production.TxtSoftAttack = values[0];
        production.TxtHardAttack = values[1];
        production.TxtDefense = values[2];
        production.TxtStaticDefense = values[3];
        production.TxtOrganisation = values[4];
        production.TxtSupplyUsage = values[5];
        production.TxtNeedsOil = values[6];
        production.TxtCostsMetal = values[7];
        production.TxtCostsOil = values[8];
        production.TxtCostsMaterial = values[9];
        production.TxtCostsMoney = values[10];
        production.TxtCostsManpower = values[11];
        production.TxtCostsIP = values[12];
        production.TxtCostsRounds = values[13];
        production.TxtDescription = MakeText("TxtDescription", root, 275, -150, string.Empty, 300, 60);

        Transform buttons = MakeUI("Buttons", root, 275, -230, 300, 40).transform;
        // Each action button sits inside its own 140x40 holder object, placed 80 units left or
        // right of the Buttons centre.
        production.BuildButton = MakeButton("BuildButton", MakeUI("BuildHolder", buttons, -80, 0, 140, 40).transform, 0, 0, string.Empty, production.Btn_Build_Click, 140);
        production.BuildMoreButton = MakeButton("BuildMoreButton", MakeUI("BuildMoreHolder", buttons, 80, 0, 140, 40).transform, 0, 0, "再建四个", production.Btn_BuildMore_Click, 140);
        MakeButton("BtnHelp", root, 450, -300, "帮助", production.Help_Click, 100);
        MakeButton("BtnClose", root, 560, -300, "关闭", production.Close_Click, 100);

        // Button and text colours are stored on the popup rather than applied here.
        production.GreenButton = new Color(0.2f, 0.7f, 0.2f);
        production.RedButton = new Color(0.8f, 0.2f, 0.2f);
        production.GreyButton = new Color(0.5f, 0.5f, 0.5f);
        production.PositiveText = Color.black;
        production.NegativeText = Color.red;
        this.Popups.PrefabPopupProduction = popup;
    }

    private void BuildPopupResearch()
    {
        GameObject popup = this.MakePopup<PopupResearch>("PopupResearch", true);
        PopupResearch research = popup.GetComponent<PopupResearch>();
        Transform root = popup.transform;
        MakeText("Title", root, 0, 330, "研究");

        research.Grid = MakeUI("Grid", root, -250, 20, 700, 560, typeof(GridLayoutGroup), typeof(GridAutosizer));
        // A fixed column count of 3 makes the grid add rows rather than columns as elements are
        // added.
        research.Grid.GetComponent<GridLayoutGroup>().constraint = GridLayoutGroup.Constraint.FixedColumnCount;
        research.Grid.GetComponent<GridLayoutGroup>().constraintCount = 3;
        research.Grid.GetComponent<GridAutosizer>().PaddingAllSides = 5;
        research.Grid.GetComponent<GridAutosizer>().Spacing = 5;
        // The tech element prefab is built under Prefabs, outside the grid, and its button calls
        // its own Element_Click.
        research.PrefabTechGridElement = MakeUI("TechGridElement", this.Prefabs, 0, 0, 200, 40, typeof(Image), typeof(Button), typeof(TechGridElement));
        TechGridElement element = research.PrefabTechGridElement.GetComponent<TechGridElement>();
        element.Title = MakeText("Text", element.transform, 0, 0, string.Empty, 200, 40);
        element.GetComponent<Button>().onClick.AddListener(element.Element_Click);

        MakeText("CaptionFinalCosts", root, 350, 290, "研究费用/回合:", 150);
        research.TextFinalCosts = MakeText("TextFinalCosts", root, 500, 290, string.Empty, 150);
        research.TextTechTitle = MakeText("TextTechTitle", root, 420, 230, string.Empty);
        research.TextTechDescr = MakeText("TextTechDescr", root, 420, 120, string.Empty, 300, 160);
        MakeText("CaptionTechCosts", root, 350, 20, "费用/回合:", 150);
        research.TextTechCosts = MakeText("TextTechCosts", root, 500, 20, string.Empty, 150);
        research.BtnResearch = MakeButton("BtnResearch", MakeUI("ResearchHolder", root, 420, -40, 160, 40).transform, 0, 0, "研究", research.Button_Click);
        research.BtnResearchColor = new Color(0.2f, 0.7f, 0.2f);
        research.BtnCancelColor = new Color(0.8f, 0.2f, 0.2f);
        MakeButton("BtnHelp", root, 450, -300, "帮助", research.Help_Click, 100);
        MakeButton("BtnClose", root, 560, -300, "关闭", research.Close_Click, 100);
        this.Popups.PrefabPopupResearch = popup;
    }

    private void BuildPopupSplitCorps()
    {
        GameObject popup = this.MakePopup<PopupSplitCorps>("PopupSplitCorps", false);
        PopupSplitCorps split = popup.GetComponent<PopupSplitCorps>();
        Transform root = popup.transform;
        MakeText("Title", root, 0, 250, "分割军团");
        MakeText("CaptionCurrent", root, -170, 210, "现在的军团");
        split.ListCurrentCorps = MakeUI("ListCurrentCorps", root, -170, 20, 300, 360);
        MakeText("CaptionNew", root, 170, 210, "新的军团");
        split.ListNewCorps = MakeUI("ListNewCorps", root, 170, 20, 300, 360);
        // The division entry prefab is made active inside the current-corps list rather than
        // through MakeTemplate.
        split.PrefabDivisionEntry = MakeUI("DivisionEntry", split.ListCurrentCorps.transform, 0, 0, 300, 30, typeof(Image), typeof(Button), typeof(DivisionListEntry));
        DivisionListEntry entry = split.PrefabDivisionEntry.GetComponent<DivisionListEntry>();
        entry.Title = MakeText("Text", entry.transform, 0, 0, string.Empty);
        entry.GetComponent<Button>().onClick.AddListener(entry.Entry_Click);
        MakeButton("BtnSplit", root, -90, -220, "分割", split.Btn_Split_Click);
        MakeButton("BtnCancel", root, 90, -220, "取消", split.Btn_Cancel_Click);
        this.Popups.PrefabPopupSplitCorps = popup;
    }

    private void BuildPopupCommand()
    {
        GameObject popup = this.MakePopup<PopupCommand>("PopupCommand", false);
        PopupCommand command = popup.GetComponent<PopupCommand>();
        Transform root = popup.transform;
        MakeText("Title", root, 0, 300, "战略指令");
        command.InfoTxt = MakeText("InfoTxt", root, 0, 260, "你的军队执行的战略命令:", 500);

        // The table, creation, nation-select and army-type panels all share the rect (0, 40, 500,
        // 380), layered on one spot.
        command.PanelTable = MakeUI("PanelTable", root, 0, 40, 500, 380);
        command.PrefabOrderEntry = MakeUI("OrderEntry", command.PanelTable.transform, 0, 0, 400, 30, typeof(Image), typeof(Button), typeof(OrderEntry));
        OrderEntry orderEntry = command.PrefabOrderEntry.GetComponent<OrderEntry>();
        orderEntry.Title = MakeText("Text", orderEntry.transform, 0, 0, string.Empty, 340);
        orderEntry.TargetFlag = MakeImage("TargetFlag", orderEntry.transform, 180, 0, 40, 30);
        orderEntry.GetComponent<Button>().onClick.AddListener(orderEntry.Entry_Click);

        command.PanelCreation = MakeUI("PanelCreation", root, 0, 40, 500, 380);
        // The orders and names arrays are parallel; entry i gives both the order component and the
        // button name.
        System.Type[] orders = { typeof(OrderCentralizeTroops), typeof(OrderDefendNation), typeof(OrderProtectBeaches), typeof(OrderProtectBorders), typeof(OrderProtectBordersTo) };
        string[] names = { "BtnCentralizeTroops", "BtnDefendNation", "BtnProtectBeaches", "BtnProtectBorders", "BtnProtectBordersTo" };
        for (int i = 0; i < orders.Length; i++)
        {
            Button button = MakeButton(names[i], command.PanelCreation.transform, 0, 120 - i * 40, string.Empty, null, 240);
            // The order component is added to the button object itself, and AddComponent's result
            // is cast to StrategicOrder.
            StrategicOrder order = (StrategicOrder)button.gameObject.AddComponent(orders[i]);
            button.transform.Find("Text").GetComponent<Text>().text = order.GetName();
            // buttonObject is declared inside the loop body, so each lambda keeps its own button.
            // Capturing the shared i would leave every handler seeing its final value.
            GameObject buttonObject = button.gameObject;
            button.onClick.AddListener(() => command.OrderBtn_Click(buttonObject));
        }

        command.PanelNationSelect = MakeUI("PanelNationSelect", root, 0, 40, 500, 380);
        command.ToggleShowNeighbours = MakeToggle("ToggleShowNeighbours", command.PanelNationSelect.transform, 0, 170, "只显示邻国", false, on => command.ToggleShowNeighbours_Changed());
        Transform nationList = MakeUI("NationList", command.PanelNationSelect.transform, 0, -20, 400, 340).transform;
        command.PrefabNationEntry = MakeUI("NationEntry", nationList, 0, 0, 60, 40, typeof(Image), typeof(Button), typeof(NationSelectEntry));
        NationSelectEntry nationEntry = command.PrefabNationEntry.GetComponent<NationSelectEntry>();
        nationEntry.GetComponent<Button>().onClick.AddListener(nationEntry.Entry_Click);

        command.PanelArmytype = MakeUI("PanelArmytype", root, 0, 40, 500, 380);
        ToggleGroup armytypes = command.PanelArmytype.AddComponent<ToggleGroup>();
        // The three army-type toggles share one ToggleGroup, with "all troops" on at the start.
        command.ToggleTypeAll = MakeToggle("ToggleTypeAll", command.PanelArmytype.transform, 0, 120, "所有部队", true, null, armytypes);
        command.ToggleTypeGuards = MakeToggle("ToggleTypeGuards", command.PanelArmytype.transform, 0, 80, "只有边防部队", false, null, armytypes);
        command.ToggleTypeNoGuards = MakeToggle("ToggleTypeNoGuards", command.PanelArmytype.transform, 0, 40, "边防部队除外", false, null, armytypes);
        command.TxtOrderInfo = MakeText("TxtOrderInfo", command.PanelArmytype.transform, 0, -40, string.Empty, 450, 60);

        // Each button sits in its own 160x40 holder, and the stored reference is the button's
        // GameObject.
        command.RemoveBtn = MakeButton("BtnRemove", MakeUI("RemoveHolder", root, -180, -200, 160, 40).transform, 0, 0, "删除", command.Remove_Click).gameObject;
        command.AddBtn = MakeButton("BtnAdd", MakeUI("AddHolder", root, 0, -200, 160, 40).transform, 0, 0, "添加", command.Add_Click).gameObject;
        command.BackBtn = MakeButton("BtnBack", MakeUI("BackHolder", root, 180, -200, 160, 40).transform, 0, 0, "返回", command.Back_Click).gameObject;
        command.CloseBtn = MakeButton("BtnClose", MakeUI("CloseHolder", root, 180, -250, 160, 40).transform, 0, 0, "关闭", command.Close_Click).gameObject;
        MakeButton("BtnHelp", root, -180, -250, "帮助", command.Help_Click);
        this.Popups.PrefabPopupCommand = popup;
    }

    private void BuildPopupPeace()
    {
        GameObject popup = this.MakePopup<PopupPeace>("PopupPeace", false);
        PopupPeace peace = popup.GetComponent<PopupPeace>();
        Transform root = popup.transform;
        MakeText("Title", root, 0, 250, "和平");
        peace.WarscoreTxt = MakeText("WarscoreTxt", root, 0, 200, string.Empty);
        peace.BtnWhitePeace = MakeButton("BtnWhitePeace", root, 0, 150, "白色和平", peace.WhitePeace_Click, 240);
        peace.BtnAnnex = MakeButton("BtnAnnex", root, 0, 110, "吞并 (要求 100%)", peace.Annex_Click, 240);
        peace.ClaimProvincesTxt = MakeText("ClaimProvincesTxt", root, -100, 50, string.Empty);
        peace.ClaimProvinces = MakeInput("ClaimProvinces", root, 150, 50, string.Empty);
        MakeText("TakeResourcesTxt", root, -100, 10, "拿走他们资源的百分比:");
        peace.TakeResources = MakeInput("TakeResources", root, 150, 10, string.Empty);
        // The send button starts with an empty caption.
        peace.BtnSendConditions = MakeButton("BtnSendConditions", root, 0, -50, string.Empty, peace.Send_Click, 300);
        MakeButton("BtnCancel", root, 0, -100, "取消", peace.BtnCancel_Click);
        this.Popups.PrefabPopupPeace = popup;
    }

    private void BuildPopupsOffer()
    {
        // Both the sell and price toggle lists use these four names, in this order.
        string[] resources = { "金属", "石油", "材料", "金钱" };

        GameObject create = this.MakePopup<PopupOfferCreate>("PopupOfferCreate", false);
        PopupOfferCreate offerCreate = create.GetComponent<PopupOfferCreate>();
        offerCreate.WindowCaption = MakeText("WindowCaption", create.transform, 0, 250, string.Empty);
        MakeText("CaptionSell", create.transform, -150, 200, "出售");
        offerCreate.TogglesSell = MakeUI("TogglesSell", create.transform, -150, 100, 200, 160, typeof(ToggleGroup)).GetComponent<ToggleGroup>();
        offerCreate.TogglesSellList = new List<Toggle>();
        MakeText("CaptionPrice", create.transform, 150, 200, "价格");
        offerCreate.TogglesPrice = MakeUI("TogglesPrice", create.transform, 150, 100, 200, 160, typeof(ToggleGroup)).GetComponent<ToggleGroup>();
        offerCreate.TogglesPriceList = new List<Toggle>();
        for (int i = 0; i < resources.Length; i++)
        {
            // Sell starts on index 0 and price on index 3. The toggles sit at y 60, 20, -20 and
            // -60, so at 30 high they stay within the 160-high group's ±80.
            offerCreate.TogglesSellList.Add(MakeToggle("ToggleSell" + i, offerCreate.TogglesSell.transform, 0, 60 - i * 40, resources[i], i == 0, null, offerCreate.TogglesSell));
            offerCreate.TogglesPriceList.Add(MakeToggle("TogglePrice" + i, offerCreate.TogglesPrice.transform, 0, 60 - i * 40, resources[i], i == 3, null, offerCreate.TogglesPrice));
        }
        MakeText("CaptionAmount", create.transform, -100, -20, "出售数量:");
        offerCreate.InputAmountToSell = MakeInput("InputAmountToSell", create.transform, 100, -20, "10.00");
        Button createButton = MakeButton("BtnCreate", create.transform, -180, -150, string.Empty, offerCreate.Create_Click);
        // The create button's caption Text is found through MakeButton's fixed child name "Text".
        offerCreate.BtnCreateCaption = createButton.transform.Find("Text").GetComponent<Text>();
        offerCreate.ButtonDelete = MakeButton("BtnDelete", create.transform, 0, -150, "删除", offerCreate.Delete_Click);
        MakeButton("BtnCancel", create.transform, 180, -150, "取消", offerCreate.Cancel_Click);
        this.Popups.PrefabPopupCreateOffer = create;

        GameObject buy = this.MakePopup<PopupOfferBuy>("PopupOfferBuy", false);
        PopupOfferBuy offerBuy = buy.GetComponent<PopupOfferBuy>();
        MakeText("Title", buy.transform, 0, 250, "购买");
        MakeText("CaptionSelling", buy.transform, -150, 180, "出售:");
        offerBuy.ImgSelling = MakeImage("ImgSelling", buy.transform, -50, 180, 30, 30);
        MakeText("CaptionPrice", buy.transform, 50, 180, "价格:");
        offerBuy.ImgPrice = MakeImage("ImgPrice", buy.transform, 150, 180, 30, 30);
        MakeText("CaptionAvailable", buy.transform, -100, 130, "可用:");
        offerBuy.TxtAvailable = MakeText("TxtAvailable", buy.transform, 100, 130, string.Empty);
        MakeText("CaptionPricePerUnit", buy.transform, -100, 90, "单价:");
        offerBuy.TxtPrice = MakeText("TxtPrice", buy.transform, 100, 90, string.Empty);
        MakeText("CaptionBuy", buy.transform, -100, 40, "购买数量:");
        // The buy amount field starts at "0.00".
        offerBuy.InputBuy = MakeInput("InputBuy", buy.transform, 100, 40, "0.00");
        offerBuy.TxtPriceTotal = MakeText("TxtPriceTotal", buy.transform, 0, 0, string.Empty);
        MakeButton("BtnBuy", buy.transform, -180, -150, "购买", offerBuy.Buy_Click);
        MakeButton("BtnBuyAll", buy.transform, 0, -150, "全部购买", offerBuy.BuyAll_Click);
        MakeButton("BtnCancel", buy.transform, 180, -150, "取消", offerBuy.Cancel_Click);
        this.Popups.PrefabPopupBuyOffer = buy;
    }
}
