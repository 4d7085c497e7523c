/// <summary>
/// Marker aim; when present, the production and research AIs shift spending toward the economy.
/// </summary>
public class AimEconomyPower : GlobalAim
{
}
