/// <summary>
/// Empty GlobalAim subclass; only its type distinguishes it from other aims.
/// </summary>
public class AimAlliedState : GlobalAim
{
}
