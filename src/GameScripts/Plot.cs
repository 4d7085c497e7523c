/// <summary>
/// Whether a province lies on land or at sea.
/// </summary>
public enum Plot
{
    Land,
    Sea
}
