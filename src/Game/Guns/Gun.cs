/*
 * Base weapon component. It owns two side parts, found as children named left and right, and picks
 * which one fires from the holder's facing direction. Update fires the chosen part every
 * repeatTime seconds while the holder shoots or alwaysShoot is set, and FixedUpdate keeps only the
 * facing side visible. Awake sorts the inspector sounds into lists by type, and each play picks
 * one at random with a random pitch. TurnOn and TurnOff switch the object and play the catch or
 * throw sound, and SupportOpenBox notifies the attached box once per second while the gun is
 * active.
 */
using System.Collections;
using System.Collections.Generic;
using Calretro.Game.Units.Boxs;
using Calretro.Game.Units.Player.Guns;
using UnityEngine;
using Calretro.Game.Inputs.MusicSound;
using Calretro.Game.SaveDatas.Shop.Xml;
using Calretro.Game.Singleton;
using Calretro.Game.Sound;

namespace Calretro.Game.Guns
{
    public class Gun : MonoBehaviour
    {
        private BoxWeapon _boxGun;

        public BoxWeapon boxGun {
            get {
                return _boxGun;
            }

            set {
                _boxGun = value;
            }
        }

        public bool randomlyShoot;
        public bool rotateBullet;
        public bool alwaysShoot;
        public GameObject bullet;
        public GameObject bulletShell;
        public SoundUnitGun[] sounds;
        public float repeatTime = 0.5f;
        public static readonly string SIDE_LEFT = "left";
        public static readonly string SIDE_RIGH = "right";
        /// <summary>
        /// One list per SoundType, indexed by the enum's int value; the size 3 matches the three
        /// enum members.
        /// </summary>
        protected List<SoundUnitGun>[] unitSounds = new List<SoundUnitGun>[3];
        protected GunDirectionPart gunLeftSide;
        protected GunDirectionPart gunRightSide;
        protected AudioSource source;
        /// <summary>
        /// Time.time that must be passed before the next automatic shot; resetting it to 0 on
        /// enable makes the first shot immediate.
        /// </summary>
        protected float currentWaitTime;
        protected bool isActive;


        public virtual GunsList typeOfTag { 
            get { 
                return Calretro.Game.SaveDatas.Shop.Xml.Gun.GunFromTagName(this.gameObject.tag);
            } 
        }

        protected virtual GunDirectionPart directionPart {
            get { 
                // Prefers the right part if it is enabled and has shoot points, otherwise the
                // left. When the holder faces left (Direction.x < 0) the preference flips, and
                // with no holder the right-first rule applies.
                var result = (gunRightSide.enabled && gunRightSide.isShootsPointCount) ? gunRightSide : gunLeftSide; 
                if (unitArms != null) {
                    if (unitArms.Direction.x < 0) {
                        result = (gunLeftSide.enabled && gunLeftSide.isShootsPointCount) ? gunLeftSide : gunRightSide;
                    }
                }
                return result;
            }
        }

        public void OnSupportOpenBox()
        {
            StartCoroutine(SupportOpenBox());
        }

        public void OnShot()
        {
            DirectionPartShot(directionPart);
        }

        /// <summary>
        /// Names a child shoot point of the current side part to fire from instead of the normal
        /// pattern.
        /// </summary>
        public void OnShotCurrentPointName(string pointName)
        {
            directionPart.OnShootCurrentPointName(pointName, bullet, bulletShell, randomlyShoot, rotateBullet, this);
            PlaySound(SoundType.fire);
        }

        public void OnEnable()
        {
            currentWaitTime = 0;
        }

        public  Calretro.Game.Unit.IUnitRoot unitArms { get; set; }

        public Transform target { get; set; }

        public virtual void Awake()
        {
            gunLeftSide = transform.Find(SIDE_LEFT).GetComponent<GunDirectionPart>();
            gunRightSide = transform.Find(SIDE_RIGH).GetComponent<GunDirectionPart>();
            source = GetComponent<AudioSource>();
            unitSounds[(int)SoundType.fire] = new List<SoundUnitGun>();
            unitSounds[(int)SoundType.catchGun] = new List<SoundUnitGun>();
            unitSounds[(int)SoundType.throwGun] = new List<SoundUnitGun>();
    
            foreach(var gunSound in sounds) {
                unitSounds[(int)gunSound.type].Add(gunSound);
            }
        }

        [System.Serializable]
        public class SoundUnitGun : AudioUnit {
            
            public SoundType type;
        }

        public enum SoundType {
            fire,
            catchGun,
            throwGun,
        }

        public virtual void Start()
        {
            // Both sides start hidden; Direction shows one of them once a holder is set.
            gunLeftSide.Visible = false;
            gunRightSide.Visible = false;
        }

        public virtual void Update()
        {
            // && binds tighter than ||, so alwaysShoot fires even when no holder is assigned.
            if (alwaysShoot || unitArms != null && unitArms.isShoots)   {
                if (Time.time > currentWaitTime) {
                    // Example: with repeatTime 0.5, a shot at Time.time 10 blocks further shots
                    // until time passes 10.5.
                    currentWaitTime = Time.time + repeatTime;
                    DirectionPartShot(directionPart);
                }
            }
        }

        public virtual void FixedUpdate()
        {
            Direction();
        }

        public void TurnOn()
        {
            isActive = true;
            gameObject.SetActive(true);
            // Direction is applied at once so the correct side is visible before the next
            // FixedUpdate.
            Direction();
            PlaySound(SoundType.catchGun);
        }

        public void TurnOff()
        {
            isActive = false;
            PlaySound(SoundType.throwGun);
            gameObject.SetActive(false);
            // Clearing the box ends the SupportOpenBox loop at its next check, as does isActive
            // being false.
            boxGun = null;
        }

        protected virtual void Direction()
        {
            if (unitArms == null) {
                return;
            }

            // A facing of zero or to the right shows the right side.
            if (unitArms.Direction.x < 0) {
                gunLeftSide.Visible = true;
                gunRightSide.Visible = false;
            } else {
                gunLeftSide.Visible = false;
                gunRightSide.Visible = true;
            }
        }

        protected virtual void DirectionPartShot(GunDirectionPart currenDirectionPart)
        {
            currenDirectionPart.Shoot(bullet, bulletShell, randomlyShoot, rotateBullet, this);
            PlaySound(SoundType.fire);
        }

        protected virtual void PlaySound(SoundType soundType) {
            var soundsUnit = unitSounds[(int)soundType];
            if (soundsUnit.Count > 0) {
                // An empty list for the type plays nothing; otherwise the pitch is drawn between
                // the entry's pinchMin and pinchMax, and the volume comes from the shared
                // Preferency volumeFX.
                var soundUnit = soundsUnit[Utils.RandomRange(0, soundsUnit.Count - 1)];
                source.pitch = Utils.RandomRange(soundUnit.pinchMin, soundUnit.pinchMax);
                source.PlayOneShot(soundUnit.clip, SingleDontDestroy<Preferency>.instance.volumeFX);
            }
        }

        protected virtual void PlaySoundStop() {
            if (source != null) {
                source.Stop();
            }
        }

        /// <summary>
        /// Started by OnSupportOpenBox; it calls OnStillBeOpen about once per second until the gun
        /// is turned off or loses its box.
        /// </summary>
        protected virtual IEnumerator SupportOpenBox()
        {
            while(isActive && boxGun != null) {
                boxGun.OnStillBeOpen();
                yield return new WaitForSeconds(1);
            }
        }
    }
}
