/*
 * A single canvas that creates popups from prefabs, parents them under itself and keeps them as a
 * stack in ActivePopups. Each static creator activates the canvas, builds the popup through
 * Create, passes data to its Show method where it has one, and pushes it onto the stack, so the
 * newest popup is on top. Every frame, Update shows the top popup and, if that popup is Blocking,
 * deactivates the ones beneath it. When the stack is empty, Update turns the in-game UI back on
 * and hides the canvas. Info popups can wait in HiddenPopups until EnableHiddenPopups pushes them.
 * Awake must have set Instance before any static call.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Can_Popups_Code : MonoBehaviour
{
    /// <summary>
    /// Set in Awake; every static method dereferences it and throws if it is still unset.
    /// </summary>
    public static Can_Popups_Code Instance;

    public GameObject PrefabPopupInfo;
    public GameObject PrefabPopupContractRequest;
    public GameObject PrefabPopupIndustry;
    public GameObject PrefabPopupProduction;
    public GameObject PrefabPopupResearch;
    public GameObject PrefabPopupDiplomacy;
    public GameObject PrefabPopupEnhancements;
    public GameObject PrefabPopupSplitCorps;
    public GameObject PrefabPopupYesNo;
    public GameObject PrefabPopupMarket;
    public GameObject PrefabPopupCreateOffer;
    public GameObject PrefabPopupBuyOffer;
    public GameObject PrefabPopupPeace;
    public GameObject PrefabPopupMainmenu;
    public GameObject PrefabPopupNewGame;
    public GameObject PrefabPopupLoading;
    public GameObject PrefabPopupLoadingSmall;
    public GameObject PrefabPopupStats;
    public GameObject PrefabPopupCommand;
    public GameObject PrefabPopupAdvice;

    /// <summary>
    /// Used as a stack: the last element is the topmost popup, which is the only one Update
    /// activates.
    /// </summary>
    public List<PopupGeneral> ActivePopups;
    /// <summary>
    /// Holds info popups created with showLater; they stay inactive and off the stack until
    /// EnableHiddenPopups.
    /// </summary>
    private List<PopupGeneral> HiddenPopups;


    void Awake ( )
    {
        Instance = this;
        ActivePopups = new List<PopupGeneral> ( );
        HiddenPopups = new List<PopupGeneral> ( );

        // The canvas stays hidden until a creator method or EnableHiddenPopups activates it.
        Instance.gameObject.SetActive ( false );
    }

    void Update ( )
    {
        if ( ActivePopups.Count > 0 )
        {
            // The top popup is reactivated here because it may have been created inactive or
            // switched off earlier by a blocking popup above it. Only the top is restored, so
            // popups beneath a removed blocking popup stay inactive until they become the top.
            if ( !ActivePopups [ActivePopups.Count - 1].gameObject.activeSelf )
            {
                ActivePopups [ActivePopups.Count - 1].gameObject.SetActive ( true );
            }
            if ( ActivePopups [ActivePopups.Count - 1].Blocking )
            {
                // The loop stops before the last index, so the blocking popup itself stays active.
                for ( int i = 0; i < ActivePopups.Count - 1; i++ )
                {
                    if ( ActivePopups [i].gameObject.activeSelf )
                    {
                        ActivePopups [i].gameObject.SetActive ( false );
                    }
                }
            }
        }
        else
        {
            // An empty stack means no popup remains: the game UI canvas is shown again and this
            // canvas turns itself off, which also stops this Update until a new popup activates
            // it.
            if ( !Can_Game_UI_Code.Instance.gameObject.activeSelf )
            {
                Can_Game_UI_Code.Instance.gameObject.SetActive ( true );
            }
            if ( Instance.gameObject.activeSelf )
            {
                Instance.gameObject.SetActive ( false );
            }
        }
    }

    #region Static popup creating
    public static void CreatePopupIndustry ( Nation nation )
    {
        // Activating the canvas first keeps Update running for the new popup. The same activate,
        // create, show and push order is repeated in most creators below.
        Instance.gameObject.SetActive ( true );

        GameObject newPopup = Create ( Instance.PrefabPopupIndustry );
        newPopup.GetComponent<PopupIndustry> ( ).Show ( nation );
        Instance.ActivePopups.Add ( newPopup.GetComponent<PopupIndustry> ( ) );
    }

    public static void CreatePopupProduction ( Nation nation )
    {
        Instance.gameObject.SetActive ( true );

        GameObject newPopup = Create ( Instance.PrefabPopupProduction );
        newPopup.GetComponent<PopupProduction> ( ).Show ( nation );
        Instance.ActivePopups.Add ( newPopup.GetComponent<PopupProduction> ( ) );
    }

    public static void CreatePopupMarket ( Nation nation )
    {
        Instance.gameObject.SetActive ( true );

        GameObject newPopup = Create ( Instance.PrefabPopupMarket );
        newPopup.GetComponent<PopupMarket> ( ).Show ( nation );
        Instance.ActivePopups.Add ( newPopup.GetComponent<PopupMarket> ( ) );
    }

    public static void CreatePopupResearch ( Nation nation )
    {
        Instance.gameObject.SetActive ( true );

        GameObject newPopup = Create ( Instance.PrefabPopupResearch );
        newPopup.GetComponent<PopupResearch> ( ).Show ( nation );
        Instance.ActivePopups.Add ( newPopup.GetComponent<PopupResearch> ( ) );
    }

    public static void CreatePopupDiplomacy ( Nation preselected )
    {
        Instance.gameObject.SetActive ( true );

        GameObject newPopup = Create ( Instance.PrefabPopupDiplomacy );
        newPopup.GetComponent<PopupDiplomacy> ( ).Show ( preselected );
        Instance.ActivePopups.Add ( newPopup.GetComponent<PopupDiplomacy> ( ) );
    }

    /// <summary>
    /// With showLater true, the canvas is not activated, the popup is flagged Hidden, queued in
    /// HiddenPopups and deactivated. Otherwise it is pushed like any other popup. In both cases the
    /// PopupInfo is returned to the caller.
    /// </summary>
    public static PopupInfo CreatePopupInfo ( string title, string content, bool showLater, params Nation [] nations )
    {
        if ( !showLater )
        {
            Instance.gameObject.SetActive ( true );
        }

        GameObject newPopup = Create ( Instance.PrefabPopupInfo );
        newPopup.GetComponent<PopupGeneral> ( ).Hidden = showLater;
        newPopup.GetComponent<PopupInfo> ( ).Show ( title, content, nations );

        if ( !showLater )
        {
            Instance.ActivePopups.Add ( newPopup.GetComponent<PopupInfo> ( ) );
        }
        else
        {
            Instance.HiddenPopups.Add ( newPopup.GetComponent<PopupInfo> ( ) );
            newPopup.SetActive ( false );
        }
        return newPopup.GetComponent<PopupInfo> ( );
    }

    public static void CreatePopupRequest ( DiplomaticMessage request )
    {
        Instance.gameObject.SetActive ( true );

        GameObject newPopup = null;
        newPopup = Create ( Instance.PrefabPopupContractRequest );

        // The icon list holds the contract members plus the sender, with the sender added only if
        // absent. Members {A, B} with sender C gives A, B, C; with sender A it stays A, B.
        List<Nation> nationList = new List<Nation> ( );
        nationList.AddRange ( request.RelatedContract.Members );
        if ( !nationList.Contains ( request.Sender ) )
        {
            nationList.Add ( request.Sender );
        }
        newPopup.GetComponent<PopupContractRequest> ( ).Show ( request, nationList.ToArray ( ) );
        Instance.ActivePopups.Add ( newPopup.GetComponent<PopupContractRequest> ( ) );
    }

    public static void CreatePopupEnhancements ( Province province )
    {
        Instance.gameObject.SetActive ( true );

        GameObject newPopup = Create ( Instance.PrefabPopupEnhancements );
        newPopup.GetComponent<PopupEnhancements> ( ).Show ( province );
        Instance.ActivePopups.Add ( newPopup.GetComponent<PopupEnhancements> ( ) );
    }

    public static void CreatePopupSplitCorps ( Corps corps )
    {
        Instance.gameObject.SetActive ( true );

        GameObject newPopup = Create ( Instance.PrefabPopupSplitCorps );
        newPopup.GetComponent<PopupSplitCorps> ( ).Show ( corps );
        Instance.ActivePopups.Add ( newPopup.GetComponent<PopupSplitCorps> ( ) );
    }

    public static void CreatePopupCreateOffer ( Nation nation, MarketOffer offer = null )
    {
        Instance.gameObject.SetActive ( true );

        GameObject newPopup = Create ( Instance.PrefabPopupCreateOffer );
        newPopup.GetComponent<PopupOfferCreate> ( ).Show ( nation, offer );
        Instance.ActivePopups.Add ( newPopup.GetComponent<PopupOfferCreate> ( ) );
    }

    public static void CreatePopupBuyOffer ( Nation nation, MarketOffer offer )
    {
        Instance.gameObject.SetActive ( true );

        GameObject newPopup = Create ( Instance.PrefabPopupBuyOffer );
        newPopup.GetComponent<PopupOfferBuy> ( ).Show ( nation, offer );
        Instance.ActivePopups.Add ( newPopup.GetComponent<PopupOfferBuy> ( ) );
    }

    public static void CreatePopupPeace ( Nation target )
    {
        Instance.gameObject.SetActive ( true );

        GameObject newPopup = Create ( Instance.PrefabPopupPeace );
        newPopup.GetComponent<PopupPeace> ( ).Show ( target );
        Instance.ActivePopups.Add ( newPopup.GetComponent<PopupPeace> ( ) );
    }

    public static PopupYesNo CreatePopupYesNo ( string title, string content )
    {
        Instance.gameObject.SetActive ( true );

        GameObject newPopup = Create ( Instance.PrefabPopupYesNo );
        newPopup.GetComponent<PopupYesNo> ( ).Show ( title, content );
        Instance.ActivePopups.Add ( newPopup.GetComponent<PopupYesNo> ( ) );
        return newPopup.GetComponent<PopupYesNo> ( );
    }

    public static void CreatePopupMainmenu ( )
    {
        Instance.gameObject.SetActive ( true );

        GameObject newPopup = Create ( Instance.PrefabPopupMainmenu );
        // The main menu gets no Show call, and the main camera is turned off while it is open.
        Instance.ActivePopups.Add ( newPopup.GetComponent<PopupMainmenu> ( ) );
        MainCamera.Instance.gameObject.SetActive ( false );
    }

    public static void CreatePopupNewGame ( bool scenario = false )
    {
        Instance.gameObject.SetActive ( true );

        GameObject newPopup = Create ( Instance.PrefabPopupNewGame );
        // Only the Scenarios flag is set; no Show call is made.
        newPopup.GetComponent<PopupNewGame> ( ).Scenarios = scenario;
        Instance.ActivePopups.Add ( newPopup.GetComponent<PopupNewGame> ( ) );
    }

    public static void CreatePopupLoading ( string msg = "", bool small = false )
    {
        Instance.gameObject.SetActive ( true );

        GameObject newPopup = null;
        if ( !small )
        {
            newPopup = Create ( Instance.PrefabPopupLoading );
        }
        else
        {
            newPopup = Create ( Instance.PrefabPopupLoadingSmall );
        }
        newPopup.GetComponent<PopupLoading> ( ).Show ( msg );
        Instance.ActivePopups.Add ( newPopup.GetComponent<PopupLoading> ( ) );

        // Running Update directly activates the new loading popup at once. Forcing a canvas
        // rebuild lays it out within the same frame, before the caller carries on.
        Instance.Update ( );
        Canvas.ForceUpdateCanvases ( );
    }

    public static void CreatePopupStats ( bool globalMode = true, bool quitAfterClosed = false )
    {
        Instance.gameObject.SetActive ( true );

        GameObject newPopup = Create ( Instance.PrefabPopupStats );
        newPopup.GetComponent<PopupStats> ( ).Show ( globalMode, quitAfterClosed );
        Instance.ActivePopups.Add ( newPopup.GetComponent<PopupStats> ( ) );
    }

    public static void CreatePopupCommand ( )
    {
        Instance.gameObject.SetActive ( true );

        GameObject newPopup = Create ( Instance.PrefabPopupCommand );
        newPopup.GetComponent<PopupCommand> ( ).Show ( );
        Instance.ActivePopups.Add ( newPopup.GetComponent<PopupCommand> ( ) );
    }
    
    public static void CreatePopupAdvice ( HelpAdvice advice, string title )
    {
        Instance.gameObject.SetActive ( true );

        GameObject newPopup = Create ( Instance.PrefabPopupAdvice );
        newPopup.GetComponent<PopupAdvice> ( ).Show ( advice, title );
        Instance.ActivePopups.Add ( newPopup.GetComponent<PopupAdvice> ( ) );
    }

    /// <summary>
    /// Does nothing when no PopupLoading instance is registered.
    /// </summary>
    public static void ClosePopupLoading()
    {
        if( PopupLoading.Instance != null )
        {
            PopupLoading.Instance.Close();
        }
    }
    #endregion

    #region Helpers
    private static GameObject Create ( GameObject prefab )
    {
        // The prefab's own flag decides the placement, so it is read before instantiating.
        bool fullscreen = prefab.GetComponent<PopupGeneral> ( ).FullscreenPopup;

        GameObject newPopup = Instantiate ( prefab );
        // Non-fullscreen popups keep their world position while being parented. Both kinds are
        // then reset to unit scale and the local origin.
        newPopup.transform.SetParent ( Instance.transform, !fullscreen );
        newPopup.transform.localScale = Vector3.one;
        newPopup.transform.localPosition = Vector3.zero;
        if ( prefab == Instance.PrefabPopupLoadingSmall )
        {
            // The small loading popup sits 70 units above its anchor point.
            newPopup.GetComponent<RectTransform> ( ).anchoredPosition = new Vector2 ( 0, 70 );
        }

        if ( fullscreen )
        {
            RectTransform rectTransform = newPopup.GetComponent<RectTransform> ( );
            // Fullscreen popups are stretched from the bottom-left corner to 87% of the parent's
            // width and its full height, with zero offsets so their edges lie exactly on the
            // anchors. Under a 1000-unit-wide parent, the right edge falls at 870. The New Game
            // popup instead spans the full width.
            rectTransform.pivot = new Vector2 ( 0, 0 );
            rectTransform.anchorMin = new Vector2 ( 0, 0 );
            rectTransform.anchorMax = new Vector2 ( 0.87f, 1.0f );
            if ( prefab == Instance.PrefabPopupNewGame )
            {
                rectTransform.anchorMax = new Vector2 ( 1.0f, 1.0f );
            }
            rectTransform.offsetMin = new Vector2 ( 0, 0 );
            rectTransform.offsetMax = new Vector2 ( 0, 0 );
        }
        return newPopup;
    }

    public static bool HasActivePopups ( )
    {
        return Instance.ActivePopups.Count > 0;
    }
    /// <summary>
    /// Checks the whole stack, not only the top popup.
    /// </summary>
    public static bool HasActiveFullscreenPopup ( )
    {
        foreach ( PopupGeneral pop in Instance.ActivePopups )
        {
            if ( pop.FullscreenPopup )
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Moves every queued popup onto the stack in the order it was queued, so the last one queued
    /// ends on top. Each popup's Hidden flag is cleared, but its game object is activated only by
    /// Update, once it is the top.
    /// </summary>
    public static void EnableHiddenPopups ( )
    {
        Instance.gameObject.SetActive ( true );

        foreach ( PopupGeneral pop in Instance.HiddenPopups )
        {
            Instance.ActivePopups.Add ( pop );
            pop.Hidden = false;
        }
        Instance.HiddenPopups.Clear ( );
    }
    #endregion
}
