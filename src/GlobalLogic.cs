/// <summary>
/// Static flags shared across scripts: Weapon and WeaponSwitching read pause state and whether
/// weapon changes are allowed.
/// </summary>
public static class GlobalLogic
{
    public static bool isPaused;
    public static bool canChangeWeapon;
}
