/*
 * Translates between the different ways a gun is identified: save-file names (the GUN_NAME_*
 * strings or the GunsList enum names), integer ids 1..20, and tag strings that resolve to GunsList
 * values. MakeNewGun(string) stores the name in enum form through GunTransformName and takes the
 * id from GunIndedByName, which accepts either spelling. MakeNewGun(int) goes the other way
 * through GunNameById. Each lookup falls back on unknown input: id 0 from a name, null from an id,
 * the name unchanged from the transform, and GData.none from a tag. Only name is serialized; Id is
 * XmlIgnore, so a Gun read back from XML keeps Id 0 unless it is rebuilt through MakeNewGun.
 */
using System.Xml.Serialization;
using UnityEngine;

using GData = Calretro.Game.Units.Player.Guns.GunsList;

namespace Calretro.Game.SaveDatas.Shop.Xml
{
    /// <summary>
    /// Gun class use in Xml Serialize  
    /// </summary>
    public class Gun
	{
		/// <summary>
		/// Alternate spellings accepted on input. GunTransformName rewrites each one to its enum
		/// name, and GunIndedByName accepts both forms.
		/// </summary>
		public static readonly string GUN_NAME_HEAVY = "heavy_gun";
		public static readonly string GUN_NAME_MINIGUN = "minigun_gun";
		public static readonly string GUN_NAME_ROCKET = "rocket_gun";
		public static readonly string GUN_NAME_SHOOT = "shoot_gun";
		public static readonly string GUN_NAME_UZI = "uzi_gun";
		public static readonly string GUN_NAME_BLASTER = "blaster_gun";
		public static readonly string GUN_NAME_ASSAULTRIFLE = "assaultrifle_gun";
		public static readonly string GUN_NAME_THREEWAY = "3way_gun";
		public static readonly string GUN_NAME_PLASMA = "plasma_gun";
		public static readonly string GUN_NAME_SH_LASER = "SH_laser_gun";
		public static readonly string GUN_NAME_SH_VACUUM = "SH_vacuum_gun";
		public static readonly string GUN_NAME_SH_BANNER = "SH_banner_gun";
		public static readonly string GUN_NAME_SH_HOTRIFLE = "SH_hotrifle_gun";
		public static readonly string GUN_NAME_SH_FLAMETHROWER = "SH_flamethrower_gun";
		public static readonly string GUN_NAME_SH_IMPULSE = "SH_impulse_gun";
		public static readonly string GUN_NAME_MORTAR = "mortar_gun";
		public static readonly string GUN_NAME_SAW = "saw_gun";
		public static readonly string GUN_NAME_REPEATER = "repeater_gun";
		public static readonly string GUN_NAME_GBMINI = "G_BIG_mini";
		public static readonly string GUN_NAME_GBTURRET = "G_BIG_turret";

		/// <summary>
		/// Tag strings are read only by GunFromTagName. None of them equals a GUN_NAME_* value, so
		/// passing a tag to GunIndedByName returns 0.
		/// </summary>
		public static readonly string TAG_HEAVY = "g_heavy_gun";
		public static readonly string TAG_MINIGUN = "g_mini_gun";
		public static readonly string TAG_ROCKET = "g_rocket_gun";
		public static readonly string TAG_SHOOT = "g_shoot_gun";
		public static readonly string TAG_UZI = "g_uzi_gun";
		public static readonly string TAG_BLASTER = "g_blaster_gun";
		public static readonly string TAG_ASSAULTRIFLE = "g_assaultrifle_gun";
		public static readonly string TAG_THREEWAY = "g_3way_gun";
		public static readonly string TAG_PLASMA = "g_plasma_gun";
		public static readonly string TAG_SH_LASER = "gSH_laser_gun";
		public static readonly string TAG_SH_VACUUM = "gSH_vacuum_gun";
		public static readonly string TAG_SH_BANNER = "gSH_banner_gun";
		public static readonly string TAG_SH_HOTRIFLE = "gSH_hotrifle_gun";
		public static readonly string TAG_SH_FLAMETHROWER = "gSH_flamethrower";
		public static readonly string TAG_SH_IMPULSE = "gSH_impulse_gun";
		public static readonly string TAG_MORTAR = "g_mortar_gun";
		public static readonly string TAG_SAW = "g_saw_gun";
		public static readonly string TAG_REPEATER = "g_repeater_gun";
		public static readonly string TAG_GBMINI = "gGB_mini";
		public static readonly string TAG_GBTURRET = "gGB_turret";
        /// <summary>
        /// Name of the gun. 
        /// </summary>
        [XmlAttribute("name")]
        public string name;
        /// <summary>
        /// Id of the gun name.
        /// </summary>
        [XmlIgnore]
        public int Id { private set; get; }
        /// <summary>
        /// Make new gun instance and sets everything right. 
        /// </summary>
        /// <param name="name">Name of the gun.</param>
        /// <returns>Returns gun instance.</returns>
        public static Gun MakeNewGun(string name)
        {
            // The stored name is the enum form, but the id is computed from the raw argument. Both
            // come out the same because GunIndedByName accepts either spelling. For example,
            // "minigun_gun" gives name "mini" and Id 3, while an unrecognized name is kept as is
            // with Id 0.
            return new Gun() {name = GunTransformName(name), Id = GunIndedByName(name)};
        }
        /// <summary>
        /// New instance of the gun from a gun id. 
        /// </summary>
        /// <param name="id">Id of the gun name.</param>
        /// <returns>Returns Gun instance.</returns>
        public static Gun MakeNewGun(int id)
        {
            // The id is kept even when GunNameById returns null, so MakeNewGun(0) yields a Gun
            // with a null name and Id 0.
            return new Gun() {name = GunNameById(id), Id = id};
        }
        /// <summary>
        /// Takes an index of the gun from the name of the gun.
        /// </summary>
        /// <param name="name">Name of the gun.</param>
        /// <returns>Returns gun id value.</returns>
        public static int GunIndedByName(string name)
        {
            // Null or empty input returns 0, which is also the result for any unrecognized name,
            // so callers treat only values above 0 as real guns.
            if (name == null || name.Length < 1) {
                return 0;
            }
            // The ids do not follow the order of the checks. Each of 1..20 belongs to exactly one
            // gun, and GunNameById holds the inverse table, so renumbering one side without the
            // other breaks the round trip from name to id to name.
            if (name == GData.heavy.ToString() || name == GUN_NAME_HEAVY) {
                return 1;
            }
            if (name == GData.mini.ToString() || name == GUN_NAME_MINIGUN) {
                return 3;
            }
            if (name == GData.rocket.ToString() || name == GUN_NAME_ROCKET) {
                return 5;
            }
            if (name == GData.shoot.ToString() || name == GUN_NAME_SHOOT) {
                return 6;
            }
            if (name == GData.uzi.ToString() || name == GUN_NAME_UZI) {
                return 7;
            }
            if (name == GData.blaster.ToString() || name == GUN_NAME_BLASTER) {
                return 8;
            }
            if (name == GData.assaultrifle.ToString() || name == GUN_NAME_ASSAULTRIFLE) {
                return 10;
            }
            if (name == GData.threeway.ToString() || name == GUN_NAME_THREEWAY) {
                return 12;
            }
            if (name == GData.plasma.ToString() || name == GUN_NAME_PLASMA) {
                return 17;
            }
            if (name == GData.SH_hotrifle.ToString() || name == GUN_NAME_SH_HOTRIFLE) {
                return 9;
            }
            if (name == GData.SH_flamethrower.ToString() || name == GUN_NAME_SH_FLAMETHROWER) {
                return 11;
            }
            if (name == GData.SH_impulse.ToString() || name == GUN_NAME_SH_IMPULSE) {
                return 19;
            }
            if (name == GData.SH_laser.ToString() || name == GUN_NAME_SH_LASER) {
                return 2;
            }
            if (name == GData.SH_vacuum.ToString() || name == GUN_NAME_SH_VACUUM) {
                return 18;
            }
            if (name == GData.SH_banner.ToString() || name == GUN_NAME_SH_BANNER) {
                return 20;
            }
            if (name == GData.mortar.ToString() || name == GUN_NAME_MORTAR) {
                return 4;
            }
            if (name == GData.saw.ToString() || name == GUN_NAME_SAW) {
                return 13;
            }
            if (name == GData.repeater.ToString() || name == GUN_NAME_REPEATER) {
                return 16;
            }
            if (name == GData.GB_mini.ToString() || name == GUN_NAME_GBMINI) {
                return 14;
            }
            if (name == GData.GB_turret.ToString() || name == GUN_NAME_GBTURRET) {
                return 15;
            }

            return 0;
        }
        /// <summary>
        /// Takes a string representation of the gun from the gun id.
        /// </summary>
        /// <param name="id">Id of the gun name.</param>
        /// <returns>Returns gun name.</returns>
        public static string GunNameById(int id)
        {
            // This is the inverse of GunIndedByName and always returns the enum form of the name.
            // For example, id 3 gives "mini", never "minigun_gun".
            if (id == 1) return GData.heavy.ToString();
            if (id == 3) return GData.mini.ToString();
            if (id == 5) return GData.rocket.ToString();
			if (id == 6) return GData.shoot.ToString();
			if (id == 7) return GData.uzi.ToString();
			if (id == 8) return GData.blaster.ToString();
			if (id == 10) return GData.assaultrifle.ToString();
			if (id == 12) return GData.threeway.ToString();
			if (id == 17) return GData.plasma.ToString();
			if (id == 9) return GData.SH_hotrifle.ToString();
			if (id == 11) return GData.SH_flamethrower.ToString();
			if (id == 19) return GData.SH_impulse.ToString();
			if (id == 2) return GData.SH_laser.ToString();
			if (id == 18) return GData.SH_vacuum.ToString();
			if (id == 20) return GData.SH_banner.ToString();
			if (id == 4) return GData.mortar.ToString();
			if (id == 13) return GData.saw.ToString();
			if (id == 16) return GData.repeater.ToString();
			if (id == 14) return GData.GB_mini.ToString();
			if (id == 15) return GData.GB_turret.ToString();
			
			// Returns null for 0, for negative ids and for ids above 20.
			return null;
        }
        /// <summary>
        /// Tranasform names of the gun if it not in syncronize with the game regular names.
        /// </summary>
        /// <param name="name">Name of the gun.</param>
        /// <returns>Returns valid name.</returns>
         public static string GunTransformName(string name)
        {
            // Only the GUN_NAME_* strings are rewritten. Enum-form names and unknown strings fall
            // through unchanged, so applying the transform twice gives the same result as applying
            // it once.
            if (name == GUN_NAME_HEAVY) return GData.heavy.ToString();
            if (name == GUN_NAME_MINIGUN) return GData.mini.ToString();
            if (name == GUN_NAME_ROCKET) return GData.rocket.ToString();
            if (name == GUN_NAME_SHOOT) return GData.shoot.ToString();
            if (name == GUN_NAME_UZI) return GData.uzi.ToString();
            if (name == GUN_NAME_BLASTER) return GData.blaster.ToString();
			if (name == GUN_NAME_ASSAULTRIFLE) return GData.assaultrifle.ToString();
			if (name == GUN_NAME_THREEWAY) return GData.threeway.ToString();
			if (name == GUN_NAME_PLASMA) return GData.plasma.ToString();
			if (name == GUN_NAME_SH_HOTRIFLE) return GData.SH_hotrifle.ToString();
			if (name == GUN_NAME_SH_FLAMETHROWER) return GData.SH_flamethrower.ToString();
			if (name == GUN_NAME_SH_IMPULSE) return GData.SH_impulse.ToString();
			if (name == GUN_NAME_SH_LASER) return GData.SH_laser.ToString();
			if (name == GUN_NAME_SH_VACUUM) return GData.SH_vacuum.ToString();
			if (name == GUN_NAME_SH_BANNER) return GData.SH_banner.ToString();
			if (name == GUN_NAME_MORTAR) return GData.mortar.ToString();
			if (name == GUN_NAME_SAW) return GData.saw.ToString();
			if (name == GUN_NAME_REPEATER) return GData.repeater.ToString();
			if (name == GUN_NAME_GBMINI) return GData.GB_mini.ToString();
			if (name == GUN_NAME_GBTURRET) return GData.GB_turret.ToString();

            return name;
        }
        /// <summary>
        /// Maps a tag string to its GunsList value by exact, case-sensitive comparison, so a tag
        /// must match the TAG_* constant character for character. A null or unmatched tag gives
        /// GData.none.
        /// </summary>
        public static GData GunFromTagName(string name)
        {
            if (name == TAG_HEAVY) return GData.heavy;
            if (name == TAG_MINIGUN) return GData.mini;
            if (name == TAG_ROCKET) return GData.rocket;
            if (name == TAG_SHOOT) return GData.shoot;
            if (name == TAG_UZI) return GData.uzi;
            if (name == TAG_BLASTER) return GData.blaster;
			if (name == TAG_ASSAULTRIFLE) return GData.assaultrifle;
			if (name == TAG_THREEWAY) return GData.threeway;
			if (name == TAG_PLASMA) return GData.plasma;
			if (name == TAG_SH_HOTRIFLE) return GData.SH_hotrifle;
			if (name == TAG_SH_FLAMETHROWER) return GData.SH_flamethrower;
			if (name == TAG_SH_IMPULSE) return GData.SH_impulse;
			if (name == TAG_SH_LASER) return GData.SH_laser;
			if (name == TAG_SH_VACUUM) return GData.SH_vacuum;
			if (name == TAG_SH_BANNER) return GData.SH_banner;
			if (name == TAG_MORTAR) return GData.mortar;
			if (name == TAG_SAW) return GData.saw;
			if (name == TAG_REPEATER) return GData.repeater;
			if (name == TAG_GBMINI) return GData.GB_mini;
			if (name == TAG_GBTURRET) return GData.GB_turret;

            return GData.none;
        }
    }
}
