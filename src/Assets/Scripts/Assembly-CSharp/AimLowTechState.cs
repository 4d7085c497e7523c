/// <summary>
/// Marker aim; when present, AIResearch lowers its money share to 0.15.
/// </summary>
public class AimLowTechState : GlobalAim
{
}
