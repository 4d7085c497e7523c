/// <summary>
/// Empty GlobalAim subclass with no data or behaviour of its own.
/// </summary>
public class AimWorldPolice : GlobalAim
{
}
