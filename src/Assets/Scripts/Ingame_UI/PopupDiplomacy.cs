/*
 * Shows a grid of flag buttons for every nation except the player's, and a panel of action buttons
 * for the picked nation. Select builds those buttons anew on each call, and after its deed each
 * button calls Select again on the same nation, so the buttons follow the changed contracts. The
 * prefabs' components decide through CanBeSent and CanBeInvite what may be offered, and sending
 * and cancelling go through the Diplomacy of the player's nation.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// The other nations by flag; for the picked one the relation, its running contracts to cancel, the contracts that may
/// be sent, the invitation to our alliance and, at war, the peace.
/// </summary>
public class PopupDiplomacy : PopupGeneral
{
    public GameObject PrefabNationEntry;
    public GameObject PanelTarget;
    public Image TargetFlag;
    public Text TxtRelation;
    public GameObject PrefabAction;

    private List<GameObject> actions = new List<GameObject>();
    private Nation target;

    public void Show(Nation preselected)
    {
        int shown = 0;
        foreach (Nation nation in WorldController.Instance.Nations)
        {
            if (nation != Player.Instance.Controlling)
            {
                GameObject entry = Instantiate(this.PrefabNationEntry);
                // The name uses the nation's index in the world list, so the player's index is
                // skipped.
                entry.name = "Nation" + WorldController.Instance.Nations.IndexOf(nation);
                entry.transform.SetParent(this.PrefabNationEntry.transform.parent, false);
                // Five flags per row, 70 apart, with rows 50 apart; both terms read shown before
                // the increment. The eighth flag (shown = 7) goes to column 2, row 1, an offset of
                // (140, -50).
                entry.transform.localPosition = this.PrefabNationEntry.transform.localPosition + new Vector3(70 * (shown % 5), -50 * (shown++ / 5), 0);
                nation.ShowFlag(entry.transform.Find("Flag").GetComponent<Image>());
                Nation picked = nation;
                entry.GetComponent<Button>().onClick.AddListener(() => this.Select(picked));
                entry.SetActive(true);
            }
        }
        // A null preselection leaves the target panel hidden until a flag is clicked.
        this.Select(preselected);
    }

    private void Select(Nation target)
    {
        // Old buttons go first, and the list is cleared, so new buttons stack again from the top.
        foreach (GameObject action in this.actions)
        {
            Destroy(action);
        }
        this.actions.Clear();
        this.target = target;
        this.PanelTarget.SetActive(target != null);
        if (target == null)
        {
            return;
        }
        Nation player = Player.Instance.Controlling;
        WorldController world = WorldController.Instance;
        target.ShowFlag(this.TargetFlag);
        // The relation is rounded to a whole number, and a war between the two adds a marker.
        this.TxtRelation.text = "关系: " + RelationController.Instance.GetRelation(player, target).ToString("0") + (player.Diplomacy.HasActive<ContractWar>(player, target) ? " (战争中)" : string.Empty);
        foreach (ContractGeneral contract in player.Diplomacy.GetCurrentContracts_Internal())
        {
            // Wars are not offered for cancelling; the peace button below handles them.
            if (contract.Members.Contains(target) && !(contract is ContractWar))
            {
                this.AddAction("BtnCancel" + contract.GetType().Name, "取消: " + contract.ContractName, () => player.Diplomacy.Cancel(contract));
            }
        }
        // One send button per contract type whose prefab allows it, in this fixed order.
        foreach (GameObject prefab in new GameObject[] { world.PrefabContractAlliance, world.PrefabContractNonAggression, world.PrefabContractTradeEmbargo, world.PrefabContractWarning, world.PrefabContractGift, world.PrefabContractWar })
        {
            ContractGeneral contract = prefab.GetComponent<ContractGeneral>();
            if (contract.CanBeSent(player, target))
            {
                this.AddAction("BtnSend" + contract.GetType().Name, "发送: " + contract.ContractName, () => player.Diplomacy.Send(prefab, target));
            }
        }
        if (world.PrefabContractAlliance.GetComponent<ContractAlliance>().CanBeInvite(player, target))
        {
            // The invite sends the player's first active alliance, so the target joins that
            // existing alliance rather than a new one.
            this.AddAction("BtnInvite", "邀请加入我们的联盟", () => player.Diplomacy.Send(player.Diplomacy.GetActiveContracts<ContractAlliance>()[0].gameObject, target));
        }
        if (world.PrefabContractPeace.GetComponent<ContractGeneral>().CanBeSent(player, target))
        {
            this.AddAction("BtnPeace", "和平", () => { this.Close(); Can_Popups_Code.CreatePopupPeace(target); });
        }
    }

    /// <summary>
    /// A button under the picked nation; after its deed the nation is shown again.
    /// </summary>
    private void AddAction(string name, string caption, UnityAction deed)
    {
        GameObject action = Instantiate(this.PrefabAction);
        action.name = name;
        action.transform.SetParent(this.PrefabAction.transform.parent, false);
        // Each button goes 40 units below the one before, counted before it is added.
        action.transform.localPosition = this.PrefabAction.transform.localPosition + new Vector3(0, -40 * this.actions.Count, 0);
        action.transform.Find("Text").GetComponent<Text>().text = caption;
        // Rebuilding after the deed makes contracts just sent or cancelled change the buttons at
        // once.
        action.GetComponent<Button>().onClick.AddListener(() =>
        {
            deed();
            this.Select(this.target);
        });
        action.SetActive(true);
        this.actions.Add(action);
    }
}
