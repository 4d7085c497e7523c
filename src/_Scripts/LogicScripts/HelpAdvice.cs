/// <summary>
/// A tip or tutorial text; Hide is set when the player chose not to see it again.
/// </summary>
public class HelpAdvice
{
	public string Title;
	public string Text;
	public bool Hide;
}
