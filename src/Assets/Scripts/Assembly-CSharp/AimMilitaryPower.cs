/// <summary>
/// Marker aim; when present, the production and research AIs favour military spending.
/// </summary>
public class AimMilitaryPower : GlobalAim
{
}
