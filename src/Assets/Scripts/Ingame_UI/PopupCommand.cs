/*
 * Manages the strategic orders, which are StrategicOrder components on the Player object. Four
 * panels share the window: the current-order table, order creation, nation selection and army
 * type. Each Switch method shows one panel and sets the Back, Add and Remove button containers to
 * match. Adding runs table, creation, nation select (only when the order needs a target), army
 * type, then Add, which attaches a new order component and returns to the table. Removing destroys
 * the selected row together with its linked order component.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PopupCommand : PopupGeneral
{
    public GameObject PrefabOrderEntry;
    public GameObject PanelTable;
    public GameObject RemoveBtn;
    public GameObject PanelCreation;        // select an order
    public GameObject PrefabNationEntry;
    public GameObject PanelNationSelect;    // select a nation
    public Toggle ToggleShowNeighbours;
    public GameObject PanelArmytype;        // select armytype
    public Toggle ToggleTypeAll;
    public Toggle ToggleTypeGuards;
    public Toggle ToggleTypeNoGuards;
    public Text TxtOrderInfo;
    public GameObject AddBtn;
    public GameObject CloseBtn;
    public GameObject BackBtn;
    public Text InfoTxt;
    private string DefaultInfoTxt;
    private List<OrderEntry> OrderEntries;
    private List<NationSelectEntry> NationEntries;
    /// <summary>
    /// The StrategicOrder attached to the order button that was clicked. Only its type is used to
    /// create the real order.
    /// </summary>
    private StrategicOrder LastSelectedNewOrder;
    private Nation LastSelectedTarget;


    void Awake ( )
    {
        // The prefab entry is a hidden template; each row is a clone parented next to it.
        PrefabOrderEntry.SetActive ( false );
        OrderEntries = new List<OrderEntry> ( );
        NationEntries = new List<NationSelectEntry> ( );
    }
    public void Show ( )
    {
        /* if it is called too early, follow maximum this order:
         *  1. Awake
         *  2. Show
         *  3. Close
         */

        Awake ( );

        // Captures the info text as authored before any Switch method overwrites it;
        // SwitchToCurrent later restores it from here.
        DefaultInfoTxt = InfoTxt.text;
        UpdateCurrentOrders ( );
        SwitchToCurrent ( );

        UpdateButtons ( );
    }


    /// <summary>
    /// Returns the first selected entry. Order_Click keeps at most one entry selected.
    /// </summary>
    private OrderEntry GetSelected ( )
    {
        foreach ( OrderEntry entry in OrderEntries )
        {
            if ( entry.Selected )
            {
                return entry;
            }
        }
        return null;
    }

    private void UpdateButtons ( )
    {
        RemoveBtn.transform.parent.gameObject.SetActive ( GetSelected ( ) != null );
    }

    /// <summary>
    /// The checks run one after another, but their order moves back exactly one panel per click.
    /// For example, going from nation select activates creation, whose check has already been
    /// passed in this call.
    /// </summary>
    public void Back_Click ( )
    {
        if ( PanelCreation.activeSelf )
        {
            SwitchToCurrent ( );
        }
        if ( PanelNationSelect.activeSelf )
        {
            SwitchToCreation ( );
        }
        if ( PanelArmytype.activeSelf )
        {
            if ( LastSelectedNewOrder.NeedsTarget ( ) )
            {
                SwitchToNationSelect ( );
            }
            else
            {
                SwitchToCreation ( );
            }
        }
    }
    public void Close_Click ( )
    {
        Close ( );
    }
    /// <summary>
    /// The Remove button is visible only while an entry is selected. That entry's linked order
    /// component is destroyed along with its row.
    /// </summary>
    public void Remove_Click ( )
    {
        OrderEntry toDelete = GetSelected ( );
        OrderEntries.Remove ( toDelete );
        Destroy ( toDelete.GetLinkedOrder ( ) );
        Destroy ( toDelete.gameObject );

        UpdateButtons ( );
    }

    /// <summary>
    /// From the table, this opens creation. From the army-type panel, it commits the order.
    /// SwitchToCreation does not activate the army-type panel, so both branches cannot run in one
    /// click.
    /// </summary>
    public void Add_Click()
    {
        if ( PanelTable.activeSelf )
        {
            SwitchToCreation ();
        }
        if ( PanelArmytype.activeSelf )
        {
            // AddComponent with the template's runtime type creates a fresh order of the same
            // class on the Player object. Only Target, the army-type flags and Active are set on
            // it; no other settings are taken from the template.
            StrategicOrder newOrder = (StrategicOrder)Player.Instance.gameObject.AddComponent ( LastSelectedNewOrder.GetType ( ) );
            if ( newOrder.NeedsTarget ( ) )
            {
                newOrder.Target = LastSelectedTarget;
            }
            else
            {
                newOrder.Target = null;
            }
            newOrder.Armytype_UseAll = ToggleTypeAll.isOn;
            newOrder.Armytype_GuardsOnly = ToggleTypeGuards.isOn;
            newOrder.Armytype_NoGuards = ToggleTypeNoGuards.isOn;
            newOrder.Active = true;
            // The table is rebuilt from GetComponents, so the newly added order appears as a row.
            SwitchToCurrent ( );
            UpdateCurrentOrders ( );
        }
    }

    private void SwitchToCreation ( )
    {
        PanelTable.SetActive ( false );
        PanelNationSelect.SetActive ( false );
        PanelArmytype.SetActive ( false );
        PanelCreation.SetActive ( true );
        BackBtn.transform.parent.gameObject.SetActive ( true );
        AddBtn.transform.parent.gameObject.SetActive ( false );
        RemoveBtn.transform.parent.gameObject.SetActive ( false );
        InfoTxt.text = "选择你要添加的订单...";
    }
    private void SwitchToCurrent ( )
    {
        PanelNationSelect.SetActive ( false );
        PanelCreation.SetActive ( false );
        PanelArmytype.SetActive ( false );
        PanelTable.SetActive ( true );
        BackBtn.transform.parent.gameObject.SetActive ( false );
        AddBtn.transform.parent.gameObject.SetActive ( true );
        RemoveBtn.transform.parent.gameObject.SetActive ( false );
        InfoTxt.text = DefaultInfoTxt;
    }
    private void SwitchToNationSelect()
    {
        InfoTxt.text = "选择所选订单的目标国家...";
        PanelCreation.SetActive ( false );
        PanelTable.SetActive ( false );
        PanelArmytype.SetActive ( false );
        PanelNationSelect.SetActive ( true );
        BackBtn.transform.parent.gameObject.SetActive ( true );
        AddBtn.transform.parent.gameObject.SetActive ( false );
        RemoveBtn.transform.parent.gameObject.SetActive ( false );
        PrefabNationEntry.SetActive ( false );
        UpdateNationList ( );
        ToggleShowNeighbours.isOn = false;
    }
    private void SwitchToArmytype ( )
    {
        InfoTxt.text = "选择所选定单的部队类型...";
        PanelNationSelect.SetActive ( false );
        PanelCreation.SetActive ( false );
        PanelTable.SetActive ( false );
        PanelArmytype.SetActive ( true );
        BackBtn.transform.parent.gameObject.SetActive ( true );
        AddBtn.transform.parent.gameObject.SetActive ( true );
        RemoveBtn.transform.parent.gameObject.SetActive ( false );

        TxtOrderInfo.text = LastSelectedNewOrder.GetDescription ( );
    }


    /// <summary>
    /// Discards old rows, then lists either every nation or the neighbours of the player's nation,
    /// as given by its AIMain. The player's own nation is always skipped.
    /// </summary>
    private void UpdateNationList ( )
    {
        foreach ( NationSelectEntry entry in NationEntries )
        {
            Destroy ( entry.gameObject );
        }
        NationEntries.Clear ( );

        IEnumerable<Nation> enumerableNations = null;
        if ( !ToggleShowNeighbours.isOn )
        {
            enumerableNations = WorldController.Instance.Nations;
        }
        else
        {
            enumerableNations = Player.Instance.Controlling.GetComponent<AIMain> ( ).GetNeighbours_Internal ( );
        }

        foreach ( Nation nation in enumerableNations )
        {
            if ( nation != Player.Instance.Controlling )
            {
                GameObject newEntry = Instantiate ( PrefabNationEntry );
                newEntry.transform.SetParent ( PrefabNationEntry.transform.parent );
                newEntry.transform.localScale = Vector3.one;
                newEntry.SetActive ( true );
                newEntry.GetComponent<NationSelectEntry> ( ).SetNation ( nation );
                NationEntries.Add ( newEntry.GetComponent<NationSelectEntry> ( ) );
            }
        }
    }

    private void UpdateCurrentOrders ( )
    {
        foreach ( OrderEntry entry in OrderEntries )
        {
            Destroy ( entry.gameObject );
        }
        OrderEntries.Clear ( );

        // Creates one row per StrategicOrder component on the Player object, in GetComponents
        // order.
        StrategicOrder [ ] orders = Player.Instance.GetComponents<StrategicOrder> ( );
        foreach ( StrategicOrder order in orders )
        {
            GameObject newEntry = Instantiate ( PrefabOrderEntry );
            newEntry.transform.SetParent ( PrefabOrderEntry.transform.parent );
            newEntry.transform.localScale = Vector3.one;
            newEntry.SetActive ( true );
            newEntry.GetComponent<OrderEntry> ( ).SetOrder ( order );
            OrderEntries.Add ( newEntry.GetComponent<OrderEntry> ( ) );
        }
    }


    /// <summary>
    /// Orders that need a target are validated per nation later, in Nation_Click. Other orders are
    /// validated now with a null target; on failure, an info popup shows the error text and the
    /// panel stays open.
    /// </summary>
    public void OrderBtn_Click ( GameObject button )
    {
        StrategicOrder order = button.GetComponent<StrategicOrder> ( );
        LastSelectedNewOrder = order;

        if ( order.NeedsTarget ( ) )
        {
            SwitchToNationSelect ( );
        }
        else
        {
            string errortxt = string.Empty;
            if ( order.CanBeGiven ( Player.Instance.GetComponent<StrategicManager> ( ), out errortxt, null ) )
            {
                SwitchToArmytype ( );
            }
            else
            {
                Can_Popups_Code.CreatePopupInfo ( "信息", errortxt, false, new Nation [ ] { Player.Instance.Controlling } );
            }
        }
    }
    public void Order_Click ( GameObject entry )
    {
        OrderEntry entryScript = entry.GetComponent<OrderEntry> ( );
        // Flips the clicked entry and clears all others, so at most one row is selected; clicking
        // a selected row deselects it. The row's Image serves as the highlight.
        entryScript.Selected = !entryScript.Selected;
        entryScript.gameObject.GetComponent<Image> ( ).enabled = entryScript.Selected;
        foreach ( OrderEntry e in OrderEntries )
        {
            if ( e != entryScript )
            {
                e.Selected = false;
                e.gameObject.GetComponent<Image> ( ).enabled = false;
            }
        }
        UpdateButtons ( );
    }
    public void Nation_Click ( GameObject entry )
    {
        string errortxt = string.Empty;
        // The target nation is stored and the army-type panel opened only if the order can be
        // given against that nation.
        if ( LastSelectedNewOrder.CanBeGiven ( Player.Instance.GetComponent<StrategicManager> ( ), out errortxt, entry.GetComponent<NationSelectEntry> ( ).GetLinkedNation ( ) ) )
        {
            LastSelectedTarget = entry.GetComponent<NationSelectEntry> ( ).GetLinkedNation ( );
            SwitchToArmytype ( );
        }
        else
        {
            Can_Popups_Code.CreatePopupInfo ( "信息", errortxt, false, new Nation [ ] { Player.Instance.Controlling } );
        }
    }

    public void ToggleShowNeighbours_Changed()
    {
        UpdateNationList ( );
    }
    public void Help_Click ( )
    {
        string text = "战略指令菜单";
        text += "\n";
        text += "\n";
        text += "当你的国家规模增加时，你可能不想手动命令每一个军团，因为它可以";
        text += " 在一段时间后变得相当复杂和累赘.";
        text += "\n";
        text += "\n";
        text += "这个菜单可以给你的军队一些战略命令，AI会执行这些命令";
        text += " 例如，如果你想让你的军队保护你的边界";
        text += ", 你可以在这里添加适当的顺序.";
        // Shows the help text as a 700×450 tooltip.
        Can_Tooltips.Instance.CreateTooltip ( text, 700, 450, -1 );
    }
}
