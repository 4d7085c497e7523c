/// <summary>
/// Marker aim; when present, AIResearch raises its money share to 0.5.
/// </summary>
public class AimHighTechState : GlobalAim
{
}
