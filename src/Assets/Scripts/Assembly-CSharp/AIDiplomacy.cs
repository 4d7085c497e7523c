using UnityEngine;

public class AIDiplomacy : AIAbstract
{
	public void CheckIncomingContracts()
	{
		throw new System.NotImplementedException("Diplomacy (AIDiplomacy.CheckIncomingContracts)");
	}

	public void ClearSendQueueFromNulls()
	{
		throw new System.NotImplementedException("Diplomacy (AIDiplomacy.ClearSendQueueFromNulls)");
	}
}
