/*
 * Asks the player to accept or refuse a diplomatic contract request. The popup shows the involved
 * nations' flags and closes itself once the request has been processed. Accepting can also add the
 * sender and the contract name to the player's auto-accept list.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PopupContractRequest : PopupGeneral
{
    public Text Title;
    public Text Content;
    public Button BtnAccept;
    public Button BtnDecline;
    public Toggle ToggleAutoAccept;
    public Image Icon;
    public GameObject IconList;

    public GameObject PanelAutoAccept;

    protected DiplomaticMessage request;


    public override void Update ( )
    {
        // Checked every frame, so the popup also closes when the request has been processed
        // without either button being clicked.
        if ( request.AlreadyProcessed )
        {
            Close ( );
        }
    }

    public virtual void Show(DiplomaticMessage request, params Nation[] nations)
    {
        this.request = request;

        Title.text = request.RelatedContract.ContractName;
        Content.text = "他们给我们提供了一份外交合同: " + request.RelatedContract.ContractName;

        PanelAutoAccept.SetActive ( request.RelatedContract.PlayerAutoAcceptable );

        // For peace contracts, the conditions are appended to the text. Refusing is disabled when
        // the player's warpoints against the sender equal -100 or the player controls no
        // provinces.
        if ( request.RelatedContract as ContractPeace != null )
        {
            ContractPeace contractPeace = (ContractPeace)request.RelatedContract;
            Content.text += " 与下列条件:\n" + contractPeace.GetConditions();
            Content.text += ".";

            int warpoints = Player.Instance.Controlling.GetComponent<AIMain>().GetWarpoints(request.Sender);
            bool claims = WorldController.Instance.GetControlledProvinces_Internal(Player.Instance.Controlling).Count > 0;

            if (warpoints == -100 || !claims)
            {
                BtnDecline.interactable = false;
            }
        }

        // IconList is reassigned to the Icon's parent, so cloned icons sit beside the hidden
        // template.
        IconList = Icon.transform.parent.gameObject;
        CreateIcons ( nations );
    }

    private void CreateIcons(Nation[] nations)
    {
        Icon.gameObject.SetActive ( false );
        if ( nations != null )
        {
            foreach ( Nation nation in nations )
            {
                GameObject newIcon = Instantiate ( Icon.gameObject );
                newIcon.SetActive ( true );
                newIcon.transform.SetParent ( IconList.transform );
                newIcon.transform.localPosition = Vector3.zero;
                newIcon.transform.localScale = Vector3.one;
                newIcon.GetComponent<Image> ( ).sprite = nation.Flag;
                // Nations without a real flag have their sprite tinted with the nation color; real
                // flags are shown untinted.
                if ( !nation.HasRealFlag )
                {
                    newIcon.GetComponent<Image> ( ).color = nation.NationColor;
                }
                else
                {
                    newIcon.GetComponent<Image> ( ).color = Color.white;
                }
            }
        }
    }

    public void Accept_Click ( )
    {
        Player.Instance.Controlling.Diplomacy.Accept ( request );
        WorldController.Instance.UpdateCurrentMapmode ( Player.Instance.Controlling );
        // Auto-accept is recorded only if its panel was shown, which requires a contract marked
        // PlayerAutoAcceptable, and the toggle is on.
        if ( PanelAutoAccept.activeSelf && ToggleAutoAccept.isOn )
        {
            Player.Instance.AddContractToAutoAccept ( request.Sender, request.RelatedContract.ContractName );
        }
        Panel_Requests.Instance.ClearObsolete();
        Close ( );
    }

    public void Decline_Click ( )
    {
        Player.Instance.Controlling.Diplomacy.Refuse ( request );
        Close ( );
    }
}
