/*
 * Runs the two side turrets through a state machine. It waits for OnActiveGun and then shows both
 * turrets. Once one turret runs out of energy, it waits for the other to do the same and drops a
 * fallOutGun at that last turret's position plus its offset. It then stays in StDestroy for good,
 * which is what isDestroy reports.
 */
namespace Calretro.Game.Units.Bosses.L7.Guns
{
    using UnityEngine;
    using System.Collections.Generic;
    using Calretro.Game.Units.Enemys;
    using Calretro.Game.State;

    public class BossL7Turrents : MonoBehaviour
    {
        public GameObject fallOutGun;
        /// <summary>
        /// Offsets from each turret's position to the spot where its dropped item spawns.
        /// </summary>
        public Vector2 fallOutLeft;
        public Vector2 fallOutRight;

        private EnemyShootRotate gunTurrentLeft;
        private EnemyShootRotate gunTurrentRight;
        private States states;
        private bool msgActiveGun;

        public bool isDestroy
        {
            get
            {
                return states == StDestroy;
            }
        }

        public void OnDrawGizmos()
        {
            Gizmos.color = Color.red;
            // Draws red spheres of radius 0.1 at each turret's position plus its offset, the same
            // points where the throw states spawn fallOutGun.
            Gizmos.DrawSphere((Vector2)transform.Find("turrLeft/turretL").position + fallOutLeft, 0.1f);
            Gizmos.DrawSphere((Vector2)transform.Find("turrRight/turretR").position + fallOutRight, 0.1f);
        }

        public void OnActiveGun()
        {
            msgActiveGun = true;
        }

        public void Start()
        {
            gunTurrentLeft = transform.Find("turrLeft/turretL").GetComponent<EnemyShootRotate>();
            gunTurrentRight = transform.Find("turrRight/turretR").GetComponent<EnemyShootRotate>();
            states = new States(StIdle, true);
        }
        public void Update()
        {
            if (states)
            {
                states.Update();
            }
        }

        private IEnumerator<bool> StIdle()
        {
            while (true)
            {
                if (msgActiveGun)
                {
                    states.SetState(StOpenGuns);
                    msgActiveGun = false;
                    break;
                }
                yield return true;
            }
            
        }

        private IEnumerator<bool> StOpenGuns()
        {
            gunTurrentLeft.transform.parent.gameObject.SetActive(true);
            gunTurrentRight.transform.parent.gameObject.SetActive(true);

            while (true)
            {
                // The left turret is checked first, so if both lose energy in the same frame the
                // flow goes through StThrowTurrentRight.
                if (!gunTurrentLeft.IsEnergy)
                {
                    states.SetState(StThrowTurrentRight);
                    break;
                }
                if (!gunTurrentRight.IsEnergy)
                {
                    states.SetState(StThrowTurrentLeft);
                    break;
                }
                yield return true;
            }
        }

        private IEnumerator<bool> StThrowTurrentLeft()
        {
            do {
                yield return true;
            } while (gunTurrentLeft.IsEnergy);
            // Adding the two Vector2 values and widening to Vector3 places the item at z 0. For
            // example, a turret at (3, 1) with offset (0, -0.5) spawns the item at (3, 0.5).
            Vector3 positionFallOut = fallOutLeft + (Vector2)gunTurrentLeft.transform.position;
            Instantiate(fallOutGun, positionFallOut, Quaternion.identity);

            states.SetState(StDestroy);
        }

        private IEnumerator<bool> StThrowTurrentRight()
        {
            do
            {
                yield return true;
            } while (gunTurrentRight.IsEnergy);
            Vector3 positionFallOut = fallOutRight + (Vector2)gunTurrentRight.transform.position;
            Instantiate(fallOutGun, positionFallOut, Quaternion.identity);

            states.SetState(StDestroy);
        }

        /// <summary>
        /// Final state that yields forever, which keeps isDestroy true.
        /// </summary>
        private IEnumerator<bool> StDestroy()
        {
            while (true)
            {
                yield return true;
            }
        }
    }
}
