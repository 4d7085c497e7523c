/*
 * Runs the new-game popup. The player either generates a random square world from two sliders or
 * picks a scenario read from the "scenarios" XML resource, then picks a nation on a preview map
 * rendered into CamTexture. Update swaps the panels once per mode through menuUpdated, reads the
 * sliders every frame, keeps the preview camera aspect matched to the render panel, and gates the
 * play button. Generate_Click and ScenarioEntry_Click show a loading popup and rebuild the world
 * in a coroutine. OnNationSelect stores the nation that Play_Click later hands to the player when
 * it switches to the main game UI.
 */
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class PopupNewGame : PopupGeneral
{
	/// <summary>
	/// Assigned in Awake so other code can reach the open popup.
	/// </summary>
	public static PopupNewGame Instance;

	public Slider Slider1;

	public Slider Slider2;

	public Text TxtSlider1;

	public Text TxtSlider2;

	public Text TxtDescription;

	public RectTransform RenderPanelRectT;

	public RenderTexture CamTexture;

	public GameObject RenderPanel;

	public GameObject InfoPanelPick;

	public GameObject InfoPanelPicked;

	public GameObject GeneratePanel;

	public GameObject ScenarioPanel;

	public GameObject PrefabScenarioEntry;

	public GameObject GenerateButtonPanel;

	public Image InfoPanelPickedImage;

	public Button PlayButton;

	public Toggle ToggleTutorial;

	/// <summary>
	/// Selects scenario mode instead of random generation; Update reads it every frame, but the
	/// panels only swap while menuUpdated is false.
	/// </summary>
	public bool Scenarios;

	/// <summary>
	/// Stays null while a random world is used; once set, the play button also depends on the
	/// scenario's demo availability.
	/// </summary>
	private ScenarioEntry SelectedScenario;

	private Nation selectedNation;

	/// <summary>
	/// Holds the previous frame's values so the slider labels are rewritten only when a value
	/// actually changes.
	/// </summary>
	private int oldMapSize;

	private int oldAmountNations;

	/// <summary>
	/// Side length of the square map taken from Slider1; the province count is its square.
	/// </summary>
	private int mapSize;

	private int amountNations;

	/// <summary>
	/// Latches after the panels for the current mode are set up, so the setup and the scenario XML
	/// reload run only once.
	/// </summary>
	private bool menuUpdated;

	private List<ScenarioEntry> ScenarioEntries;

	private bool mouseIsDown;

	private Vector3 firstMousePos;

	/// <summary>
	/// Starts the preview camera rendering into CamTexture and hides the main camera's point light.
	/// OnNationSelect(null) puts the info panels into the "pick" state before any nation exists.
	/// </summary>
	private void Awake()
	{
		Instance = this;
		ScenarioEntries = new List<ScenarioEntry>();
		PreviewCamera.Instance.gameObject.SetActive(true);
		PreviewCamera.CameraInstance.targetTexture = CamTexture;
		MainCamera.Instance.PointLight.gameObject.SetActive(false);
		OnNationSelect(null);
		TxtDescription.text = string.Empty;
		RenderPanelRectT = RenderPanel.GetComponent<RectTransform>();
		ToggleTutorial.isOn = true;
	}

	public override void Update()
	{
		if (!Scenarios)
		{
			if (!menuUpdated)
			{
				GenerateButtonPanel.SetActive(true);
				GeneratePanel.SetActive(true);
				ScenarioPanel.SetActive(false);
				menuUpdated = true;
			}
			oldMapSize = mapSize;
			oldAmountNations = amountNations;
			// The slider value is truncated to an int.
			mapSize = (int)Slider1.value;
			// Example: mapSize 10 and Slider2 0.25 give 100 * 0.25 = 25 nations; a fractional
			// product such as 33.9 truncates to 33.
			amountNations = (int)((float)(mapSize * mapSize) * Slider2.value);
			// On the first frame the old values are 0, so both labels are written unless the
			// sliders also read 0.
			if (oldMapSize != mapSize)
			{
				TxtSlider1.text = (mapSize * mapSize) + " 个省份";
			}
			if (oldAmountNations != amountNations)
			{
				TxtSlider2.text = amountNations + " 个国家";
			}
		}
		else if (!menuUpdated)
		{
			GenerateButtonPanel.SetActive(false);
			GeneratePanel.SetActive(false);
			ScenarioPanel.SetActive(true);
			// UpdateScenarios sets menuUpdated itself, so the scenario list is built once.
			UpdateScenarios();
		}
		Rect rect = RenderPanelRectT.rect;
		// Example: an 800 x 400 panel gives aspect 2. Matching it keeps the preview from being
		// stretched.
		float aspect = rect.width / rect.height;
		if (aspect != PreviewCamera.CameraInstance.aspect)
		{
			PreviewCamera.CameraInstance.aspect = aspect;
		}
		// With no scenario, play only needs a nation. With a scenario, demo mode must be off or
		// the scenario must be InDemoAvailable.
		bool flag = false;
		if ((bool)SelectedScenario)
		{
			if ((Player.Instance.Demo_Mode && SelectedScenario.InDemoAvailable) || !Player.Instance.Demo_Mode)
			{
				flag = true;
			}
		}
		else
		{
			flag = true;
		}
		// Unity object truthiness is used here, so a destroyed nation also counts as not selected.
		PlayButton.interactable = flag && (bool)selectedNation;
	}

	/// <summary>
	/// Destroys the entries built before, then clones PrefabScenarioEntry once per child of the
	/// first "scenarios" element. The clones go under the prefab's own parent, so the prefab acts
	/// as a template inside the list container.
	/// </summary>
	private void UpdateScenarios()
	{
		foreach (ScenarioEntry scenarioEntry in ScenarioEntries)
		{
			Object.Destroy(scenarioEntry.gameObject);
		}
		ScenarioEntries.Clear();
		XmlDocument xmlDocument = new XmlDocument();
		xmlDocument.LoadXml((Resources.Load("scenarios") as TextAsset).text);
		foreach (XmlElement scenarioElement in xmlDocument.GetElementsByTagName("scenarios")[0].ChildNodes)
		{
			GameObject entryObject = Object.Instantiate(PrefabScenarioEntry);
			entryObject.transform.SetParent(PrefabScenarioEntry.transform.parent);
			// Scale and position are reset after reparenting, because SetParent keeps the world
			// transform by default.
			entryObject.transform.localScale = Vector3.one;
			entryObject.transform.localPosition = Vector3.zero;
			entryObject.SetActive(true);
			entryObject.GetComponent<ScenarioEntry>().ParseFromXML(scenarioElement);
			ScenarioEntries.Add(entryObject.GetComponent<ScenarioEntry>());
		}
		menuUpdated = true;
	}

	public void Generate_Click()
	{
		Can_Popups_Code.CreatePopupLoading(string.Empty, false);
		// The coroutine is started by its name string, so renaming Generate_Click_Co stops it from
		// being found.
		StartCoroutine("Generate_Click_Co");
	}

	private IEnumerator Generate_Click_Co()
	{
		// Waits one frame so the loading popup is drawn before the blocking world build.
		yield return null;
		if ((bool)WorldController.Instance)
		{
			// DestroyImmediate removes the old world at once instead of at the end of the frame,
			// before the new prefab is created.
			Object.DestroyImmediate(WorldController.Instance.gameObject);
		}
		Object.Instantiate(Loader.Instance.GameWorldPrefab);
		WorldController.Instance.SetupWorld(mapSize, mapSize, amountNations);
		MainCamera.Instance.GetComponent<CamTouchScrolling>().DetectBounds();
		WorldController.Instance.CenterCamera(Loader.Instance.PreviewCameraObj);
		// Generated maps are previewed at zoom 5; scenario maps use 10.
		Loader.Instance.PreviewCameraObj.orthographicSize = 5f;
		WorldController.Instance.SwitchMapmode(WorldController.Instance.MapmodeNationPicking, null, showTooltip: false);
		Can_Popups_Code.ClosePopupLoading();
		PreviewCamera.Instance.UpdateMipmaps();
		PreviewCamera.Instance.DetectBounds();
	}

	/// <summary>
	/// Closes the popup and resets the player through Awake. It then swaps the preview camera for
	/// the main camera, enables the game panels and the political mapmode, and finally hands
	/// selectedNation to the player.
	/// </summary>
	public void Play_Click()
	{
		Close();
		Player.Instance.Awake();
		Player.Instance.Tutorials.Active = ToggleTutorial.isOn;
		Panel_Requests.Instance.Clear();
		PreviewCamera.Instance.gameObject.SetActive(value: false);
		MainCamera.Instance.gameObject.SetActive(value: true);
		MainCamera.Instance.PointLight.gameObject.SetActive(value: true);
		Panel_Nation_Code.Instance.gameObject.SetActive(value: true);
		Panel_Sidemenu_Code.Instance.gameObject.SetActive(value: true);
		Panel_Mapmode_Code.Instance.gameObject.SetActive(value: true);
		Can_Game_UI_Code.Instance.PanelRound.SetActive(value: true);
		Can_Game_UI_Code.Instance.UpdateRoundPanel();
		WorldController.Instance.SwitchEcoView(on: false, null);
		WorldController.Instance.SwitchMapmode(WorldController.Instance.MapmodePolitical, null, showTooltip: false);
		WorldController.Instance.CenterCameraOn(MainCamera.CameraInstance, selectedNation);
		foreach (Province province in WorldController.Instance.Provinces)
		{
			province.gameObject.AddComponent<ProvinceMouseController>();
		}
		Player.Instance.Controlling = selectedNation;
		// The chosen nation stops being AI-driven once the player controls it.
		Player.Instance.Controlling.SetAI(AI: false);
		Player.Instance.Controlling.UpdateNationalResources();
		Panel_Nation_Code.Instance.Show(Player.Instance.Controlling);
		WorldController.Instance.UpdateCurrentMapmode(Player.Instance.Controlling);
		Can_Popups_Code.CreatePopupInfo("胜利条件", "最后一个剩下的国家将赢得这场比赛.", false, new Nation[0]);
		MainCamera.Instance.GetComponent<CamTouchZoom>().UpdateMipmaps();
		Player.Instance.Controlling.UpdateNationalResources();
		Panel_Nation_Code.Instance.Show(Player.Instance.Controlling);
	}

	public void Back_Click()
	{
		Loader.Instance.GoBackToMainMenu();
	}

	/// <summary>
	/// Passing null clears the selection and shows the "pick" panel again.
	/// </summary>
	public void OnNationSelect(Nation selected)
	{
		selectedNation = selected;
		if ((bool)selected)
		{
			InfoPanelPick.SetActive(value: false);
			InfoPanelPicked.SetActive(value: true);
			InfoPanelPickedImage.sprite = selected.Flag;
			// Nations without a real flag image are tinted with their nation color; real flags are
			// shown untinted.
			if (!selected.HasRealFlag)
			{
				InfoPanelPickedImage.color = selected.NationColor;
			}
			else
			{
				InfoPanelPickedImage.color = Color.white;
			}
			// The eco view is switched off before it is switched on for the new nation, so the
			// previous nation's view is cleared first.
			WorldController.Instance.SwitchEcoView(on: false, null);
			WorldController.Instance.SwitchEcoView(on: true, selected);
		}
		else
		{
			InfoPanelPicked.SetActive(value: false);
			InfoPanelPick.SetActive(value: true);
			// Guarded because Awake calls this before any world may exist.
			if ((bool)WorldController.Instance)
			{
				WorldController.Instance.SwitchEcoView(on: false, null);
			}
		}
	}

	public void ScenarioEntry_Click(ScenarioEntry entry)
	{
		// Clicks on the entry that is already selected are ignored.
		if (!entry.Selected)
		{
			Can_Popups_Code.CreatePopupLoading(string.Empty, false);
			StartCoroutine(ScenarioEntry_Click_Co(entry));
		}
	}

	private IEnumerator ScenarioEntry_Click_Co(ScenarioEntry entry)
	{
		yield return null;
		// Checked again after the frame wait, so a second click in the same frame finds the entry
		// already selected and does not rebuild the world twice.
		if (!entry.Selected)
		{
			foreach (ScenarioEntry scenarioEntry in ScenarioEntries)
			{
				if (scenarioEntry != entry)
				{
					// Deselects every other entry so only one stays selected.
					scenarioEntry.Selected = false;
				}
			}
			entry.Selected = true;
			SelectedScenario = entry;
			if (entry.Selected)
			{
				if ((bool)WorldController.Instance)
				{
					Object.DestroyImmediate(WorldController.Instance.gameObject);
				}
				Object.Instantiate(Loader.Instance.GameWorldPrefab);
				WorldController.Instance.SetupWorld(entry);
				WorldController.Instance.CenterCamera(Loader.Instance.PreviewCameraObj);
				Loader.Instance.PreviewCameraObj.orthographicSize = 10f;
				WorldController.Instance.SwitchMapmode(WorldController.Instance.MapmodeNationPicking, null, showTooltip: false);
				// In demo mode, an unavailable scenario shows a notice instead of its description
				// and disables play; Update applies the same rule again every frame.
				if ((Player.Instance.Demo_Mode && entry.InDemoAvailable) || !Player.Instance.Demo_Mode)
				{
					TxtDescription.text = entry.Description;
				}
				else
				{
					TxtDescription.text = "This scenario is not available in the Lite version of this game.";
					PlayButton.interactable = false;
				}
				PreviewCamera.Instance.UpdateMipmaps();
				PreviewCamera.Instance.DetectBounds();
			}
		}
		// The loading popup is closed whether or not the world was rebuilt.
		Can_Popups_Code.ClosePopupLoading();
	}
}
