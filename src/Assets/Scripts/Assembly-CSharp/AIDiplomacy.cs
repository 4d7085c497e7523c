/*
 * Each round the AI first cancels contracts it has come to dislike, then looks at every other
 * nation: at war it may offer peace, otherwise the first sendable wish for that nation joins a
 * queue that persists between rounds. Only one queued wish is sent per round. Incoming offers are
 * handled separately by CheckIncomingContracts, with the same acceptance rules that WantsToCancel
 * reuses for running alliances and pacts. The strength guesses and war points come from AIMain on
 * this nation and on the other side.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The AI's diplomacy: it answers the offers it gets by relation, aims and strength, offers peace in its wars and sends
/// its other wishes one a round from its send queue (a contract prefab, or its running alliance for an invitation).
/// </summary>
public class AIDiplomacy : AIAbstract
{
	/// <summary>
	/// Pairs of contract object and receiver. The object is either a prefab or, for an invitation,
	/// the running alliance itself; a pair is queued at most once.
	/// </summary>
	private List<KeyValuePair<GameObject, Nation>> sendQueue = new List<KeyValuePair<GameObject, Nation>>();

	public override void DoNextRound()
	{
		Nation nation = base.GetNation();
		// Loops over a copy, so cancelling can change the current contracts without disturbing the
		// loop.
		foreach (ContractGeneral contract in new List<ContractGeneral>(nation.Diplomacy.GetCurrentContracts_Internal()))
		{
			if (this.WantsToCancel(contract))
			{
				nation.Diplomacy.Cancel(contract);
			}
		}
		foreach (Nation other in WorldController.Instance.Nations)
		{
			if (other == nation)
			{
				continue;
			}
			if (nation.Diplomacy.HasActive<ContractWar>(nation, other))
			{
				// A nation at war gets no other wish this round.
				this.OfferPeace(other);
				continue;
			}
			// GetWishes adds in a fixed order (war, non-aggression, alliance, gift, embargo,
			// warning), so the earliest sendable one wins.
			GameObject wish = this.GetWishes(other).Find(w => this.CanSend(w, other));
			if (wish != null && !this.sendQueue.Exists(entry => entry.Key == wish && entry.Value == other))
			{
				this.sendQueue.Add(new KeyValuePair<GameObject, Nation>(wish, other));
			}
		}
		// Entries are taken from the front; those whose receiver is gone or that can no longer be
		// sent are dropped until one succeeds.
		while (this.sendQueue.Count > 0)
		{
			KeyValuePair<GameObject, Nation> entry = this.sendQueue[0];
			this.sendQueue.RemoveAt(0);
			// Checked again because relations, contracts or the nation list may have changed since
			// the entry was queued.
			if (WorldController.Instance.Nations.Contains(entry.Value) && this.CanSend(entry.Key, entry.Value))
			{
				nation.Diplomacy.Send(entry.Key, entry.Value);
				// Stops after one send, so each round sends at most one contract.
				break;
			}
		}
	}

	public void CheckIncomingContracts()
	{
		Nation nation = base.GetNation();
		// Loops over a copy, so the loop is not disturbed if Accept or Refuse change the incoming
		// list.
		foreach (DiplomaticMessage message in new List<DiplomaticMessage>(nation.Diplomacy.IncomingMessages))
		{
			if (message.AlreadyProcessed)
			{
				continue;
			}
			// Non-deniable contracts and plain notices are only marked as processed, never
			// answered.
			if ((message.IsOffer || message.IsInvitation) && !message.RelatedContract.NotDeniable)
			{
				if (this.WantsToAccept(message))
				{
					nation.Diplomacy.Accept(message);
				}
				else
				{
					nation.Diplomacy.Refuse(message);
				}
			}
			else
			{
				message.AlreadyProcessed = true;
			}
		}
	}

	public void ClearSendQueueFromNulls()
	{
		this.sendQueue.RemoveAll(entry => entry.Key == null || entry.Value == null);
	}

	private bool WantsToAccept(DiplomaticMessage message)
	{
		Nation nation = base.GetNation();
		Nation sender = message.Sender;
		float relation = RelationController.Instance.GetRelation(nation, sender);
		bool weaker = base.GetMainAI().GuessArmyOrgAlliance(nation) < base.GetMainAI().GuessArmyOrgAlliance(sender);
		bool conquer = this.HasAim<LocalAimConquer>(sender);
		if (message.RelatedContract is ContractPeace)
		{
			int ours = base.GetMainAI().GetWarpoints(sender);
			int theirs = sender.GetComponent<AIMain>().GetWarpoints(nation);
			// Accepts peace once the sender's war points against us reach the required score and
			// we are behind, or tied without a conquer aim. For example, ours 30, theirs 40 and
			// required 35 gives acceptance.
			return theirs >= ((ContractPeace)message.RelatedContract).GetRequiredScore(nation) && (ours < theirs || (ours == theirs && !conquer));
		}
		if (message.RelatedContract is ContractAlliance)
		{
			// The base threshold of 50 drops by 25 with an allied-state aim and by 25 when weaker,
			// so with both it falls to 0.
			float needed = 50f - (nation.HasGlobalAim<AimAlliedState>() ? 25f : 0f) - (weaker ? 25f : 0f);
			return !conquer && !nation.HasGlobalAim<AimNeutralState>() && relation >= needed;
		}
		if (message.RelatedContract is ContractNonAggression)
		{
			return !conquer && (relation >= 0f || weaker || this.HasAim<LocalAimDefendAgainst>(sender));
		}
		if (message.RelatedContract is ContractWarning)
		{
			return weaker;
		}
		// Gifts are always taken; any other contract kind is refused.
		return message.RelatedContract is ContractGift;
	}

	/// <summary>
	/// What the AI would like to send to a nation it is not at war with, by its aims, the relation and the strength.
	/// </summary>
	private List<GameObject> GetWishes(Nation other)
	{
		Nation nation = base.GetNation();
		WorldController world = WorldController.Instance;
		float relation = RelationController.Instance.GetRelation(nation, other);
		bool stronger = base.GetMainAI().GuessArmyOrgAlliance(nation) > base.GetMainAI().GuessArmyOrgAlliance(other);
		List<GameObject> wishes = new List<GameObject>();
		// A warning this nation did not start blocks new wars.
		bool warned = nation.Diplomacy.GetActiveContracts<ContractWarning>().Exists(warning => warning.Initiator != nation);
		// At most one war at a time, and only against a weaker conquer target.
		if (this.HasAim<LocalAimConquer>(other) && stronger && !warned && nation.Diplomacy.CountActiveContracts<ContractWar>() == 0)
		{
			wishes.Add(world.PrefabContractWar);
		}
		if (this.HasAim<LocalAimDefendAgainst>(other))
		{
			wishes.Add(world.PrefabContractNonAggression);
		}
		if (relation >= 50f && !nation.HasGlobalAim<AimNeutralState>())
		{
			// A nation already in an alliance invites others into it instead of founding a new
			// one.
			wishes.Add(nation.Diplomacy.CountActiveContracts<ContractAlliance>() > 0 ? nation.Diplomacy.GetActiveContracts<ContractAlliance>()[0].gameObject : world.PrefabContractAlliance);
		}
		if (this.HasAim<LocalAimImproveRelation>(other) && relation < 50f)
		{
			wishes.Add(world.PrefabContractGift);
		}
		if (relation <= -50f)
		{
			wishes.Add(world.PrefabContractTradeEmbargo);
		}
		if (nation.HasGlobalAim<AimWorldPolice>() && other.Diplomacy.Aggressiveness > 0f && stronger)
		{
			wishes.Add(world.PrefabContractWarning);
		}
		return wishes;
	}

	/// <summary>
	/// A running alliance or non-aggression pact that the AI would now refuse from one of the other members, or a trade
	/// embargo of its own that it would no longer send.
	/// </summary>
	private bool WantsToCancel(ContractGeneral contract)
	{
		Nation nation = base.GetNation();
		if (contract is ContractAlliance || contract is ContractNonAggression)
		{
			// Wraps the contract in a made-up message so the acceptance rules decide; a relation
			// that has dropped below the alliance threshold ends the alliance.
			return contract.Members.Exists(member => member != nation && !this.WantsToAccept(new DiplomaticMessage { Sender = member, RelatedContract = contract }));
		}
		return contract is ContractTradeEmbargo && contract.Initiator == nation && contract.Members.Exists(member => member != nation && !this.GetWishes(member).Contains(WorldController.Instance.PrefabContractTradeEmbargo));
	}

	private bool CanSend(GameObject contract, Nation receiver)
	{
		// An object under the contracts container is a running alliance, so this is an invitation,
		// which needs our membership.
		if (contract.transform.parent == WorldController.Instance.ContainerContracts.transform)
		{
			return contract.GetComponent<ContractAlliance>().Members.Contains(base.GetNation()) && contract.GetComponent<ContractAlliance>().CanBeInvite(base.GetNation(), receiver);
		}
		return contract.GetComponent<ContractGeneral>().CanBeSent(base.GetNation(), receiver);
	}

	/// <summary>
	/// Annexation when all the enemy's land is held, the held provinces when half of it is, a white peace when losing.
	/// </summary>
	private void OfferPeace(Nation enemy)
	{
		Nation nation = base.GetNation();
		int ours = base.GetMainAI().GetWarpoints(enemy);
		int theirs = enemy.GetComponent<AIMain>().GetWarpoints(nation);
		// Does nothing when both sides have under 50 points and the enemy leads by less than 25.
		// For example, ours 20 and theirs 40 sends nothing, while ours 20 and theirs 50 sends a
		// white peace.
		if ((ours < 50 && theirs < ours + 25) || !WorldController.Instance.PrefabContractPeace.GetComponent<ContractGeneral>().CanBeSent(nation, enemy))
		{
			return;
		}
		// Works on an instance so the prefab's fields stay unchanged.
		ContractPeace peace = Object.Instantiate(WorldController.Instance.PrefabContractPeace).GetComponent<ContractPeace>();
		peace.Annexation = ours >= 100;
		// Integer division: 60 points against an enemy owning 10 provinces claims 6.
		peace.ClaimedProvinces = ours >= 50 ? ours * WorldController.Instance.CountOwnedProvinces(enemy) / 100 : 0;
		peace.WhitePeace = ours < 50;
		nation.Diplomacy.Send(peace.gameObject, enemy);
		Object.Destroy(peace.gameObject);
	}

	private bool HasAim<T>(Nation target) where T : LocalAim
	{
		foreach (T aim in base.GetComponents<T>())
		{
			// Aims are components on this object; obsolete ones don't count.
			if (aim.TargetNation == target && !aim.IsObsolete())
			{
				return true;
			}
		}
		return false;
	}
}
