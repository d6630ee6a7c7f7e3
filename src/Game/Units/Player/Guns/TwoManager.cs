/*
 * Coordinates a Guy's three gun slots: two ordinary managers and one super-gun manager, all found
 * by child name in Awake. Picking up a super gun drops both ordinary guns. An ordinary gun drops
 * the super gun and fills the first empty slot; when both slots are full, it replaces slot 1 or
 * slot 2 in turn, as tracked by addToOne. Each slot change also sets the Guy's hold property.
 * Holding the throw control drops one gun per press: the super gun first, then slot 2, then slot
 * 1.
 */
using Calretro.Game.Units.Boxs;
using Calretro.Game.Units.Player.Property;
using System.Collections;
using UnityEngine;

namespace Calretro.Game.Units.Player.Guns
{
    public class TwoManager : MonoBehaviour
    {
        private GunsManager gunManager1;
        private GunsManager gunManager2;
        private SuperGunManager superGunManager;

        /// <summary>
        /// Resolved lazily from the direct parent and cached once found.
        /// </summary>
        public Guy GuyParent
        {
            get
            {
                if (_guyParent == null)
                {
                    _guyParent = transform.parent.GetComponent<Guy>();
                }
                return _guyParent;
            }
        }
        private Guy _guyParent;

        public ThrowedGun TakeNewGun
        {
            set
            {
                // IsGunExist on the super manager decides which family the gun belongs to. A super
                // gun makes both ordinary slots throw their guns, switches to the super-gun hold
                // and clears addToOne.
                if (superGunManager.IsGunExist(value))
                {
                    gunManager1.ThrowActiveGun();
                    gunManager2.ThrowActiveGun();
                    GuyParent.Properties.SelectProperty = Property.PlayerProperty.HOLD_NAME_SUPER_GUN;
                    superGunManager.GunTaken = value;

                    addToOne = false;
                }
                else
                {
                    if (!gunManager1.IsActiveGun)
                    {
                        superGunManager.ThrowActiveGun();
                        GuyParent.Properties.SelectProperty = Property.PlayerProperty.HOLD_NAME_GUN;
                        gunManager1.GunTaken = value;

                        addToOne = true;
                    }
                    else if (!gunManager2.IsActiveGun)
                    {
                        superGunManager.ThrowActiveGun();
                        GuyParent.Properties.SelectProperty = Property.PlayerProperty.HOLD_NAME_GUN_SECOND;
                        gunManager2.GunTaken = value;

                        addToOne = true;
                    }
                    else
                    {
                        // Both slots full: with addToOne true, the gun replaces slot 1 and the
                        // flag flips to false, so the next pickup replaces slot 2 and flips it
                        // back. The hold property is left unchanged here.
                        if (addToOne)
                        {
                            superGunManager.ThrowActiveGun();

                            addToOne = false;
                            gunManager1.GunTaken = value;
                        }
                        else
                        {
                            superGunManager.ThrowActiveGun();

                            addToOne = true;
                            gunManager2.GunTaken = value;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Counts occupied slots, from 0 to 3.
        /// </summary>
        public int anyActiveCount
        {
            get
            {
                int r = gunManager1.IsActiveGun ? 1 : 0;
                r += gunManager2.IsActiveGun ? 1 : 0;
                r += superGunManager.IsActiveGun ? 1 : 0;
                return r;
            }
        }

        /// <summary>
        /// Each name setter equips by name, selects the matching hold property and sets addToOne
        /// the same way a pickup into that slot would.
        /// </summary>
        public string ActiveGunNameA
        {
            get
            {
                return gunManager1.ActiveGunName;
            }
            set
            {
                gunManager1.ActiveGunName = value;
                GuyParent.Properties.SelectProperty = Property.PlayerProperty.HOLD_NAME_GUN;

                addToOne = true;
            }
        }
        public string ActiveGunNameB
        {
            get
            {
                return gunManager2.ActiveGunName;
            }
            set
            {
                gunManager2.ActiveGunName = value;
                GuyParent.Properties.SelectProperty = Property.PlayerProperty.HOLD_NAME_GUN_SECOND;

                addToOne = true;
            }
        }
        public string ActiveGunNameBig
        {
            get
            {
                return superGunManager.ActiveGunName;
            }
            set
            {
                superGunManager.ActiveGunName = value;
                GuyParent.Properties.SelectProperty = Property.PlayerProperty.HOLD_NAME_SUPER_GUN;

                addToOne = false;
            }
        }

        /// <summary>
        /// isThrowNow stays true from a successful throw until the throw control is released;
        /// isTryThrowGun keeps Update from starting a second TryThrowGun while one is running.
        /// </summary>
        public bool isThrowNow { get; private set; }
        private bool isTryThrowGun;

        /// <summary>
        /// Chooses which full slot the next gun replaces: true means slot 1, false means slot 2.
        /// </summary>
        private bool addToOne = true;

        /// <summary>
        /// Uses the same slot choice as TakeNewGun, but the gun is drawn at random from the box,
        /// and the other slot's current gun is passed to the chosen manager.
        /// </summary>
        public void OnRandomWeapon(BoxWeapon boxGun)
        {
            if (!gunManager1.IsActiveGun)
            {
                superGunManager.ThrowActiveGun();
                GuyParent.Properties.SelectProperty = Property.PlayerProperty.HOLD_NAME_GUN;
                gunManager1.OnRandomWeapon(boxGun, gunManager2.CurrentGun);

                addToOne = true;
            }
            else if (!gunManager2.IsActiveGun)
            {
                superGunManager.ThrowActiveGun();
                GuyParent.Properties.SelectProperty = Property.PlayerProperty.HOLD_NAME_GUN_SECOND;
                gunManager2.OnRandomWeapon(boxGun, gunManager1.CurrentGun);

                addToOne = true;
            }
            else
            {
                if (addToOne)
                {
                    superGunManager.ThrowActiveGun();

                    addToOne = false;
                    gunManager1.OnRandomWeapon(boxGun, gunManager2.CurrentGun);
                }
                else
                {
                    superGunManager.ThrowActiveGun();

                    addToOne = true;
                    gunManager2.OnRandomWeapon(boxGun, gunManager1.CurrentGun);
                }
            }
        }

        /// <summary>
        /// Drops whatever is held, slot 2 before slot 1 before the super gun, and leaves the Guy
        /// holding nothing; addToOne is not touched.
        /// </summary>
        public void OnThrowAll()
        {
            if (gunManager2.IsActiveGun)
            {
                gunManager2.ThrowActiveGun();
            }
            if (gunManager1.IsActiveGun)
            {
                gunManager1.ThrowActiveGun();
            }
            if (superGunManager.IsActiveGun)
            {
                superGunManager.ThrowActiveGun();
            }

            GuyParent.Properties.SelectProperty = Property.PlayerProperty.HOLD_NAME_NOTHING;
        }

        public void Awake()
        {
            // The children "guns 1", "guns 2" and "big_guns" must exist with these components, or
            // Awake throws.
            gunManager1 = transform.Find("guns 1").GetComponent<GunsManager>();
            gunManager2 = transform.Find("guns 2").GetComponent<GunsManager>();
            superGunManager = transform.Find("big_guns").GetComponent<SuperGunManager>();
        }

        public void Update()
        {
            if (GuyParent.IsControlThrow)
            {
                if (!isTryThrowGun)
                {
                    StartCoroutine(TryThrowGun());
                }
            }
        }

        /// <summary>
        /// Forwards the Guy's current animation clip name, index and time to all three managers
        /// alike.
        /// </summary>
        public void SetAnim(Guy player)
        {
            gunManager1.OnAnimationAbsolutely(player.mgAnims.CurrentClipName, player.mgAnims.CurrentClipIndex, player.mgAnims.CurrentClipTime);
            gunManager2.OnAnimationAbsolutely(player.mgAnims.CurrentClipName, player.mgAnims.CurrentClipIndex, player.mgAnims.CurrentClipTime);
            superGunManager.OnAnimationAbsolutely(player.mgAnims.CurrentClipName, player.mgAnims.CurrentClipIndex, player.mgAnims.CurrentClipTime);
        }

        private IEnumerator TryThrowGun()
        {
            isTryThrowGun = true;

            // Only one gun is dropped per press: the super gun first, else slot 2 (the Guy then
            // holds slot 1), else slot 1.
            if (superGunManager.IsActiveGun)
            {
                GuyParent.Properties.SelectProperty = Property.PlayerProperty.HOLD_NAME_NOTHING;
                superGunManager.ThrowActiveGun();

                isThrowNow = true;
            }
            else if (gunManager2.IsActiveGun)
            {
                GuyParent.Properties.SelectProperty = Property.PlayerProperty.HOLD_NAME_GUN;
                gunManager2.ThrowActiveGun();

                isThrowNow = true;
            }
            else if (gunManager1.IsActiveGun)
            {
                GuyParent.Properties.SelectProperty = Property.PlayerProperty.HOLD_NAME_NOTHING;
                gunManager1.ThrowActiveGun();

                isThrowNow = true;
            }

            // Runs at least once, then polls every 0.1 s until the throw control is released, so
            // holding the button does not throw further guns.
            do
            {
                yield return new WaitForSeconds(0.1f);
            } while (GuyParent.IsControlThrow);

            isTryThrowGun = false;
            isThrowNow = false;
        }
    }
}
