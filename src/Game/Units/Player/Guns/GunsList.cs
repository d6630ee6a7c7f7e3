namespace Calretro.Game.Units.Player.Guns
{
    /// <summary>
    /// The guns; the values are the gun ids of the saved data (SaveDatas.Shop.Xml.Gun).
    /// </summary>
    public enum GunsList
    {
        /// <summary>
        /// GB_mini and GB_turret are left out of random picks, and GetGun has no case for them, so
        /// requesting them logs an error.
        /// </summary>
        none = 0, heavy = 1, SH_laser = 2, mini = 3, mortar = 4, rocket = 5, shoot = 6, uzi = 7, blaster = 8, SH_hotrifle = 9,
        assaultrifle = 10, SH_flamethrower = 11, threeway = 12, saw = 13, GB_mini = 14, GB_turret = 15, repeater = 16,
        plasma = 17, SH_vacuum = 18, SH_impulse = 19, SH_banner = 20
    }
}
