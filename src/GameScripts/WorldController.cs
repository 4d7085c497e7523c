/*
 * Holds the live game world as a scene singleton: its nations, provinces, corps and contracts,
 * plus two per-nation indexes of owned and controlled provinces. It builds the world from a
 * scenario, a generator or an XML save, and drives every round through DoNextRound and the
 * DoNextRound_Co coroutine. The coroutine runs a fixed order: diplomacy cleanup, AI turns, corps
 * movement, MilitaryController checks, province and nation updates, removal of nations without
 * territory, the win and loss check, resources, mapmode refresh, summary popups, AI contract
 * handling, market, contract cleanup, Round++ and animation. SetProvinceOwner and
 * SetProvinceController keep the Province fields and the indexes in step, and can flag every AI
 * and corps as dirty.
 */
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Xml;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;

/// <summary>
/// Implements XMLManageable through GetXMLElement and ParseFromXML, which save and restore only the
/// world size, the round counter and WorldEffect.
/// </summary>
public class WorldController : MonoBehaviour, XMLManageable
{
    /// <summary>
    /// Set in Awake, so it refers to the last WorldController that woke; the other code in this
    /// class also reaches itself through Instance.
    /// </summary>
    public static WorldController Instance;
    public Sprite WaypointSprite;
    public Sprite PassengerShipSprite;

    public GameObject PrefabProvince;
    public GameObject PrefabNation;
    public GameObject PrefabBorder;
    public GameObject PrefabArmySymbol;
    public GameObject PrefabContractWar;
    public GameObject PrefabContractAlliance;
    public GameObject PrefabContractTradeEmbargo;
    public GameObject PrefabContractNonAggression;
    public GameObject PrefabContractWarning;
    public GameObject PrefabContractGift;
    public GameObject PrefabContractPeace;
    public GameObject PrefabInfoMessage;
    public GameObject PrefabWaypoint;
    public GameObject PrefabICBMIcon;
    public GameObject PrefabICBMParticles;
    public GameObject PrefabFieldSymbol;
    public GameObject MapmodePolitical;
    public GameObject MapmodeDiplomacy;
    public GameObject MapmodePlacing;
    public GameObject MapmodeNationPicking;
    public GameObject MapmodeICBM;
    /// <summary>
    /// The mapmode object that is active now; SwitchMapmode sets it and UpdateCurrentMapmode
    /// reactivates it. It stays null until the first SwitchMapmode call.
    /// </summary>
    public GameObject CurrentMapmode;

    public GameObject ContainerContracts;
    public GameObject ContainerDeletedNations;
    public GameObject ContainerWaypoints;
    public GameObject ContainerICBMGfx;
    /// <summary>
    /// Round-trips through the "worldEffect" XML attribute.
    /// </summary>
    public bool WorldEffect = false;

    /// <summary>
    /// The current round number.
    /// </summary>
    public int Round = 0;

    /// <summary>
    /// Last state applied by SwitchEcoView; it is global even when that call was limited to one
    /// nation's provinces.
    /// </summary>
    private bool ecoViewOn = false;
    /// <summary>
    /// Width and Height are set by the generator setup and by ParseFromXML, and CenterCamera uses
    /// them to place the camera.
    /// </summary>
    public int Width;
    public int Height;

    /// <summary>
    /// CreateNation picks one of these at random, so the list must be non-empty before any nation
    /// is created.
    /// </summary>
    public List<Sprite> FlagSprites = new List<Sprite>();

    /// <summary>
    /// All borders. Used for rendering and thus refreshing the borders.
    /// </summary>
    private List<GameObject> borders = new List<GameObject>();
    /// <summary>
    /// All nations in the world.
    /// </summary>
    private List<Nation> nations = new List<Nation>();
    /// <summary>
    /// All provinces in the world.
    /// </summary>
    private HashSet<Province> provinces = new HashSet<Province>();
    /// <summary>
    /// All corps in the world.
    /// </summary>
    private List<Corps> corpsList = new List<Corps>();

    /// <summary>
    /// Queued by CreateInfoMessage during a round; CreateSummaryPopups shows them, destroys their
    /// GameObjects and empties the list.
    /// </summary>
    private List<InfoMessage> InfoMessages = new List<InfoMessage>();

    /// <summary>
    /// Null until the first demo-mode round; it then measures the time since the last ad attempt.
    /// </summary>
    private Stopwatch AdsTimer = null;

    /// <summary>
    /// Returns the live list, not a copy, so callers that add or remove nations (such as
    /// DeleteNation) change the world directly.
    /// </summary>
    public List<Nation> Nations
    {
        get { return nations; }
    }
    /// <summary>
    /// The provinces. Read-Only.
    /// </summary>
    public HashSet<Province> Provinces
    {
        get
        {
            return provinces;
        }
    }

    /// <summary>
    /// The corps. Read-Only.
    /// </summary>
    public List<Corps> CorpsList
    {
        get
        {
            return corpsList;
        }
    }

    /// <summary>
    /// Ocean list, reset in Awake.
    /// </summary>
    public List<Ocean> Oceans = new List<Ocean>();

    /// <summary>
    /// Reverse index from nation to the provinces whose OwnedBy is that nation. SetProvinceOwner
    /// creates entries lazily, so a nation that never owned a province has no key here.
    /// </summary>
    private Dictionary<Nation, HashSet<Province>> NationsOwnedProvinces = new Dictionary<Nation, HashSet<Province>>();
    /// <summary>
    /// Reverse index from nation to the provinces it controls. SetProvinceController maintains it,
    /// and DeleteNation removes the key.
    /// </summary>
    private Dictionary<Nation, HashSet<Province>> NationsControlledProvinces = new Dictionary<Nation, HashSet<Province>>();

    /// <summary>
    /// Resets all world state and replaces each mapmode prefab reference with a fresh instance
    /// parented under this object. From here on those fields point at scene objects, so
    /// SwitchMapmode activates and deactivates the instances and not the prefabs.
    /// </summary>
    void Awake()
    {
        Instance = this;
        this.Round = 0;
        this.borders = new List<GameObject>();
        this.nations = new List<Nation>();
        this.provinces = new HashSet<Province>();
        this.allWaters = new HashSet<Province>();
        this.corpsList = new List<Corps>();
        // Instantiate runs before SetParent, so every mapmode field is overwritten with its clone
        // first and the clones are then parented.
        this.MapmodePolitical = Instantiate(this.MapmodePolitical);
        this.MapmodeDiplomacy = Instantiate(this.MapmodeDiplomacy);
        this.MapmodePlacing = Instantiate(this.MapmodePlacing);
        this.MapmodeNationPicking = Instantiate(this.MapmodeNationPicking);
        this.MapmodeICBM = Instantiate(this.MapmodeICBM);
        this.MapmodePolitical.transform.SetParent(this.transform);
        this.MapmodeDiplomacy.transform.SetParent(this.transform);
        this.MapmodePlacing.transform.SetParent(this.transform);
        this.MapmodeNationPicking.transform.SetParent(this.transform);
        this.MapmodeICBM.transform.SetParent(this.transform);
        this.NationsControlledProvinces = new Dictionary<Nation, HashSet<Province>>();
        this.NationsOwnedProvinces = new Dictionary<Nation, HashSet<Province>>();
        this.InfoMessages = new List<InfoMessage>();
        // Contracts are kept as children of this container, which is how GetAllContracts and
        // CountAllContracts find them.
        this.ContainerContracts = new GameObject("Contracts");
        this.ContainerContracts.transform.SetParent(this.transform);
        this.ContainerDeletedNations = new GameObject("DeletedNations");
        this.ContainerDeletedNations.transform.SetParent(this.transform);
        this.ContainerWaypoints = new GameObject("Waypoints");
        this.ContainerWaypoints.transform.SetParent(this.transform);
        this.ContainerICBMGfx = new GameObject("ContainerICBMGfx");
        this.ContainerICBMGfx.transform.SetParent(this.transform);
        this.Oceans = new List<Ocean>();
    }

    #region Querys
    /// <summary>
    /// Returns the live set when the nation has an entry, otherwise a new empty set that nothing
    /// stores. Adding to the returned set only affects the index in the first case.
    /// </summary>
    public HashSet<Province> GetControlledProvinces_Internal(Nation nation)
    {
        if (this.NationsControlledProvinces.ContainsKey(nation))
        {
            return this.NationsControlledProvinces[nation];
        }
        else
        {
            return new HashSet<Province>();
        }
    }

    /// <summary>
    /// Filters the controlled set down to provinces the nation also owns. For example, controlled
    /// {A, B} with only A owned by the nation gives [A]; occupied foreign land is dropped.
    /// </summary>
    public List<Province> GetOwnedAndControlledProvinces(Nation nation)
    {
        List<Province> result = new List<Province>();
        foreach (Province item in this.GetControlledProvinces_Internal(nation))
        {
            if (item.OwnedBy == nation)
            {
                result.Add(item);
            }
        }
        return result;
    }

    /// <summary>
    /// Same filter as GetOwnedAndControlledProvinces, but it only counts and allocates no list.
    /// </summary>
    public int CountOwnedAndControlledProvinces(Nation nation)
    {
        int count = 0;
        foreach (Province item in this.GetControlledProvinces_Internal(nation))
        {
            if (item.OwnedBy == nation)
            {
                count++;
            }
        }
        return count;
    }

    /// <summary>
    /// Returns a copy, so callers may change ownership while they iterate. Indexing throws
    /// KeyNotFoundException when the nation has no entry, for example after DeleteNation removed
    /// it.
    /// </summary>
    public List<Province> GetOwnedProvinces(Nation nation)
    {
        return new List<Province>(this.NationsOwnedProvinces[nation]);
    }

    /// <summary>
    /// Returns the live set without a copy, and it throws like GetOwnedProvinces for a nation
    /// without an entry.
    /// </summary>
    public HashSet<Province> GetOwnedProvinces_Internal(Nation nation)
    {
        return this.NationsOwnedProvinces[nation];
    }

    /// <summary>
    /// Water provinces; nothing in this class adds to it, while both DeleteProvince overloads
    /// remove from it.
    /// </summary>
    HashSet<Province> allWaters = new HashSet<Province>();
    public HashSet<Province> GetAllWaters_Internal()
    {
        return allWaters;
    }

    /// <summary>
    /// Unlike GetOwnedProvinces, a missing entry gives 0 here. DoNextRound_Co relies on this to
    /// find territoryless nations.
    /// </summary>
    public int CountOwnedProvinces(Nation nation)
    {
        if (this.NationsOwnedProvinces.ContainsKey(nation))
        {
            return this.NationsOwnedProvinces[nation].Count;
        }
        else
        {
            return 0;
        }
    }

    /// <summary>
    /// This and the following corps queries do a linear scan of corpsList that matches on
    /// Corps.OwnedBy; there is no per-nation corps index.
    /// </summary>
    public List<Division> GetDivisionsOf(Nation nation)
    {
        var result = new List<Division>();
        foreach (var item in this.corpsList)
        {
            if (item.OwnedBy == nation)
            {
                result.AddRange(item.Divisions);
            }
        }
        return result;
    }

    public int CountDivisionsOf(Nation nation)
    {
        int amount = 0;
        foreach (var item in this.corpsList)
        {
            if (item.OwnedBy == nation)
            {
                amount += item.Divisions.Count;
            }
        }
        return amount;
    }

    /// <summary>
    /// Sums the organisation of every corps the nation owns.
    /// </summary>
    public int GetTotalArmyOrg(Nation nation)
    {
        int org = 0;
        foreach (var item in this.corpsList)
        {
            if (item.OwnedBy == nation)
            {
                // Each corps value is truncated before it is added, so two corps at 2.7 give 4 and
                // not 5.
                org += (int)item.GetOrg();
            }
        }
        return org;
    }

    public List<Corps> GetCorpsOf(Nation nation)
    {
        var result = new List<Corps>();
        foreach (var item in this.corpsList)
        {
            if (item.OwnedBy == nation)
            {
                result.Add(item);
            }
        }
        return result;
    }

    public int CountCorpsOf(Nation nation)
    {
        int amount = 0;
        foreach (var item in this.corpsList)
        {
            if (item.OwnedBy == nation)
            {
                amount++;
            }
        }
        return amount;
    }

    /// <summary>
    /// Stops at the first matching corps, so it is cheaper than CountCorpsOf(nation) &gt; 0.
    /// </summary>
    public bool HasCorps(Nation nation)
    {
        foreach (var item in this.corpsList)
        {
            if (item.OwnedBy == nation)
            {
                return true;
            }
        }
        return false;
    }
    #endregion

    /// <summary>
    /// The scenario loader fills the world first, and relations are reset after the nations exist.
    /// Borders are rebuilt only once ownership is known, so the border colours match the loaded
    /// owners.
    /// </summary>
    public void SetupWorld(ScenarioEntry scenario)
    {
        ScenarioLoader.Instance.LoadScenario(scenario);
        RelationController.Instance.ResetAllRelations();
        SwitchMapmode(this.MapmodePolitical, Player.Instance.Controlling);
        SwitchEcoView(false);
        Panel_Sidemenu_Code.Instance.gameObject.SetActive(false);
        UpdateNationBorders();
        CenterCamera(Loader.Instance.MainCameraObj);
        MainCamera.Instance.UpdateBackground();
    }

    /// <summary>
    /// Stores the size before generating, because CenterCamera later reads Width and Height.
    /// </summary>
    public void SetupWorld(int width, int height, int amountNations)
    {
        this.Width = width;
        this.Height = height;
        WorldGenerator generator = this.GetComponent<WorldGenerator>();
        generator.GenerateWorld(width, height, amountNations);
        RelationController.Instance.ResetAllRelations();
        SwitchMapmode(this.MapmodePolitical, Player.Instance.Controlling);
        SwitchEcoView(false);
        Panel_Sidemenu_Code.Instance.gameObject.SetActive(false);
        UpdateNationBorders();
        CenterCamera(Loader.Instance.MainCameraObj);
        MainCamera.Instance.UpdateBackground();
    }

    /// <summary>
    /// Restores a saved game. After loading, each province gets a ProvinceMouseController and each
    /// nation's resources are recalculated. When a player nation exists, the camera is moved again
    /// onto it, which overrides the generic CenterCamera position.
    /// </summary>
    public void SetupWorld(string xmlPath)
    {
        XmlDocument document = new XmlDocument();
        document.Load(xmlPath);
        WorldLoader loader = this.GetComponent<WorldLoader>();
        loader.LoadWorld(document);
        SwitchMapmode(this.MapmodePolitical, Player.Instance.Controlling);
        SwitchEcoView(false);
        MilitaryController.Instance.ManageEmitters();
        Panel_Sidemenu_Code.Instance.gameObject.SetActive(false);
        UpdateNationBorders();
        CenterCamera(Loader.Instance.MainCameraObj);
        MainCamera.Instance.UpdateBackground();
        // Mouse controllers are added only on this path; the scenario and generator setups do not
        // add them here.
        foreach (var item in Instance.Provinces)
        {
            item.gameObject.AddComponent<ProvinceMouseController>();
        }
        foreach (var item in this.Nations)
        {
            item.UpdateNationalResources();
        }
        if (Player.Instance.Controlling != null)
        {
            Panel_Nation_Code.Instance.Show(Player.Instance.Controlling);
            Instance.CenterCameraOn(MainCamera.CameraInstance, Player.Instance.Controlling); //Correct camera correctly on player nation
        }
        MainCamera.Instance.GetComponent<CamTouchZoom>().UpdateMipmaps();
    }

    /// <summary>
    /// Places the camera from the world size, and does nothing for a null camera.
    /// </summary>
    public void CenterCamera(Camera cam)
    {
        if (cam != null)
        {
            // For Width 100 and Height 50 the camera goes to (25, 9, -10): a quarter across and
            // 18% up. Z is fixed at -10.
            cam.transform.position = new Vector3(this.Width * 0.25f, this.Height * 0.36f / 2f, -10f);
        }
    }

    /// <summary>
    /// Does nothing when the camera is null or the nation owns and controls no province, because
    /// GetCentralProvince then returns null.
    /// </summary>
    public void CenterCameraOn(Camera cam, Nation nation)
    {
        Province central = this.GetCentralProvince(nation);
        if (cam != null && central != null)
        {
            cam.transform.position = new Vector3(central.transform.position.x, central.transform.position.y, -10);
        }
    }

    /// <summary>
    /// Moves a province from its old owner's index entry to the new owner's, updates
    /// Province.OwnedBy and recolours it (white when the owner is null).
    /// </summary>
    public void SetProvinceOwner(Province province, Nation owner, bool markWorldAsDirty = true)
    {
        // Change detection happens before any state is touched, so the dirty flags fire only for a
        // real ownership change. The index and colour updates still run when the owner stays the
        // same.
        bool changed = false;
        if (owner != province.OwnedBy)
        {
            changed = true;
        }
        // The old owner is read from the province itself, so the index stays correct only if
        // OwnedBy is never set outside this method.
        if (province.OwnedBy != null && this.NationsOwnedProvinces.ContainsKey(province.OwnedBy))
        {
            this.NationsOwnedProvinces[province.OwnedBy].Remove(province);
        }
        if (owner != null && !this.NationsOwnedProvinces.ContainsKey(owner))
        {
            this.NationsOwnedProvinces.Add(owner, new HashSet<Province>());
        }
        if (owner != null)
        {
            this.NationsOwnedProvinces[owner].Add(province);
        }
        // The field is set after the index update, because the removal step reads the previous
        // owner from it.
        province.OwnedBy = owner;
        if (owner != null)
        {
            province.SetColor(owner.NationColor);
        }
        else
        {
            province.SetColor(Color.white);
        }
        // Each nation must carry an AIMain component, or GetComponent returns null and setting the
        // flag throws.
        if (markWorldAsDirty && changed)
        {
            foreach (var nation in this.Nations)
            {
                nation.GetComponent<AIMain>().WorldIsDirty = true;
            }
            foreach (var corps in this.corpsList)
            {
                corps.WorldIsDirty = true;
            }
        }
    }

    /// <summary>
    /// Sets all AI + Corps worlddirty (that the AI must reselect provinces).
    /// </summary>
    public void MarkWorldAsDirty()
    {
        foreach (var nation in this.Nations)
        {
            nation.GetComponent<AIMain>().WorldIsDirty = true;
        }
        foreach (var corps in this.corpsList)
        {
            corps.WorldIsDirty = true;
        }
    }

    /// <summary>
    /// Same bookkeeping as SetProvinceOwner but for ControlledBy and NationsControlledProvinces,
    /// and without a colour change. Callers such as DeleteNation refresh colour and symbols
    /// themselves.
    /// </summary>
    public void SetProvinceController(Province province, Nation controller, bool markWorldAsDirty = true)
    {
        bool changed = false;
        if (controller != province.ControlledBy)
        {
            changed = true;
        }
        if (province.ControlledBy != null && this.NationsControlledProvinces.ContainsKey(province.ControlledBy))
        {
            this.NationsControlledProvinces[province.ControlledBy].Remove(province);
        }
        if (controller != null && !this.NationsControlledProvinces.ContainsKey(controller))
        {
            this.NationsControlledProvinces.Add(controller, new HashSet<Province>());
        }
        if (controller != null)
        {
            this.NationsControlledProvinces[controller].Add(province);
        }
        // Set after the index update, which needs the previous controller.
        province.ControlledBy = controller;
        if (markWorldAsDirty && changed)
        {
            foreach (var nation in this.Nations)
            {
                nation.GetComponent<AIMain>().WorldIsDirty = true;
            }
            foreach (var corps in this.corpsList)
            {
                corps.WorldIsDirty = true;
            }
        }
    }

    #region GetNation
    /// <summary>
    /// Registers a new nation in the nations list and parents it under WorldGenerator's nation
    /// container. It gets no index entry until it first receives a province through
    /// SetProvinceOwner or SetProvinceController.
    /// </summary>
    public Nation CreateNation()
    {
        Nation nation = Instantiate(this.PrefabNation).GetComponent<Nation>();
        nation.World = this;
        this.nations.Add(nation);
        nation.gameObject.transform.SetParent(WorldGenerator.Instance.ContainerNations.transform);
        // The integer Random.Range excludes its upper bound, so any index from 0 to Count-1 can be
        // picked.
        nation.Flag = this.FlagSprites[UnityEngine.Random.Range(0, this.FlagSprites.Count)];
        return nation;
    }
    /// <summary>
    /// Linear search over the UIDContainer component of each nation; returns null when no UID
    /// matches.
    /// </summary>
    public Nation GetNationByUID(string uid)
    {
        foreach (var item in this.Nations)
        {
            if (item.GetComponent<UIDContainer>().UID == uid)
            {
                return item;
            }
        }
        return null;
    }
    #endregion
    #region GetProvince
    /// <summary>
    /// Creates the province, attaches a terrain plane from WorldGenerator and registers it in
    /// provinces. It is not added to allWaters here.
    /// </summary>
    public Province CreateProvince()
    {
        Province prov = Instantiate(this.PrefabProvince).GetComponent<Province>();
        WorldGenerator.Instance.CreateTerrainType(WorldGenerator.Instance.TerrainPlanePrefab, prov);
        prov.transform.SetParent(WorldGenerator.Instance.ContainerProvinces.transform);
        this.provinces.Add(prov);
        return prov;
    }
    /// <summary>
    /// Linear search by UID; returns null when none matches.
    /// </summary>
    public Province GetProvinceByUID(string uid)
    {
        foreach (var item in this.Provinces)
        {
            if (item.GetComponent<UIDContainer>().UID == uid)
            {
                return item;
            }
        }
        return null;
    }
    #endregion
    #region GetCorps
    public Corps GetCorpsByUID(string uid)
    {
        foreach (var item in this.CorpsList)
        {
            if (item.GetComponent<UIDContainer>().UID == uid)
            {
                return item;
            }
        }
        return null;
    }
    #endregion

    /// <summary>
    /// Rebuilds every border sprite from scratch: old border objects are destroyed and the list is
    /// cleared, then each province's border segments are instantiated as its children.
    /// </summary>
    public void UpdateNationBorders()
    {
        // Destroy is deferred to the end of the frame, so clearing the list right after the loop
        // is fine.
        foreach (var item in this.borders)
        {
            Destroy(item);
        }
        this.borders.Clear();
        foreach (var province in this.Provinces)
        {
            // The four out lists are parallel, and entry i of each describes one border segment of
            // this province.
            province.GetBorderPositions(out List<Vector2> positions, out List<Vector3> rotations,
                out List<Vector3> scales, out List<Color> colors);
            //Render the borders
            for (int i = 0; i < positions.Count; i++)
            {
                GameObject border = Instantiate(PrefabBorder, province.transform.position, Quaternion.identity);
                border.transform.SetParent(province.transform);
                border.transform.localPosition = positions[i];
                border.transform.localScale = scales[i];
                border.transform.Rotate(rotations[i].x, rotations[i].y, rotations[i].z);
                border.GetComponent<SpriteRenderer>().sprite = border.GetComponent<Border>().BorderSprite;
                border.GetComponent<SpriteRenderer>().color = colors[i];
                // Black segments draw above the coloured ones (sorting order 1) and go on layer
                // 15; the others stay at order 0 on the prefab's layer.
                if (colors[i] == Color.black)
                {
                    border.GetComponent<SpriteRenderer>().sortingOrder = 1;
                    border.layer = 15;
                }
                else
                {
                    border.GetComponent<SpriteRenderer>().sortingOrder = 0;
                }
                borders.Add(border);
            }
        }
    }

    /// <summary>
    /// Shows or hides the resource icons of provinces, either for all provinces or only for those
    /// owned by the given nation.
    /// </summary>
    public void SwitchEcoView(bool on, Nation nation = null)
    {
        // The whole method does nothing when the requested state equals the stored one.
        // UpdateCurrentMapmode passes the stored state, so its call re-shows nothing.
        if (this.ecoViewOn != on)
        {
            this.ecoViewOn = on;
            foreach (var prov in this.Provinces)
            {
                // A null nation means every province; otherwise only provinces whose OwnedBy is
                // that nation.
                if (nation == null || (nation != null && prov.OwnedBy == nation))
                {
                    //Deactivate first
                    foreach (var item in prov.AllResources)
                    {
                        item.GetComponent<SpriteRenderer>().enabled = false;
                    }
                    // All resource sprites were hidden first, so in the off state they stay
                    // hidden. In the on state only industry or civil structures with Amount > 0
                    // and non-manpower resources producing more than 0 per round are shown again.
                    if (on == true)
                    {
                        if (prov.ResourceIndustry.Amount > 0)
                        {
                            prov.ResourceIndustry.GetComponent<SpriteRenderer>().enabled = on;
                        }
                        if (prov.ResourceCivilStructures.Amount > 0)
                        {
                            prov.ResourceCivilStructures.GetComponent<SpriteRenderer>().enabled = on;
                        }
                        foreach (var item in prov.AllResources)
                        {
                            if (!item.Manpower && item.ProductionPerRound > 0)
                            {
                                item.GetComponent<SpriteRenderer>().enabled = on;
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Starts a round from the UI. It disables the turn button, may show an ad in demo mode, opens
    /// a loading popup and hands the work to DoNextRound_Co, which re-enables the button at its
    /// normal end.
    /// </summary>
    public void DoNextRound()
    {
        Panel_Mapmode_Code.Instance.TurnButton.interactable = false;
        // In demo mode an ad is attempted on the first round and afterwards only once at least 5
        // minutes have passed since the last attempt.
        if (Player.Instance.Demo_Mode == true)
        {
            if (this.AdsTimer == null || (this.AdsTimer != null && this.AdsTimer.Elapsed.TotalMinutes >= 5))
            {
                if (Advertisement.IsReady())
                {
                    Advertisement.debugMode = false;
                    Advertisement.Show();
                }
                // The timer restarts even when Advertisement.IsReady() returned false, so a missed
                // ad waits another 5 minutes.
                this.AdsTimer = new Stopwatch();
                this.AdsTimer.Start();
            }
        }
        // Closed again inside the coroutine, either on a win or loss or after the strategic
        // orders.
        Can_Popups_Code.CreatePopupLoading(string.Empty, true);
        // The coroutine is started by name, so the string must stay equal to the method name.
        this.StartCoroutine("DoNextRound_Co");
    }

    /// <summary>
    /// Performs one full round across several systems. Each step reads state left by the step
    /// before, so moving steps changes the results.
    /// </summary>
    private IEnumerator DoNextRound_Co()
    {
        yield return null; //Be sure the popup is shown before the calculation starts!

        StartWatch();

        //Decline all non-pendingable diplomatic messages
        if (Player.Instance.Controlling != null)
        {
            // Any offer or invitation still shown to the player is refused when the turn ends,
            // unless its contract cannot be denied or the message was already processed. Leaving a
            // request open therefore counts as a refusal.
            List<RequestEntry> shownRequests = Panel_Requests.Instance.GetShownRequests();
            foreach (var item in shownRequests)
            {
                if (item.LinkedMessage != null && (item.LinkedMessage.IsOffer || item.LinkedMessage.IsInvitation) && item.LinkedMessage.RelatedContract.NotDeniable == false && item.LinkedMessage.AlreadyProcessed == false)
                {
                    Player.Instance.Controlling.Diplomacy.Refuse(item.LinkedMessage);
                }
            }
        }
        //Clear notifications
        Panel_Requests.Instance.ClearMessageEntries();

        StopWatch("Notifications");

        StartWatch();
        //KI-Aktionen, nur wenn aktiviert
        if (WorldSettings.Instance.AI_Enabled)
        {
            // The player's nation is skipped, so the AI never acts for it, and no AI acts when
            // AI_Enabled is off.
            foreach (var nation in this.Nations)
            {
                if (nation != Player.Instance.Controlling)
                {
                    nation.GetComponent<AIMain>().DoNextRound();
                }
            }
        }

        StopWatch("KIs");

        StartWatch();

        //Einheiten die sich bewegen,
        foreach (var nation in this.Nations)
        {
            // Corps are processed grouped by nation, in Nations order. The pathfinding map is
            // built at most once per nation, because it depends on whose perspective it uses.
            bool mapInitialized = false;
            foreach (var corps in this.corpsList)
            {
                if (corps.OwnedBy == nation)
                {
                    bool hasMoveOrder = false;
                    // Corps that are in any battle skip move-order handling but still get
                    // DoNextRound below.
                    if (corps.HasMoveOrder() && corps.InBattles.Count == 0)
                    {
                        // If the target province was abandoned by the corps' owner, the order
                        // becomes a move to the current place, so the corps stays where it is.
                        if (corps.GetMoveTarget().AbandonedBy(corps.OwnedBy) == false)
                        {
                            hasMoveOrder = true;
                            if (mapInitialized == false)
                            {
                                // Pathfinder remembers the last perspective. The map is rebuilt
                                // only if this corps is dirty or another nation's perspective is
                                // loaded; otherwise the existing map is reused.
                                if (corps.WorldIsDirty == true || Pathfinder.GetLastPerspective() != corps.OwnedBy) //Only reinitialize if it was never initialized or if something has changed!
                                {
                                    corps.WorldIsDirty = true;
                                    mapInitialized = true;
                                    Pathfinder.InitializeMap(corps.OwnedBy);
                                }
                            }
                        }
                        else
                        {
                            //Move this corps to the current place, if the target province was abandoned.
                            MilitaryController.Instance.GiveOrderMove(corps, corps.GetPlace());
                        }
                    }
                    // Performs this corps' round, including any move; the movement checks below
                    // compare its new place with its OldPlace.
                    corps.DoNextRound();
                    // Only a corps that had a valid move order and now shares its place with
                    // another nation triggers the check below.
                    if (hasMoveOrder == true && corps.GetPlace().HasMoreThan1Nation())
                    {
                        //Stop hostile corps here that were heading for the place this corps just left.
                        foreach (var other in corps.GetPlace().GetCorpsArray())
                        {
                            // An enemy corps, at pending or active war with this one, whose move
                            // target is the province this corps just left is ordered to hold at
                            // its current place.
                            if (other.OwnedBy != corps.OwnedBy && other != corps && 
                                corps.OwnedBy.Diplomacy.HasPendingOrActive<ContractWar>(corps.OwnedBy, other.OwnedBy) && other.GetMoveTarget() == corps.OldPlace)
                            {
                                MilitaryController.Instance.GiveOrderMove(other, other.GetPlace()); //Stop at current place!
                            }
                        }
                    }
                }
            }
        }

        StopWatch("Corps");

        StartWatch();

        // Military follow-up in a fixed order: retreats and obsolete battles are handled before
        // blockades and new or joined battles are determined, then surrenders, emitters and ICBM
        // strikes.
        MilitaryController.Instance.CheckForRetreats();
        MilitaryController.Instance.DeleteObsoleteBattles();
        MilitaryController.Instance.CheckForSeaBlockades();
        MilitaryController.Instance.CheckForNewBattles();
        MilitaryController.Instance.CheckForJoiningBattles();
        MilitaryController.Instance.ManageSurrenders();
        MilitaryController.Instance.ManageEmitters();
        MilitaryController.Instance.ExecuteICBMs();

        StopWatch("Milit. Controller");

        StartWatch();

        // Runs after the military step, so controller and army symbols reflect this round's
        // battles and moves.
        foreach (var item in this.Provinces)
        {
            item.UpdateControllingNation();
            item.UpdateArmySymbol();
        }

        StopWatch("Provinzen");

        StartWatch();

        // Each nation's round runs after the provinces update, followed by its rating update.
        foreach (var nation in this.Nations)
        {
            nation.DoNextRound();
            nation.GetComponent<Statistics>().UpdateRating();
        }

        StopWatch("Nationen");

        // Nations without provinces are collected first and deleted afterwards, because
        // DeleteNation removes from Nations and changing the list during the foreach would throw.
        List<Nation> toDelete = null;
        foreach (var item in this.Nations)
        {
            if (this.CountOwnedProvinces(item) == 0)
            {
                if (toDelete == null)
                {
                    toDelete = new List<Nation>();
                }
                toDelete.Add(item);
            }
        }
        // A nation without an index entry also counts as 0 owned provinces here.
        if (toDelete != null)
        {
            //Delete all nations that are now territoryless.
            foreach (var item in toDelete)
            {
                this.DeleteNation(item);
            }
        }

        // Loss is checked before victory. Either branch closes the loading popup and ends the
        // coroutine at once, so Round is not incremented and the turn button stays
        // non-interactable.
        if (Player.Instance.Controlling != null && this.CountOwnedProvinces(Player.Instance.Controlling) == 0)
        {
            this.Player_Lost();
            Can_Popups_Code.ClosePopupLoading();
            yield break;
        }
        else if (this.Nations.Count == 1 && this.Nations[0] == Player.Instance.Controlling && Player.Instance.Controlling != null)
        {
            this.Player_Won();
            Can_Popups_Code.ClosePopupLoading();
            yield break;
        }

        StartWatch();

        // Corps regeneration runs only when the game goes on.
        MilitaryController.Instance.RegenerateCorps();

        StopWatch("Regeneration");

        StartWatch();

        // First resource pass, so the nation panel shows values that include this round's changes
        // to provinces and corps.
        foreach (var item in this.Nations)
        {
            item.UpdateNationalResources();
        }
        //Correct the player nation panel (here because national resources has just been updated!)

        StopWatch("Ressourcen");

        // Refreshes the player's nation panel with the resources just recalculated.
        if (Player.Instance.Controlling != null)
        {
            Panel_Nation_Code.Instance.Show(Player.Instance.Controlling);
        }

        StartWatch();

        // Reapplies the current mapmode so colours follow this round's ownership and control
        // changes.
        this.UpdateCurrentMapmode(Player.Instance.Controlling); //Update mapmode

        StopWatch("Mapmode");

        //Update windows that display corps or province.
        Panel_Province_Code.Instance.UpdateData();
        // Together with the province panel refresh above, open corps and province panels show the
        // new state.
        Panel_Corps_Code.Instance.UpdateData();

        StartWatch();

        // Info messages queued during this round and the player's diplomatic results are shown
        // here, before the AI answers new contracts.
        this.CreateSummaryPopups();

        StopWatch("Summary Popups");

        StartWatch();

        //KI-Vertragsbehandlung, nur wenn aktiviert
        if (WorldSettings.Instance.AI_Enabled)
        {
            // AI nations answer contracts only after the player's messages have been turned into
            // popups and requests.
            foreach (var nation in this.Nations)
            {
                if (nation != Player.Instance.Controlling)
                {
                    nation.GetComponent<AIDiplomacy>().CheckIncomingContracts();
                }
            }
        }

        StopWatch("KI Inc. Verträge");

        StartWatch();

        // Second resource pass, because contracts accepted just above can change national
        // resources.
        foreach (Nation nation in this.Nations)
        {
            nation.UpdateNationalResources();
        }
        //Correct the player nation panel (here because national resources has just been updated!)
        if (Player.Instance.Controlling != null)
        {
            Panel_Nation_Code.Instance.Show(Player.Instance.Controlling);
        }

        StopWatch("Ressourcen + Panel_Nation");

        StartWatch();

        // Market processing runs after the resources have been recalculated.
        MarketController.Instance.DoNextRound();

        StopWatch("Market");

        StartWatch();

        // Contracts are deleted first, then messages whose contract lost its Initiator or whose
        // partner is gone are removed.
        this.DeleteObsoleteContracts();

        this.CleanDiplomaticMessages();

        StopWatch("Verträge säubern");

        StartWatch();

        // Only the player's queued strategic orders are executed.
        if (Player.Instance.Controlling != null)
        {
            Player.Instance.gameObject.GetComponent<StrategicManager>().DoNextRound();
        }

        StopWatch("Strategic Orders");

        // The popup closes before Round++ and the corps animations, so the player sees the
        // movement.
        Can_Popups_Code.ClosePopupLoading();

        // Reached only when the game continues.
        this.Round++;

        StartWatch();

        // Animates corps whose position still differs from their parent transform.
        this.AnimateCorpsMovements();

        StopWatch("Animate Corps");

        Player.Instance.Tutorials.ShowTips();
        Player.Instance.Tutorials.ShowTutorials();
        // Re-enabled last, so no new round can start while tips or tutorials are prepared.
        Panel_Mapmode_Code.Instance.TurnButton.interactable = true;
    }

    /// <summary>
    /// Delete all contracts, that are not owned by a nation anymore.
    /// </summary>
    private void DeleteObsoleteContracts()
    {
        // Set when at least one contract was destroyed, which triggers the AI send-queue cleanup
        // at the end.
        bool deleted = false;
        // Counting children is cheaper than collecting components, so the scan is skipped when the
        // container is empty.
        if (this.CountAllContracts() > 0)
        {
            // GetComponentsInChildren returns an array snapshot, so destroying contracts inside
            // the loop does not change the loop.
            var contracts = this.GetAllContracts();
            foreach (var contract in contracts)
            {
                bool foundInvitation = false;
                // Only contracts with at most one member or no initiator are candidates. Such a
                // contract survives while it has an initiator and some nation still holds an offer
                // or invitation for it, for example a one-member alliance waiting for its invitee.
                if (contract.Members.Count <= 1 || contract.Initiator == null)
                {
                    foreach (var nation in this.Nations)
                    {
                        // The break below leaves only the inner message loop; the outer loop over
                        // nations still runs, with foundInvitation kept true.
                        foreach (var item in nation.Diplomacy.IncomingMessages)
                        {
                            if (item.RelatedContract == contract)
                            {
                                if (item.IsOffer || item.IsInvitation)
                                {
                                    if (contract.Initiator != null)
                                    {
                                        foundInvitation = true;
                                        break;
                                    }
                                }
                            }
                        }
                    }
                    // Without a pending invitation the contract is removed from each member's
                    // current contracts and from their outgoing messages before its GameObject is
                    // destroyed.
                    if (!foundInvitation)
                    {
                        foreach (var item in contract.Members)
                        {
                            // The outgoing messages are first collected into a separate list,
                            // because removing from the list while iterating it would throw.
                            item.Diplomacy.GetCurrentContracts_Internal().Remove(contract);
                            List<DiplomaticMessage> toDeleteMsg = new List<DiplomaticMessage>();
                            foreach (var message in item.Diplomacy.OutgoingMessages)
                            {
                                if (message.RelatedContract == contract)
                                {
                                    toDeleteMsg.Add(message);
                                }
                            }
                            foreach (var message in toDeleteMsg)
                            {
                                item.Diplomacy.OutgoingMessages.Remove(message);
                            }
                        }
                        // Destroy is deferred to the end of the frame, so the contract still
                        // exists for the rest of this round.
                        UnityEngine.Object.Destroy(contract.gameObject);
                        deleted = true;
                    }
                }
            }
        }
        // AI nations with an enabled AIMain drop send-queue entries that now point to destroyed
        // contracts.
        if (deleted)
        {
            foreach (var nation in this.Nations)
            {
                if (nation.GetComponent<AIMain>().enabled == true)
                {
                    nation.GetComponent<AIDiplomacy>().ClearSendQueueFromNulls();
                }
            }
        }
    }

    /// <summary>
    /// Removes diplomatic messages, that are outdated (when the nation has been destroyed)
    /// </summary>
    private void CleanDiplomaticMessages()
    {
        // A message is obsolete when it was already processed, when the other party is no longer
        // in Nations, or when it refers to a contract whose Initiator is null.
        foreach (var nation in this.Nations)
        {
            bool incomingNecessary = false;
            bool outgoingNecessary = false;
            // The first pass only detects whether any obsolete message exists, so the list copy
            // below is made only when needed.
            foreach (var message in nation.Diplomacy.IncomingMessages)
            {
                if (message.AlreadyProcessed == true || !this.Nations.Contains(message.Sender) || 
                    (message.RelatedContract != null && message.RelatedContract.Initiator == null))
                {
                    incomingNecessary = true;
                    break;
                }
            }
            foreach (var message in nation.Diplomacy.OutgoingMessages)
            {
                if (message.AlreadyProcessed == true || !this.Nations.Contains(message.Receiver) || 
                    (message.RelatedContract != null && message.RelatedContract.Initiator == null))
                {
                    outgoingNecessary = true;
                    break;
                }
            }
            // Iterates a copy so the live list can be edited. Each obsolete message is removed
            // from both the receiver's incoming and the sender's outgoing list, which keeps the
            // pair consistent.
            if (incomingNecessary)
            {
                List<DiplomaticMessage> messages = new List<DiplomaticMessage>(nation.Diplomacy.IncomingMessages);
                foreach (var item in messages)
                {
                    if (item.AlreadyProcessed == true || !this.Nations.Contains(item.Sender) || 
                        (item.RelatedContract != null && item.RelatedContract.Initiator == null))
                    {
                        nation.Diplomacy.IncomingMessages.Remove(item);
                        // Deleted nations are parented under ContainerDeletedNations and not
                        // destroyed, so a sender's Diplomacy can still be reached after it has
                        // left Nations.
                        item.Sender.Diplomacy.OutgoingMessages.Remove(item);
                    }
                }
            }
            if (outgoingNecessary)
            {
                List<DiplomaticMessage> messages = new List<DiplomaticMessage>(nation.Diplomacy.OutgoingMessages);
                foreach (var item in messages)
                {
                    if (item.AlreadyProcessed == true || !this.Nations.Contains(item.Receiver) || 
                        (item.RelatedContract != null && item.RelatedContract.Initiator == null))
                    {
                        nation.Diplomacy.OutgoingMessages.Remove(item);
                        item.Receiver.Diplomacy.IncomingMessages.Remove(item);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Erstellt Zusammenfassungspopups.
    /// </summary>
    private void CreateSummaryPopups()
    {
        // Cached at the start; the condition below can then handle a missing player nation.
        Nation player = Player.Instance.Controlling;

        // Each queued message is shown as a popup or as a news item, unless it is marked
        // HideIfPlayerIsRelated and the player's nation is among its related nations.
        foreach (var info in this.InfoMessages)
        {
            // Example: HideIfPlayerIsRelated true with RelatedNations [player] is skipped, the
            // same message with an unrelated nation is shown, and with no player nation every
            // message is shown.
            if ((player != null && (info.HideIfPlayerIsRelated == true && info.RelatedNations.Contains(Player.Instance.Controlling) == false)) ||
                (info.HideIfPlayerIsRelated == false || player == null)) //Zeig nicht ausblendbare meldungen an + nur gewunschte
            {
                if (info.IsNewsItem == false)
                {
                    Can_Popups_Code.CreatePopupInfo("信息", info.Content, false, info.RelatedNations.ToArray());
                }
                else
                {
                    Panel_News.Instance.CreateNews(info.Content, info.RelatedNations.ToArray());
                }
            }
        }
        // All queued messages are destroyed and cleared, whether they were shown or not, so each
        // is handled only once.
        foreach (var item in this.InfoMessages)
        {
            Destroy(item.gameObject);
        }
        this.InfoMessages.Clear();

        //Show hidden popups again
        Can_Popups_Code.EnableHiddenPopups();

        if (player != null)
        {
            // Adds a news line with the number of divisions waiting to be placed, when there are
            // any.
            int placable = player.Production.PlacableDivisions.Count;
            if (placable > 0)
            {
                Panel_News.Instance.CreateNews("我们有 " + placable + " 可以放置的部门.");
            }

            // First pass over the player's incoming messages. An accepted deniable contract gives
            // an acceptance popup, a war offer gives a declaration popup, and an undeniable
            // non-war offer gives a news item; each of these marks the message processed.
            foreach (var item in player.Diplomacy.IncomingMessages)
            {
                if (item.AlreadyProcessed == false || item.AlreadyProcessed == true)
                {
                    if (item.Accepted && item.RelatedContract.NotDeniable == false)
                    {
                        Can_Popups_Code.CreatePopupInfo(item.RelatedContract.ContractName, "他们接受了我们的外交提议:\n" + item.RelatedContract.ContractName, false, item.Sender);
                        item.AlreadyProcessed = true;
                    }
                    // These three checks are separate ifs, not an else chain, so every one is
                    // evaluated for each message.
                    if (item.IsOffer && item.RelatedContract is ContractWar)
                    {
                        Can_Popups_Code.CreatePopupInfo(item.RelatedContract.ContractName, "上面的国家向我们宣战!", false, item.Sender);
                        item.AlreadyProcessed = true;
                    }
                    if (item.IsOffer && !(item.RelatedContract is ContractWar) && item.RelatedContract.NotDeniable)
                    {
                        Panel_News.Instance.CreateNews("一个国家（右）\n给我们发了一份合同:\n" + item.RelatedContract.ContractName, item.Sender);
                        item.AlreadyProcessed = true;
                    }
                }
            }
            // Refusals are shown once, and AlreadyProcessed prevents repeats in later rounds.
            foreach (var item in player.Diplomacy.IncomingMessages)
            {
                if (item.Declined && item.AlreadyProcessed == false)
                {
                    Can_Popups_Code.CreatePopupInfo(item.RelatedContract.ContractName, "他们拒绝了我们的外交邀约:\n" + item.RelatedContract.ContractName, false, item.Sender);
                    item.AlreadyProcessed = true;
                }
            }
            // Cancellations are always marked processed, but only contract types outside the
            // excluded list get a popup.
            foreach (var item in player.Diplomacy.IncomingMessages)
            {
                if (item.Canceled && item.AlreadyProcessed == false)
                {
                    if (!(item.RelatedContract is ContractWar) //Skip these contracts so the spam from KIs is lowered.
                       && !(item.RelatedContract is ContractGift)
                       && !(item.RelatedContract is ContractWarning)
                       && !(item.RelatedContract is ContractNonAggression)
                       && !(item.RelatedContract is ContractTradeEmbargo))
                    {
                        Can_Popups_Code.CreatePopupInfo(item.RelatedContract.ContractName, "他们取消了以下合同: " + item.RelatedContract.ContractName, false, item.Sender);
                    }
                    // Marking processed outside the type filter means excluded cancellations are
                    // dropped silently and never shown later.
                    item.AlreadyProcessed = true;
                }
            }
            // Remaining deniable, unprocessed offers and invitations whose contract still has an
            // initiator become requests the player has to answer.
            foreach (var item in player.Diplomacy.IncomingMessages)
            {
                if (item.IsInvitation || item.IsOffer)
                {
                    if (item.RelatedContract.NotDeniable == false && item.AlreadyProcessed == false && item.RelatedContract.Initiator != null)
                    {
                        if (item.RelatedContract is ContractPeace == false)
                        {
                            // For a sender and contract name on the player's auto-accept list the
                            // contract is accepted at once and the mapmode refreshed; otherwise it
                            // becomes an entry in the requests panel.
                            if (Player.Instance.HasContractInAutoAccept(item.Sender, item.RelatedContract.ContractName) == false)
                            {
                                Panel_Requests.Instance.CreateEntry(item);
                                Panel_Requests.Instance.gameObject.SetActive(true);
                            }
                            else
                            {
                                //Accept it for the ai-machine nation again.
                                Player.Instance.Controlling.Diplomacy.Accept(item);
                                Instance.UpdateCurrentMapmode(Player.Instance.Controlling);
                            }
                        }
                        else
                        {
                            // A peace offer gets a blocking request popup when the player's AIMain
                            // war points toward the sender are exactly -100 or the player controls
                            // no province; otherwise it goes to the requests panel.
                            if (Player.Instance.Controlling.GetComponent<AIMain>().GetWarpoints(item.Sender) == -100 ||
                                this.GetControlledProvinces_Internal(Player.Instance.Controlling).Count == 0)
                            {
                                Can_Popups_Code.CreatePopupRequest(item);
                            }
                            else
                            {
                                Panel_Requests.Instance.CreateEntry(item);
                                Panel_Requests.Instance.gameObject.SetActive(true);
                            }
                        }
                    }
                }
            }

            // Runs after the new entries were created, so the panel clean-up sees this round's
            // requests.
            Panel_Requests.Instance.ClearObsolete();
        }
    }

    /// <summary>
    /// Update the current mapmode to be up2date (like changing owned province colors etc.)
    /// </summary>
    public void UpdateCurrentMapmode(Nation viewer)
    {
        // Passing CurrentMapmode makes SwitchMapmode skip the activate and deactivate step and
        // only rerun Activate for the viewer, without a tooltip.
        this.SwitchMapmode(this.CurrentMapmode, viewer, false);
        this.SwitchEcoView(this.ecoViewOn);
    }

    /// <summary>
    /// Wechselt den aktuell aktiven Mapmode.
    /// </summary>
    /// <param name="mapmode">Zielmapmode.</param>
    public void SwitchMapmode(GameObject mapmode, Nation viewer, bool showTooltip = false)
    {
        // All five mapmode instances created in Awake; any mapmode not in this list is never
        // deactivated here.
        List<GameObject> allMapmodes = new List<GameObject>
        {
            this.MapmodeDiplomacy,
            this.MapmodeICBM,
            this.MapmodeNationPicking,
            this.MapmodePlacing,
            this.MapmodePolitical
        };
        // Only an actual change toggles objects; the first call, while CurrentMapmode is still
        // null, always counts as a change.
        if (mapmode != this.CurrentMapmode)
        {
            foreach (var item in allMapmodes)
            {
                if (item != mapmode)
                {
                    item.SetActive(false);
                }
            }
            mapmode.SetActive(true);
        }
        // Activate runs on every call, even for the mapmode already active, which is how
        // UpdateCurrentMapmode refreshes colours.
        mapmode.GetComponent<Mapmode>().Activate(viewer);
        this.CurrentMapmode = mapmode;
        // The tooltip is centred horizontally, 100 units from the top edge value passed and half
        // the canvas wide.
        if (showTooltip)
        {
            RectTransform tooltipsRect = Can_Tooltips.Instance.GetComponent<RectTransform>();
            Can_Tooltips.Instance.CreateTooltipXY(mapmode.GetComponent<Mapmode>().Tooltip, tooltipsRect.rect.width / 2, 100, tooltipsRect.rect.width * 0.5f, 50, 2.5f, 0.5f);
        }
    }

    /// <summary>
    /// Handles a click on a province in the political mapmode: with corps selected it gives them
    /// move orders, otherwise it toggles the province selection and the side menu.
    /// </summary>
    public void Province_Click(Province clicked)
    {
        // Clicks are ignored unless the game UI is active, the touch did not hit UI and no popup
        // is open.
        if (this.CurrentMapmode == this.MapmodePolitical && Can_Game_UI_Code.Instance != null && Can_Game_UI_Code.IsActive() == true && UICamera.IsUITouched() == false && Can_Popups_Code.HasActivePopups() == false)
        {
            var selectedCorps = Player.Instance.GetSelectedCorps();
            // Selected corps take precedence over province selection, so clicking a province while
            // corps are selected never opens its panel.
            if (selectedCorps.Count > 0)
            {
                foreach (var item in selectedCorps)
                {
                    // Surrendered corps and corps with no organisation get no order and stay
                    // selected.
                    if (item.Surrendered == false && item.GetOrg() > 0)
                    {
                        MilitaryController.Instance.GiveOrderMove(item, clicked);
                        item.Selected = false;
                        // The path is drawn at once and RemoveAllWaypoints then fades out all
                        // waypoints, so the route shows briefly after the click.
                        this.CreateWaypoints(item, true);
                        Panel_Corps_Code.Instance.MarkEntriesAsDirty();
                    }
                }
                this.RemoveAllWaypoints();
            }
            else
            {
                // A second click on a selected province deselects it and closes the side menu.
                if (clicked.Selected == false)
                {
                    // With none of the player's corps in the province, land shows the province
                    // panel and water closes the side menu; otherwise the corps panel opens.
                    if (clicked.CountCorpsOf(Player.Instance.Controlling) == 0)
                    {
                        clicked.Selected = true;
                        if (clicked.Terrain.Water == false)
                        {
                            Panel_Sidemenu_Code.Instance.gameObject.SetActive(true);
                            Panel_Sidemenu_Code.Instance.ShowProvince(clicked);
                        }
                        else
                        {
                            Panel_Sidemenu_Code.Instance.gameObject.SetActive(false);
                        }
                    }
                    else
                    {
                        Panel_Sidemenu_Code.Instance.gameObject.SetActive(true);
                        Panel_Sidemenu_Code.Instance.ShowCorps(clicked);
                        clicked.Selected = true;
                    }
                }
                else
                {
                    clicked.Selected = false;
                    Panel_Sidemenu_Code.Instance.gameObject.SetActive(false);
                }
            }
        }
    }

    /// <summary>
    /// Queues a message for CreateSummaryPopups during the next round processing, where it becomes
    /// a popup or a news item.
    /// </summary>
    public void CreateInfoMessage(string content, bool hideIfPlayerIsRelated, bool showAsNewsItem, params Nation[] nations)
    {
        var go = Object.Instantiate(this.PrefabInfoMessage);
        go.transform.SetParent(this.transform);
        InfoMessage infoMessage = go.GetComponent<InfoMessage>();
        infoMessage.HideIfPlayerIsRelated = hideIfPlayerIsRelated;
        infoMessage.Content = content;
        infoMessage.RelatedNations.AddRange(nations);
        infoMessage.IsNewsItem = showAsNewsItem;

        // Stays queued until the next DoNextRound_Co run reaches CreateSummaryPopups.
        this.InfoMessages.Add(infoMessage);
    }

    /// <summary>
    /// Returns the owned-and-controlled province nearest to the middle of their bounding box, or
    /// null when the nation has none.
    /// </summary>
    public Province GetCentralProvince(Nation nation)
    {
        List<Province> owned = this.GetOwnedAndControlledProvinces(nation);
        // Sea plots are ignored unless the nation holds only sea provinces; then all of them are
        // considered.
        List<Province> considered = owned.FindAll(p => p.plot_type != Plot.Sea);
        if (considered.Count == 0)
        {
            considered = owned;
        }
        // Nullable bounds mark that no province has been seen yet, so the first province sets all
        // four.
        float? x_min = null, x_max = null, y_min = null, y_max = null;
        foreach (Province prov in considered)
        {
            if(x_min == null || (x_min != null && prov.transform.position.x < x_min))
            {
                x_min = prov.transform.position.x;
            }
            if(x_max == null || (x_max != null && prov.transform.position.x > x_max))
            {
                x_max = prov.transform.position.x;
            }
            if(y_min == null || (y_min != null && prov.transform.position.y < y_min))
            {
                y_min = prov.transform.position.y;
            }
            if(y_max == null || (y_max != null && prov.transform.position.y > y_max))
            {
                y_max = prov.transform.position.y;
            }
        }
        Province center = null;
        if (x_min != null && x_max != null && y_min != null && y_max != null)
        {
            // Example: provinces at (0,0), (4,0) and (1,3) give x 0 to 4 and y 0 to 3, so the
            // middle is (2, 1.5). The distances are 2.5, 2.5 and about 1.80, so (1,3) is chosen.
            Vector2 middle = new Vector2(((float)x_min + (float)x_max) / 2, ((float)y_min + (float)y_max) / 2);
            float minDistance = 0;
            foreach (var item in considered)
            {
                // Positions are converted to Vector2, so z is ignored. The strict comparison keeps
                // the first province on a tie.
                if (center == null || Vector2.Distance(item.transform.position, middle) < minDistance)
                {
                    center = item;
                    minDistance = Vector2.Distance(item.transform.position, middle);
                }
            }
        }
        return center;
    }

    /// <summary>
    /// Deletes all provinces, given in the list.
    /// </summary>
    /// <param name="provinces">List containing provinces to destroy.</param>
    public void DeleteProvince(IEnumerable<Province> provinces)
    {

        // Each province is reparented under one temporary object, so destroying that object
        // destroys all of them together.
        GameObject toDestroy = new GameObject("todelete");
        foreach (Province province in provinces)
        {

            // Indexes every nation's entry directly, so each nation in Nations must already have
            // entries in both dictionaries, or KeyNotFoundException is thrown.
            foreach (Nation nation in this.Nations)
            {
                this.NationsControlledProvinces[nation].Remove(province);
                this.NationsOwnedProvinces[nation].Remove(province);
            }
            foreach (Province otherProv in this.Provinces)
            {
                otherProv.Neighbours.Remove(province);
            }
            this.Provinces.Remove(province);
            this.allWaters.Remove(province);
            // Reparenting takes place only after the province is out of every index, neighbour
            // list and set.
            province.transform.SetParent(toDestroy.transform);
        }
        // Destroy is deferred to the end of the frame, so the provinces still exist for the rest
        // of it.
        Object.Destroy(toDestroy);
    }

    /// <summary>
    /// Removes a single province from the world sets, from every existing index entry and from
    /// every neighbour list, then destroys it.
    /// </summary>
    public void DeleteProvince(Province prov)
    {
        this.Provinces.Remove(prov);
        this.allWaters.Remove(prov);
        // Iterating Keys only touches existing entries, so unlike the list overload this never
        // throws for a missing nation. Only the sets are edited, not the dictionary.
        foreach (Nation item in this.NationsControlledProvinces.Keys)
        {
            this.NationsControlledProvinces[item].Remove(prov);
        }
        foreach (Nation item in this.NationsOwnedProvinces.Keys)
        {
            this.NationsOwnedProvinces[item].Remove(prov);
        }
        foreach (Province otherProv in this.Provinces)
        {
            otherProv.Neighbours.Remove(prov);
        }
        // Every reference in the index and the neighbour lists is already removed, so nothing here
        // still points at the destroyed object.
        Destroy(prov.gameObject);
    }

    /// <summary>
    /// Removes a nation from the world. Its corps, production, messages, contracts, market offers
    /// and provinces are released first; its GameObject is then kept under ContainerDeletedNations
    /// instead of being destroyed.
    /// </summary>
    public void DeleteNation(Nation toDelete)
    {
        //Delete all corps
        foreach (Corps corps in this.GetCorpsOf(toDelete))
        {
            // Each corps is told to leave every battle before MilitaryController deletes it.
            foreach (Battle battle in MilitaryController.Instance.Battles)
            {
                battle.LetLeave(corps);
            }
            MilitaryController.Instance.DeleteCorps(corps);
        }

        // Queued buildings and placeable divisions are destroyed, and the lists are cleared.
        foreach (GameObject building in toDelete.Production.CurrentlyBuilding)
        {
            Destroy(building);
        }
        toDelete.Production.CurrentlyBuilding.Clear();
        foreach (GameObject divisionToPlace in toDelete.Production.PlacableDivisions)
        {
            Destroy(divisionToPlace);
        }
        toDelete.Production.PlacableDivisions.Clear();
        //Remove all offers.
        foreach (var item in new List<DiplomaticMessage>(toDelete.Diplomacy.OutgoingMessages))
        {
            // Iterates a copy because UndoSend edits OutgoingMessages.
            toDelete.Diplomacy.UndoSend(item);
        }
        //Cancel all contracts
        foreach (ContractGeneral contract in new List<ContractGeneral>(toDelete.Diplomacy.GetCurrentContracts_Internal()))
        {
            toDelete.Diplomacy.CancelSilent(contract);
            // If a contract has one member left after the nation leaves, that member is cancelled
            // silently too; a contract with no members left is destroyed.
            if (contract.Members.Count == 1)
            {
                contract.Members[0].Diplomacy.CancelSilent(contract);
            }
            if (contract.Members.Count == 0 && contract != null)
            {
                Object.Destroy(contract.gameObject);
            }
        }
        //Cancel all trade offers
        foreach (var offer in new List<MarketOffer>(MarketController.Instance.Offers))
        {
            // Iterates a copy of the offers list, because DeleteOffer may change it.
            if (offer.Seller == toDelete)
            {
                MarketController.Instance.DeleteOffer(offer);
            }
        }
        //Change controller of controlled provinces
        foreach (var prov in new List<Province>(this.GetControlledProvinces_Internal(toDelete)))
        {
            // Provinces it only occupied go back to their owners' control. Iterating a copy is
            // needed because SetProvinceController edits the controlled set.
            if (prov.OwnedBy != toDelete)
            {
                WorldController.Instance.SetProvinceController(prov, prov.OwnedBy);
                prov.UpdateControllingNation();
                prov.UpdateColor();
                prov.UpdateArmySymbol();
            }
        }
        // GetOwnedProvinces returns a copy, so changing owners inside the loop is allowed.
        foreach (var prov in this.GetOwnedProvinces(toDelete))
        {
            // Occupied land passes to the occupier, e.g. a province owned by the deleted nation
            // but controlled by B becomes B's.
            if (prov.ControlledBy != toDelete)
            {
                WorldController.Instance.SetProvinceOwner(prov, prov.ControlledBy);
            }
            else
            {
                // Land the nation both owned and controlled becomes unowned and uncontrolled,
                // coloured white by SetProvinceOwner.
                WorldController.Instance.SetProvinceOwner(prov, null);
                WorldController.Instance.SetProvinceController(prov, null);
            }
            prov.UpdateControllingNation();
            prov.UpdateColor();
            prov.UpdateArmySymbol();
        }

        // Any LocalAim component on another nation that targets the deleted nation is destroyed.
        foreach (var nation in this.Nations)
        {
            foreach (var aim in nation.GetComponents<LocalAim>())
            {
                if (aim.TargetNation == toDelete)
                {
                    UnityEngine.Object.Destroy(aim);
                }
            }
        }

        // The index keys are removed last, after the SetProvince calls above have emptied them.
        this.NationsOwnedProvinces.Remove(toDelete);
        this.NationsControlledProvinces.Remove(toDelete);
        this.Nations.Remove(toDelete);
        // The object survives under this container, so messages that still refer to it resolve
        // until CleanDiplomaticMessages removes them.
        toDelete.transform.SetParent(this.ContainerDeletedNations.transform);
        //Reset auto-accept settings when a nation gets removed because of it's war elimination or something.
        Player.Instance.RemoveNationFromAutoAccept(toDelete);
    }

    #region General getter for each corps or nation - including AI-Machines
    /// <summary>
    /// Finds every ContractGeneral under the contracts container.
    /// </summary>
    public ContractGeneral[] GetAllContracts()
    {
        return this.ContainerContracts.GetComponentsInChildren<ContractGeneral>();
    }
    /// <summary>
    /// Counts the container's direct children, so it can be 0 only when GetAllContracts finds
    /// nothing; DeleteObsoleteContracts uses it as a quick check.
    /// </summary>
    public int CountAllContracts()
    {
        return this.ContainerContracts.transform.childCount;
    }
    #endregion

    /// <summary>
    /// Shows the victory popup; pressing OK opens the stats popup.
    /// </summary>
    private void Player_Won()
    {
        PopupInfo info = Can_Popups_Code.CreatePopupInfo("游戏已经结束", "恭喜!\n\n你赢得了世界的统治!", false, Player.Instance.Controlling);
        info.OkClicked = delegate ()
        {
            Can_Popups_Code.CreatePopupStats(true, true);
        };
    }

    private void Player_Lost()
    {
        PopupInfo info = Can_Popups_Code.CreatePopupInfo("游戏已经结束", "你的国家被消灭了.\n\n游戏结束.", false, Player.Instance.Controlling);
        // As with a win, the stats popup appears only after the player confirms.
        info.OkClicked = delegate ()
        {
            Can_Popups_Code.CreatePopupStats(true, true);
        };
    }

    #region GetContractPrefabs

    /// <summary>
    /// Compares the name against each contract prefab in a fixed order and returns the first match,
    /// or null when none matches.
    /// </summary>
    public GameObject GetContractPrefab(string name)
    {
        if (this.PrefabContractWar.GetComponent<ContractGeneral>().ContractName == name) return this.PrefabContractWar;
        if (this.PrefabContractAlliance.GetComponent<ContractGeneral>().ContractName == name) return this.PrefabContractAlliance;
        if (this.PrefabContractTradeEmbargo.GetComponent<ContractGeneral>().ContractName == name) return this.PrefabContractTradeEmbargo;
        if (this.PrefabContractNonAggression.GetComponent<ContractGeneral>().ContractName == name) return this.PrefabContractNonAggression;
        if (this.PrefabContractWarning.GetComponent<ContractGeneral>().ContractName == name) return this.PrefabContractWarning;
        if (this.PrefabContractGift.GetComponent<ContractGeneral>().ContractName == name) return this.PrefabContractGift;
        if (this.PrefabContractPeace.GetComponent<ContractGeneral>().ContractName == name) return this.PrefabContractPeace;
        return null;
    }

    #endregion

    /// <summary>
    /// Fades out or destroys every waypoint of every corps.
    /// </summary>
    public void RemoveAllWaypoints(bool destroyImmediately = false)
    {
        foreach (Transform waypoint in this.ContainerWaypoints.transform)
        {
            // Destroy is deferred, so iterating the container's children while destroying them is
            // safe.
            if (destroyImmediately == false)
            {
                waypoint.GetComponent<Waypoint>().FadeOut();
            }
            else
            {
                Destroy(waypoint.gameObject);
            }
        }
    }

    /// <summary>
    /// Clears a single corps' waypoints, plus waypoints with no linked corps.
    /// </summary>
    public void RemoveWaypoints(Corps corps, bool destroyImmediately = false)
    {
        foreach (Transform waypoint in this.ContainerWaypoints.transform)
        {
            // Waypoints whose LinkedCorps is null match every call, so they are cleared along with
            // any corps' waypoints.
            if (waypoint.GetComponent<Waypoint>().LinkedCorps == null || waypoint.GetComponent<Waypoint>().LinkedCorps == corps)
            {
                if (destroyImmediately == false)
                {
                    waypoint.GetComponent<Waypoint>().FadeOut();
                }
                else
                {
                    Destroy(waypoint.gameObject);
                }
            }
        }
    }

    /// <summary>
    /// Draws a dotted path to a corps' move target, replacing the waypoints it had before; corps
    /// without a move order get nothing.
    /// </summary>
    public void CreateWaypoints(Corps corps, bool destroyImmediately = false)
    {
        if (corps.HasMoveOrder())
        {
            this.RemoveWaypoints(corps, destroyImmediately);
            // This also changes Pathfinder's last perspective, which DoNextRound_Co checks before
            // reusing the map.
            Pathfinder.InitializeMap(corps.OwnedBy);
            List<Province> path = Pathfinder.GetPath(corps.GetPlace(), corps.GetMoveTarget());
            Color color = Color.blue;
            // The path is blue by default and red when the target is controlled by another nation
            // with which a war contract is pending or active.
            if (corps.GetMoveTarget().ControlledBy != null && corps.GetMoveTarget().ControlledBy != corps.OwnedBy)
            {
                if (corps.OwnedBy.Diplomacy.HasPendingOrActive<ContractWar>(corps.OwnedBy, corps.GetMoveTarget().ControlledBy))
                {
                    color = Color.red;
                }
            }
            // A path of one province has no legs, so nothing is drawn.
            if (path.Count > 0)
            {
                for (int i = 0; i < path.Count - 1; i++)
                {
                    Province from = path[i];
                    Province to = path[i + 1];
                    // With 4 segments, j runs from 1 to 3 and puts dots at 1/3, 2/3 and the end of
                    // each leg; the starting province gets no dot.
                    int segments = 4;
                    Vector3 difference = to.transform.position - from.transform.position;
                    for (int j = 1; j < segments; j++)
                    {
                        GameObject waypoint = Instantiate(this.PrefabWaypoint);
                        waypoint.GetComponent<Waypoint>().LinkedCorps = corps;
                        waypoint.SetActive(true);
                        waypoint.transform.SetParent(this.ContainerWaypoints.transform);
                        // Only the last dot of the last leg becomes a half-size arrow.
                        if (j == segments - 1 && i == path.Count - 2)
                        {
                            waypoint.GetComponent<SpriteRenderer>().sprite = waypoint.GetComponent<Waypoint>().SpriteArrow;
                            waypoint.transform.localScale = new Vector3(0.5f, 0.5f, 1);
                            //calculate rotation
                            Vector3 normalized = difference.normalized;
                            // Vector3.Angle is unsigned, so the direction of x picks the sign. For
                            // direction (1,0) the angle is 90 and the arrow turns -90 about z,
                            // from up to the right.
                            float angle = Vector3.Angle(normalized, Vector2.up);
                            if (normalized.x > 0)
                            {
                                waypoint.transform.Rotate(0, 0, -angle);
                            }
                            else
                            {
                                waypoint.transform.Rotate(0, 0, angle);
                            }
                        }
                        waypoint.GetComponent<SpriteRenderer>().color = color;
                        // For a leg from (0,0) to (3,0), progress 1/3, 2/3 and 1 puts dots at
                        // (1,0), (2,0) and (3,0).
                        float progress = j / ((float)segments - 1);
                        waypoint.transform.position = from.transform.position + difference * progress;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Places a sprite symbol in the world under this object, scaled evenly by scale.
    /// </summary>
    public void CreateFieldSymbol(Vector3 pos, Sprite sprite, float scale = 1)
    {
        var symbol = Instantiate(this.PrefabFieldSymbol);
        symbol.transform.SetParent(this.transform);
        symbol.transform.position = pos;
        symbol.GetComponent<SpriteRenderer>().sprite = sprite;
        symbol.transform.localScale = Vector3.one * scale;
    }

    /// <summary>
    /// The icon goes under ContainerICBMGfx at the target province's position.
    /// </summary>
    public void CreateICBMIcon(Province target)
    {
        GameObject go = Instantiate(this.PrefabICBMIcon);
        go.transform.SetParent(this.ContainerICBMGfx.transform);
        go.transform.position = target.transform.position;
    }

    /// <summary>
    /// Animates the corps that are still displaced from their parent transform. Corps that share a
    /// position and a parent are merged into one animated symbol that shows their combined division
    /// count.
    /// </summary>
    private void AnimateCorpsMovements()
    {
        var positionsAndCorps = new Dictionary<Vector3, List<Corps>>();
        //Sammle positionen und sortiere einheiten die gelichzeitig eine Provinz passieren.
        foreach (var item in this.CorpsList)
        {
            // Corps already at their parent's position or in a fogged place are skipped; the rest
            // are grouped by their exact current position.
            if (item.gameObject.transform.position != item.transform.parent.position && !item.GetPlace().Fogged)
            {
                if (!positionsAndCorps.ContainsKey(item.gameObject.transform.position))
                {
                    positionsAndCorps.Add(item.gameObject.transform.position, new List<Corps>());
                }
                positionsAndCorps[item.gameObject.transform.position].Add(item);
            }
        }
        //Stelle einheiten dar.
        foreach (var pos in positionsAndCorps.Keys)
        {
            // The first corps of a group that is still displaced animates; same-parent groupmates
            // are snapped to the parent and hidden, so they are skipped later in the loop.
            foreach (var item in positionsAndCorps[pos])
            {
                bool shown = false;
                if (item.gameObject.transform.position != item.transform.parent.position)
                {
                    item.AnimateMovement();
                    shown = true;
                }

                if (shown == true)
                {
                    // Example: corps A with 3 divisions and B with 2 leave the same spot for the
                    // same parent; A animates with label 5 and B is placed directly and its symbol
                    // hidden.
                    int divisions = item.Divisions.Count;
                    foreach (var other in positionsAndCorps[pos])
                    {
                        // Only corps heading to the same parent are merged; others at the same
                        // position animate separately.
                        if (other != item && other.transform.parent == item.transform.parent)
                        {
                            other.transform.position = other.transform.parent.position;
                            divisions += other.Divisions.Count;
                            if (other.ArmySymbol.gameObject.activeSelf == true)
                            {
                                other.ArmySymbol.gameObject.SetActive(false);
                            }
                        }
                    }
                    // The label shows the merged count on the animated corps' symbol.
                    item.ArmySymbol.SetText(divisions.ToString());
                }
            }
        }
    }

    void StartWatch()
    {
    }
    void StopWatch(string txt)
    {
    }

    #region XML

    /// <summary>
    /// Writes only the world's size, round and WorldEffect; nations, provinces and corps are not
    /// part of this element.
    /// </summary>
    public XmlElement GetXMLElement(XmlDocument document)
    {
        XmlElement element = document.CreateElement("world");
        element.SetAttribute("width", this.Width.ToString());
        element.SetAttribute("height", this.Height.ToString());
        element.SetAttribute("round", this.Round.ToString());
        // bool.ToString gives "True" or "False", which bool.Parse in ParseFromXML accepts.
        element.SetAttribute("worldEffect", this.WorldEffect.ToString());
        return element;
    }

    /// <summary>
    /// Restores the four attributes written by GetXMLElement; a missing or malformed value makes
    /// int.Parse or bool.Parse throw.
    /// </summary>
    public void ParseFromXML(XmlElement element)
    {
        this.Width = int.Parse(element.GetAttribute("width"));
        this.Height = int.Parse(element.GetAttribute("height"));
        this.Round = int.Parse(element.GetAttribute("round"));
        this.WorldEffect = bool.Parse(element.GetAttribute("worldEffect"));
    }

    #endregion
}
