/// <summary>
/// The tutorials and tips shown to the player after the rounds, while Active.
/// </summary>
public class PlayerTutorials
{
	public bool Active;

	public void ShowTips()
	{
		throw new System.NotImplementedException("Messages and tips (PlayerTutorials.ShowTips)");
	}

	public void ShowTutorials()
	{
		throw new System.NotImplementedException("Messages and tips (PlayerTutorials.ShowTutorials)");
	}
}
