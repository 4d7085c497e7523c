/*
 * Builds peace terms for the controlling player to send to Target. Show must run first: it sets
 * Target and counts the claim limit, then shows the war score. Update clamps both inputs every
 * frame and labels the send button with the war score that GetRequiredScore demands. Each send
 * button instantiates a ContractPeace from the world's prefab, fills it in, sends it through the
 * player's diplomacy, destroys the local object and closes.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopupPeace : PopupGeneral
{
	public InputField TakeResources;

	public InputField ClaimProvinces;

	public Text ClaimProvincesTxt;

	public Text WarscoreTxt;

	public Button BtnWhitePeace;

	public Button BtnAnnex;

	public Button BtnSendConditions;

	private Nation Target;

	private Text BtnSendConditionsTxt;

	/// <summary>
	/// Counted in Show; Update clamps the province claim to it.
	/// </summary>
	private int MaxClaimableProvinces;

	private void Awake()
	{
		BtnSendConditionsTxt = BtnSendConditions.transform.Find("Text").GetComponent<Text>();
	}

	public override void Update()
	{
		if (!string.IsNullOrEmpty(TakeResources.text))
		{
			int.TryParse(TakeResources.text, out int take);
			// Clamped to 0–100 percent. For example, 150 becomes 100, and text that does not parse
			// becomes 0.
			TakeResources.text = Mathf.Clamp(take, 0, 100).ToString("0");
		}
		if (!string.IsNullOrEmpty(ClaimProvinces.text))
		{
			int.TryParse(ClaimProvinces.text, out int claim);
			ClaimProvinces.text = Mathf.Clamp(claim, 0, MaxClaimableProvinces).ToString("0");
		}
		BtnSendConditionsTxt.text = "和平条件 (要求 " + GetRequiredScore().ToString("0") + "%)";
	}

	public void Show(Nation target)
	{
		Target = target;
		MaxClaimableProvinces = 0;
		// Only provinces that Target owns but the player controls count as claimable.
		foreach (Province province in WorldController.Instance.GetOwnedProvinces_Internal(Target))
		{
			if (province.ControlledBy == Player.Instance.Controlling)
			{
				MaxClaimableProvinces++;
			}
		}
		ClaimProvincesTxt.text = "索赔他们的省份 (" + MaxClaimableProvinces + " 最大.):";
		WarscoreTxt.text = "我们的战争得分: " + Player.Instance.Controlling.GetComponent<AIMain>().GetWarpoints(Target) + "%";
	}

	public void WhitePeace_Click()
	{
		ContractPeace contractPeace = CreatePeace();
		contractPeace.WhitePeace = true;
		Player.Instance.Controlling.Diplomacy.Send(contractPeace.gameObject, Target);
		Object.Destroy(contractPeace.gameObject);
		Close();
	}

	public void Annex_Click()
	{
		// Annexation needs a war score of at least 100.
		if (Player.Instance.Controlling.GetComponent<AIMain>().GetWarpoints(Target) >= 100)
		{
			ContractPeace contractPeace = CreatePeace();
			contractPeace.Annexation = true;
			Player.Instance.Controlling.Diplomacy.Send(contractPeace.gameObject, Target);
			Object.Destroy(contractPeace.gameObject);
			Close();
		}
		else
		{
			Can_Popups_Code.CreatePopupInfo("吞并", "你需要控制所有的省份，要求吞并.", false, new Nation[] { Target });
		}
	}

	public void Send_Click()
	{
		// The war score must reach the share that GetRequiredScore computes from the current
		// demands.
		if (Player.Instance.Controlling.GetComponent<AIMain>().GetWarpoints(Target) >= GetRequiredScore())
		{
			ContractPeace contractPeace = CreatePeace();
			if (!string.IsNullOrEmpty(ClaimProvinces.text))
			{
				contractPeace.ClaimedProvinces = int.Parse(ClaimProvinces.text);
			}
			else
			{
				contractPeace.ClaimedProvinces = 0;
			}
			if (!string.IsNullOrEmpty(TakeResources.text))
			{
				// Converts the percent to a fraction, so 30 becomes 0.3.
				contractPeace.TakeResourcesPercent = float.Parse(TakeResources.text) / 100f;
			}
			else
			{
				contractPeace.TakeResourcesPercent = 0f;
			}
			Player.Instance.Controlling.Diplomacy.Send(contractPeace.gameObject, Target);
			Object.Destroy(contractPeace.gameObject);
			Close();
		}
		else
		{
			Can_Popups_Code.CreatePopupInfo("和平条件", "你的战争分数必须至少是 " + GetRequiredScore() + "% 或更高.", false, new Nation[] { Target });
		}
	}

	public void BtnCancel_Click()
	{
		Close();
	}

	private ContractPeace CreatePeace()
	{
		return Object.Instantiate(WorldController.Instance.PrefabContractPeace).GetComponent<ContractPeace>();
	}

	/// <summary>
	/// Adds the claimed share of Target's owned provinces to the resource percent as a fraction,
	/// clamps the sum to 0..1 and truncates it to a whole percent. Example: claiming 2 of 8
	/// provinces (0.25) plus 30% gives 55. Claiming 5 of 8 plus 80% gives 1.425, which clamps to
	/// 100.
	/// </summary>
	private int GetRequiredScore()
	{
		float demandShare = 0f;
		if (!string.IsNullOrEmpty(ClaimProvinces.text))
		{
			demandShare += float.Parse(ClaimProvinces.text) / (float)WorldController.Instance.CountOwnedProvinces(Target);
		}
		if (!string.IsNullOrEmpty(TakeResources.text))
		{
			demandShare += float.Parse(TakeResources.text) / 100f;
		}
		demandShare = Mathf.Clamp01(demandShare);
		return (int)(demandShare * 100f);
	}
}
