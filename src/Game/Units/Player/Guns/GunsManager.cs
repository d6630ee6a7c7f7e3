/*
 * Owns a character's guns, found as named child objects, maps each GunsList value to one of them,
 * and switches the active gun. Setting CurrentGun first throws the old gun out as a pooled physics
 * object pulled by its tag, then turns it off and turns the new one on. Equipping a picked-up gun,
 * a random box weapon, a gun by name or the starting gun all go through that setter. Awake must
 * find the guns before Start or any pickup calls GetGun.
 */
using UnityEngine;

using Calretro.Game.Guns;
using Calretro.Game.Units.Boxs;
using Calretro.Game.Unit;
using Calretro.Game.SaveDatas.Shop;
using Calretro.Game.Sound;
using Calretro.Game.Singleton;

namespace Calretro.Game.Units.Player.Guns
{
    public class GunsManager : MonoBehaviour
    {
        /// <summary>
        /// Gun equipped in Start when it isn't none and no gun is current yet.
        /// </summary>
        public GunsList firstActiveGunIndex;

        /// <summary>
        /// Offset from this transform at which a thrown gun spawns.
        /// </summary>
        public Vector2 gunThrowPosition = Vector2.zero;
        /// <summary>
        /// The absolute x gives the horizontal speed, and its sign is replaced from the facing; y
        /// gives the vertical speed. ThrowGun scales both by 6.
        /// </summary>
        public Vector2 gunThrowDirectionAndSpeed = Vector2.up;

        [Tooltip("prędkość rotatcji przy wyrzucaniu broni")]
        public float rotationSpeed = 1f;

        /// <summary>
        /// Flips both the throw direction and the spin sign.
        /// </summary>
        public bool isReverseThrow = false;


        #region Gun variable
        #region Old
        Gun gunHeavy;
        Gun gunUzi;
        Gun gunShoot;
        Gun gunRocket;
        Gun gunMini;
        Gun gunBlaster;
        Gun gunAssaultRifle;
        Gun gun3Way;
        #endregion Old
        #region new
        Gun gunSH_HotRifle;
        Gun gunSH_Flamethrower;
        Gun gunSH_Impulse;
        Gun gunSH_Laser;
        Gun gunSH_Vacuum;
        Gun gunSH_Banner;
        #endregion new
        #region new new
        Gun gunMortar;
        Gun gunSaw;
        Gun gunRepeater;
        #endregion
        #region laser
        Gun gunPlasma;
        #endregion
        #endregion Gun variable

        Calretro.Game.Anim.AnimMoveSprite spriteAnim;

        private Guy _guyParent;
        /// <summary>
        /// Resolved lazily from the TwoManager on the parent and then cached; if that lookup gives
        /// null, it is tried again on the next read.
        /// </summary>
        public Guy GuyParent
        {
            get
            {
                if (_guyParent == null)
                    _guyParent = transform.parent.GetComponent<TwoManager>().GuyParent;
                return _guyParent;
            }
        }

        /// <summary>
        /// Write-only way to equip a picked-up gun. If no matching gun is found, the pickup stays
        /// where it is. A pickup carrying FirstAddGun is not pushed back to the pool.
        /// </summary>
        public ThrowedGun GunTaken
        {
            set
            {
                Gun gun = GetGun(value.throwedGun);
                if (gun != null)
                {
                    CurrentGun = gun;

                    if (value.GetComponent<FirstAddGun>() == null)
                        PoolManager.Instance.Push(value.gameObject);

                    // The box reference travels with the gun, so ThrowGun can pass it to the next
                    // pickup it spawns.
                    gun.boxGun = value.boxGun;
                    TryShowBox(gun, value.boxGun);
                }
            }
        }

        private Gun _currentGun = null;
        public bool IsActiveGun { get { return CurrentGun != null; } }
        public string ActiveGunName
        {
            get { return CurrentGun != null ? CurrentGun.name : null; }
            set
            {
                // Looks up a direct child by name; an unknown name leaves the current gun
                // unchanged.
                Transform child = transform.Find(value);
                if (child != null)
                {
                    CurrentGun = child.GetComponent<Gun>();
                }
            }
        }
        public Gun CurrentGun
        {
            get { return _currentGun; }
            // The order matters: ThrowGun reads CurrentGun's tag and boxGun, so the old gun must
            // still be current when it is thrown. Assigning the current gun again throws a copy
            // and turns the gun off and on. Assigning null only throws the current gun away.
            set
            {
                if (_currentGun != null)
                {
                    ThrowGun(CurrentGun.tag);
                    _currentGun.TurnOff();
                    _currentGun = null;
                }
                _currentGun = value;
                if (_currentGun != null) _currentGun.TurnOn();
            }
        }

        /// <summary>
        /// Picks a random gun from the shop's active weapons, leaving out GB_mini and GB_turret. It
        /// also drops excludeGun, only when more than two candidates remain, and drops the current
        /// gun. For example, active ids {1,2,3} with current gun 2 leave {1,3}, and the random
        /// index chooses between them.
        /// </summary>
        public void OnRandomWeapon(BoxWeapon boxGun, Gun excludeGun)
        {
            var weaponIds = new System.Collections.Generic.LinkedList<int>(System.Linq.Enumerable.Where(ShopManager.instance.activeWeapons, g => g != (int)GunsList.GB_mini && g != (int)GunsList.GB_turret));
            // A single candidate is equipped directly, even when it is already the current gun.
            if (weaponIds.Count == 1)
            {
                CurrentGun = GetGun((GunsList)(weaponIds.First.Value));

                CurrentGun.boxGun = boxGun;
                TryShowBox(CurrentGun, boxGun);
            }
            else
            {
                if (excludeGun != null)
                {
                    var excludeIndex = Calretro.Game.SaveDatas.Shop.Xml.Gun.GunIndedByName(excludeGun.name);
                    // An index of zero or below from GunIndedByName skips the removal.
                    if (excludeIndex > 0)
                    {
                        if (weaponIds.Count > 2)
                            weaponIds.Remove(excludeIndex);
                    }
                }

                if (CurrentGun != null)
                {
                    var currentGunIndex = Calretro.Game.SaveDatas.Shop.Xml.Gun.GunIndedByName(CurrentGun.name);
                    if (currentGunIndex > 0)
                    {
                        weaponIds.Remove(currentGunIndex);
                    }
                }

                var index = Utils.RandomRange(0, weaponIds.Count - 1);
                int i = 0;
                // The list is walked to the chosen position; if no position matches, the current
                // gun stays unchanged.
                foreach (int weaponId in weaponIds)
                {
                    if (i == index)
                    {
                        CurrentGun = GetGun((GunsList)weaponId);

                        CurrentGun.boxGun = boxGun;
                        TryShowBox(CurrentGun, boxGun);
                        break;
                    }
                    i++;
                }
            }
        }

        public void OnDrawGizmosSelected()
        {
            Gizmos.color = Color.green;

            Vector2 dir = gunThrowDirectionAndSpeed;
            if (GuyParent != null)
            {
                float abs = Mathf.Abs(dir.x);
                // Uses the same facing rule as ThrowGun, but without the isReverseThrow flip.
                dir.x = GuyParent.Direction.x < 0 ? abs : -abs;
            }

            Gizmos.DrawRay(gunThrowPosition + (Vector2)transform.position, dir);
        }

        /// <summary>
        /// Forwards animation state to the AnimMoveSprite cached in TakAnimMove.
        /// </summary>
        public void OnAnimationAbsolutely(string name, int clipIndex, float time)
        {
            spriteAnim.SetAnimationClipAndTime(name, time, clipIndex);
        }

        public virtual void Awake()
        {
            Transform child = null;

            // Guns are looked up under this transform, but the owner Guy comes from the
            // grandparent, while GuyParent goes through the parent's TwoManager.
            Calretro.Game.Unit.IUnitRoot guyRoot = transform.parent.parent.GetComponent<Guy>();
            // Each named child with a Gun component gets the owner as its unitArms. A missing
            // child leaves its field null, and GetGun then returns null for that gun.
            child = transform.Find("heavy_gun");
            if (child != null)
            {
                gunHeavy = child.GetComponent<Gun>();
                if (gunHeavy != null) gunHeavy.unitArms = guyRoot;
            }
            child = transform.Find("uzi_gun");
            if (child != null)
            {
                gunUzi = child.GetComponent<Gun>();
                if (gunUzi != null) gunUzi.unitArms = guyRoot;
            }
            child = transform.Find("shoot_gun");
            if (child != null)
            {
                gunShoot = child.GetComponent<Gun>();
                if (gunShoot != null) gunShoot.unitArms = guyRoot;
            }
            child = transform.Find("rocket_gun");
            if (child != null)
            {
                gunRocket = child.GetComponent<Gun>();
                if (gunRocket != null) gunRocket.unitArms = guyRoot;
            }
            child = transform.Find("minigun_gun");
            if (child != null)
            {
                gunMini = child.GetComponent<Gun>();
                if (gunMini != null) gunMini.unitArms = guyRoot;
            }
            child = transform.Find("blaster_gun");
            if (child != null)
            {
                gunBlaster = child.GetComponent<Gun>();
                if (gunBlaster != null) gunBlaster.unitArms = guyRoot;
            }
            child = transform.Find("assaultrifle_gun");
            if (child != null)
            {
                gunAssaultRifle = child.GetComponent<Gun>();
                if (gunAssaultRifle != null) gunAssaultRifle.unitArms = guyRoot;
            }
            child = transform.Find("3way_gun");
            if (child != null)
            {
                gun3Way = child.GetComponent<Gun>();
                if (gun3Way != null) gun3Way.unitArms = guyRoot;
            }
            child = transform.Find("plasma_gun");
            if (child != null)
            {
                gunPlasma = child.GetComponent<Gun>();
                if (gunPlasma != null) gunPlasma.unitArms = guyRoot;
            }

            child = transform.Find("SH_hotrifle_gun");
            if (child != null)
            {
                gunSH_HotRifle = child.GetComponent<Gun>();
                if (gunSH_HotRifle != null) gunSH_HotRifle.unitArms = guyRoot;
            }
            child = transform.Find("SH_flamethrower_gun");
            if (child != null)
            {
                gunSH_Flamethrower = child.GetComponent<Gun>();
                if (gunSH_Flamethrower != null) gunSH_Flamethrower.unitArms = guyRoot;
            }
            child = transform.Find("SH_impulse_gun");
            if (child != null)
            {
                gunSH_Impulse = child.GetComponent<Gun>();
                if (gunSH_Impulse != null) gunSH_Impulse.unitArms = guyRoot;
            }
            child = transform.Find("SH_laser_gun");
            if (child != null)
            {
                gunSH_Laser = child.GetComponent<Gun>();
                if (gunSH_Laser != null) gunSH_Laser.unitArms = guyRoot;
            }
            child = transform.Find("SH_vacuum_gun");
            if (child != null)
            {
                gunSH_Vacuum = child.GetComponent<Gun>();
                if (gunSH_Vacuum != null) gunSH_Vacuum.unitArms = guyRoot;
            }
            child = transform.Find("SH_banner_gun");
            if (child != null)
            {
                gunSH_Banner = child.GetComponent<Gun>();
                if (gunSH_Banner != null) gunSH_Banner.unitArms = guyRoot;
            }

            child = transform.Find("mortar_gun");
            if (child != null)
            {
                gunMortar = child.GetComponent<Gun>();
                if (gunMortar != null) gunMortar.unitArms = guyRoot;
            }
            child = transform.Find("saw_gun");
            if (child != null)
            {
                gunSaw = child.GetComponent<Gun>();
                if (gunSaw != null) gunSaw.unitArms = guyRoot;
            }
            child = transform.Find("repeater_gun");
            if (child != null)
            {
                gunRepeater = child.GetComponent<Gun>();
                if (gunRepeater != null) gunRepeater.unitArms = guyRoot;
            }

            // Marks the sprite animator as default-idle and calls its Awake directly, so it is set
            // up here and not left to Unity's own call order.
            TakAnimMove();
        }

        public void Start()
        {
            // Skipped when a pickup or a name assignment has already set a gun before Start.
            if (firstActiveGunIndex != GunsList.none && CurrentGun == null)
                CurrentGun = GetGun(firstActiveGunIndex);
        }

        public void ThrowActiveGun()
        {
            CurrentGun = null;
        }

        public bool IsGunExist(ThrowedGun thGun)
        {
            return GetGun(thGun.throwedGun) != null;
        }

        protected virtual void TakAnimMove()
        {
            spriteAnim = transform.GetComponent<Calretro.Game.Anim.AnimMoveSprite>();
            spriteAnim.isDefoultIdle = true;
            spriteAnim.Awake();
        }

        protected virtual void ThrowGun(string tag)
        {
            // The pool is keyed by the gun's tag. If nothing comes back, no pickup is spawned, but
            // the setter still turns the old gun off.
            GameObject gun = PoolManager.Instance.Pull(tag, transform.position, Quaternion.identity);
            if (gun == null) return;

            var throwed = gun.GetComponent<ThrowedGun>();
            if (throwed != null)
            {
                throwed.boxGun = CurrentGun.boxGun;
            }
            Vector2 dir = gunThrowDirectionAndSpeed;
            float abs = Mathf.Abs(dir.x);
            // The gun is thrown away from the facing direction: facing left (x < 0) gives +|x|.
            // With gunThrowDirectionAndSpeed (1,2) while facing right, the velocity is (-6,12), or
            // (6,12) with isReverseThrow.
            dir.x = GuyParent.Direction.x < 0 ? abs : -abs;

            gun.transform.position = (Vector2)transform.position + gunThrowPosition;
            gun.transform.rotation = Quaternion.identity;
            Rigidbody2D rg = gun.GetComponent<Rigidbody2D>();
            gun.SetActive(true);
            if (rg != null)
            {
                if (isReverseThrow)
                {
                    dir.x *= -1;
                }
                rg.WakeUp();
                rg.velocity = dir * 6;
                // The spin sign follows the facing and flips with isReverseThrow; facing right
                // with rotationSpeed 1 gives 1000 degrees per second.
                rg.angularVelocity = 1000 * (GuyParent.Direction.x < 0 ? -1 : 1) * (isReverseThrow ? -1 : 1) * rotationSpeed;
            }
        }

        /// <summary>
        /// Opens the support box only when a box is attached and the owner has a multi container.
        /// </summary>
        protected virtual void TryShowBox(Gun gun, BoxWeapon box)
        {
            if (box != null && GuyParent.mgMultiContainer != null)
            {
                gun.OnSupportOpenBox();
            }
        }

        /// <summary>
        /// Any value without a case, including none and the GB_ entries, logs an error and returns
        /// null.
        /// </summary>
        protected virtual Gun GetGun(GunsList activGun)
        {
            switch (activGun)
            {
                case GunsList.heavy: return gunHeavy;
                case GunsList.mini: return gunMini;
                case GunsList.rocket: return gunRocket;
                case GunsList.shoot: return gunShoot;
                case GunsList.uzi: return gunUzi;
                case GunsList.blaster: return gunBlaster;
                case GunsList.assaultrifle: return gunAssaultRifle;
                case GunsList.threeway: return gun3Way;
                case GunsList.plasma: return gunPlasma;

                case GunsList.SH_hotrifle: return gunSH_HotRifle;
                case GunsList.SH_flamethrower: return gunSH_Flamethrower;
                case GunsList.SH_impulse: return gunSH_Impulse;
                case GunsList.SH_laser: return gunSH_Laser;
                case GunsList.SH_vacuum: return gunSH_Vacuum;
                case GunsList.SH_banner: return gunSH_Banner;

                case GunsList.mortar: return gunMortar;
                case GunsList.saw: return gunSaw;
                case GunsList.repeater: return gunRepeater;

                default:
                    Debug.LogError(string.Format("GunsManager: GetGun - i don't have instance of gun in gun list [ {0}:{1} ]", (int)activGun, activGun.ToString()));
                    return null;
            }
        }
    }
}
