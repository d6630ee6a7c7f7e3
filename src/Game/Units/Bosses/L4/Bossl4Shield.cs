/*
 * Switches between two child shield units, "left" and "right", so that only the one on the facing
 * side is active, and gives the kill-player flag to both. Start finds both children and hides
 * them, and the next direction set shows one side. A direction x below zero shows left; anything
 * else, zero included, shows right.
 */
using UnityEngine;

namespace Calretro.Game.Units.Bosses.L4
{
    /// <summary>
    /// Hendle 2 on ShieldUnit and turn IsActive = true on direction x they -1 "left" or x =+1 "right"
    /// </summary>
    public class Bossl4Shield : MonoBehaviour
    {
        private Bossl4ShieldUnit shieldLeft;
        private Bossl4ShieldUnit shieldRight;
        private Vector2 _direction;


        public bool isKillPlayer
        {
            // Both units get the flag, so it still holds after the visible side changes.
            set
            {
                shieldLeft.isKillPlayer = value;
                shieldRight.isKillPlayer = value;
            }
        }
        public Vector2 direction
        {
            set
            {
                _direction = value;
                SetActiveShieldDirection();
            }
        }
        public bool isActive
        {
            // True when either side is visible. Setting it true applies the stored direction again
            // rather than showing both sides.
            get
            {
                return shieldLeft.gameObject.activeSelf || shieldRight.gameObject.activeSelf;
            }
            set
            {
                if (value == false)
                {
                    shieldLeft.gameObject.SetActive(false);
                    shieldRight.gameObject.SetActive(false);
                }
                else
                {
                    SetActiveShieldDirection();
                }
            }
        }

        #region MonoBehaviour
        public void Start()
        {
            var o = transform.Find("left");
            if (o != null)
            {
                shieldLeft = o.GetComponent<Bossl4ShieldUnit>();
            }
            o = transform.Find("right");
            if (o != null) 
            {
                shieldRight = o.GetComponent<Bossl4ShieldUnit>();
            }

            // Both children are required here, and both stay hidden until a direction is set.
            shieldLeft.gameObject.SetActive(false);
            shieldRight.gameObject.SetActive(false);
        }
        #endregion

        protected void SetActiveShieldDirection()
        {
            if (_direction.x < 0f)
            {
                if (shieldLeft != null)
                {
                    shieldLeft.gameObject.SetActive(true);
                }
                if (shieldRight != null)
                {
                    shieldRight.gameObject.SetActive(false);
                }
            }
            else
            {
                if (shieldLeft != null)
                {
                    shieldLeft.gameObject.SetActive(false);
                }
                if (shieldRight != null)
                {
                    shieldRight.gameObject.SetActive(true);
                }
            }
        }
    }
}
