/*
 * Builds the diplomacy part of the scene in code. First it makes one prefab per contract type with
 * its name, deniability, auto-acceptance and relation change. Then it builds the diplomacy popup
 * and the requests panel with their template entries.
 */
using UnityEngine;
using UnityEngine.UI;

public partial class MainScene
{
    /// <summary>
    /// The contract prefabs, the diplomacy popup and the requests panel.
    /// </summary>
    partial void BuildDiplomacy()
    {
        // A contract that cannot be denied takes effect on sending in NationDiplomacy.Send, so war
        // and embargo apply their negative relation change at once.
        this.World.PrefabContractWar = this.MakeContract<ContractWar>("战争", true, false, -50);
        this.World.PrefabContractAlliance = this.MakeContract<ContractAlliance>("联盟", false, true, 20);
        this.World.PrefabContractTradeEmbargo = this.MakeContract<ContractTradeEmbargo>("贸易禁运", true, false, -20);
        this.World.PrefabContractNonAggression = this.MakeContract<ContractNonAggression>("互不侵犯条约", false, true, 10);
        this.World.PrefabContractWarning = this.MakeContract<ContractWarning>("警告", false, false, -10);
        this.World.PrefabContractGift = this.MakeContract<ContractGift>("礼物", false, true, 15);
        // Only the gift gets a Share; it is set on the prefab so each copy that Send makes starts
        // with 0.1.
        this.World.PrefabContractGift.GetComponent<ContractGift>().Share = 0.1f;
        this.World.PrefabContractPeace = this.MakeContract<ContractPeace>("和平条约", false, false, 10);

        PopupDiplomacy diplomacy = this.PopupDiplomacy.GetComponent<PopupDiplomacy>();
        Transform root = this.PopupDiplomacy.transform;
        MakeText("Title", root, 0, 330, "外交");
        MakeText("CaptionNations", root, -300, 290, "选择一个国家:");
        Transform nations = MakeUI("NationList", root, -300, 150, 360, 240).transform;
        // The entry and action templates are kept in PopupDiplomacy's fields; the entry template
        // sits at (-140, 100) within the nation list and is 60 by 40.
        diplomacy.PrefabNationEntry = MakeTemplate("NationEntry", nations, typeof(Image), typeof(Button));
        diplomacy.PrefabNationEntry.transform.localPosition = new Vector3(-140, 100, 0);
        diplomacy.PrefabNationEntry.GetComponent<RectTransform>().sizeDelta = new Vector2(60, 40);
        MakeImage("Flag", diplomacy.PrefabNationEntry.transform, 0, 0, 50, 30);
        diplomacy.PanelTarget = MakeUI("PanelTarget", root, 250, 0, 400, 600);
        diplomacy.TargetFlag = MakeImage("TargetFlag", diplomacy.PanelTarget.transform, 0, 270, 60, 40);
        diplomacy.TxtRelation = MakeText("TxtRelation", diplomacy.PanelTarget.transform, 0, 220, string.Empty);
        diplomacy.PrefabAction = MakeTemplate("Action", diplomacy.PanelTarget.transform, typeof(Image), typeof(Button));
        diplomacy.PrefabAction.transform.localPosition = new Vector3(0, 170, 0);
        MakeText("Text", diplomacy.PrefabAction.transform, 0, 0, string.Empty);
        MakeButton("BtnClose", root, 500, -300, "关闭", diplomacy.Close, 100);

        Panel_Requests requests = this.PanelRequests.GetComponent<Panel_Requests>();
        MakeText("Title", this.PanelRequests.transform, 0, 130, "请求", 100);
        // The request template carries RequestEntry, so a click calls Entry_Click, which passes
        // the entry's LinkedMessage to Can_Popups_Code.CreatePopupRequest.
        requests.PrefabEntry = MakeTemplate("RequestEntry", this.PanelRequests.transform, typeof(Image), typeof(Button), typeof(RequestEntry)).GetComponent<RequestEntry>();
        requests.PrefabEntry.transform.localPosition = new Vector3(0, 90, 0);
        requests.PrefabEntry.GetComponent<RectTransform>().sizeDelta = new Vector2(100, 30);
        MakeImage("Flag", requests.PrefabEntry.transform, -30, 0, 36, 24);
        MakeText("Text", requests.PrefabEntry.transform, 20, 0, string.Empty, 60);
        requests.PrefabEntry.GetComponent<Button>().onClick.AddListener(requests.PrefabEntry.Entry_Click);
    }

    private GameObject MakeContract<T>(string contractName, bool notDeniable, bool playerAutoAcceptable, float relationChange) where T : ContractGeneral
    {
        // The contract node is created under Prefabs, not ContainerContracts, so Send treats it as
        // a template and sends a copy rather than an invitation.
        T contract = MakeNode(typeof(T).Name, this.Prefabs, typeof(T)).GetComponent<T>();
        contract.ContractName = contractName;
        contract.NotDeniable = notDeniable;
        contract.PlayerAutoAcceptable = playerAutoAcceptable;
        // RelationChange is added when the contract is accepted; a positive value also makes
        // cancelling cost 10 relation points per member.
        contract.RelationChange = relationChange;
        return contract.gameObject;
    }
}
