using UnityEngine;

/// <summary>
/// One part of an AI nation's mind; AIMain runs each part once a round.
/// </summary>
public class AIAbstract : MonoBehaviour
{
	public Nation GetNation()
	{
		return base.GetComponent<Nation>();
	}

	public AIMain GetMainAI()
	{
		return base.GetComponent<AIMain>();
	}

	public virtual void Init()
	{
	}

	public virtual void DoNextRound()
	{
	}
}
