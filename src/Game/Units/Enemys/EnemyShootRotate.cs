/*
 * Extends the shooting enemy with an arm that tracks the player inside a cone of shootAngle
 * degrees on either side of its facing. Each SeeGuy frame turns the body, then eases the arm
 * toward the player or clamps it at the nearer cone edge. A shot fires only once the timer has run
 * out while the player is on the facing side. Unless the enemy is two-sided, Idle also waits until
 * the player is in front.
 */
using System.Collections.Generic;
using UnityEngine;

using Calretro.Game.State;
using Calretro.Game.Units.Player;

namespace Calretro.Game.Units.Enemys
{
    public class EnemyShootRotate : EnemyShoot
    {
        /// <summary>
        /// Half-width of the aim cone in degrees.
        /// </summary>
        [Range(0, 90)]
        public float shootAngle = 40;
        /// <summary>
        /// Lerp rate per second. Lerp's t is deltaTime times this value, so at 15 and 60 fps the
        /// arm closes a quarter of the remaining gap each frame.
        /// </summary>
        public float speedAngle = 15;

        //angle limits above this script when look to the left or right
        //the up / down its already rotating and then the rotate here is idle

        public override void OnDrawGizmos()
        {
            base.OnDrawGizmos();

            Transform arm = transform.Find("arm");
            Vector3 dir = this.Direction;
            // Cone edges: the facing rotated by minus and plus shootAngle about z, on top of the
            // unit's rotation.
            Quaternion axisMax = Quaternion.AngleAxis(-shootAngle, Vector3.forward) * transform.rotation;
            Quaternion axisMin = Quaternion.AngleAxis(shootAngle, Vector3.forward) * transform.rotation;

            Gizmos.color = Color.magenta;
            Gizmos.DrawRay(arm.position, axisMax * dir);
            Gizmos.DrawRay(arm.position, axisMin * dir);
        }

        protected virtual bool ReverseArmToGuy(Transform guy)
        {
            if (guy == null)
                return false;

            Vector2 positionGuy = guy.position;
            Vector2 dir = positionGuy - (Vector2)Arm.position;
            
            // True when the player lies on the side the facing points to; only then does the arm
            // move and the method return true.
            bool inBehind = Vector3.Dot(Direction, dir) > 0;
            if (inBehind)
            {
                float angle = Vector2.Angle(tform.rotation * Direction, dir);
                Quaternion playerDirection = Quaternion.FromToRotation(Direction, dir);

                // Inside the cone the arm targets the rotation from the facing to the player. It
                // eases there when its current aim already points the same general way (a positive
                // dot) and snaps when it points away.
                if (angle < shootAngle)
                {
                    Vector2 rotateDir = playerDirection * Direction;
                    Vector2 armDir = Arm.rotation * Direction;

                    if (Vector2.Dot(armDir, rotateDir) > 0)
                    {
                        Arm.rotation = Quaternion.Lerp(Arm.rotation, playerDirection, Time.deltaTime * speedAngle);
                    }
                    else
                    {
                        Arm.rotation = playerDirection;
                    }
                }
                else
                {
                    // Outside the cone the arm eases toward whichever edge is angularly closer to
                    // the player. Example: with shootAngle 40 and the player 60 degrees off the
                    // facing, it settles on the 40-degree edge on that side.
                    Quaternion axisMax = Quaternion.AngleAxis(-shootAngle, Vector3.forward) * tform.rotation;
                    Quaternion axisMin = Quaternion.AngleAxis(shootAngle, Vector3.forward) * tform.rotation;

                    Vector3 maxDir = axisMax * Direction;
                    Vector3 minDir = axisMin * Direction;

                    if (Vector3.Angle(dir, maxDir) < Vector3.Angle(dir, minDir))
                    {
                        Arm.rotation = Quaternion.Lerp(Arm.rotation, axisMax, Time.deltaTime * speedAngle);
                    }
                    else
                        Arm.rotation = Quaternion.Lerp(Arm.rotation, axisMin, Time.deltaTime * speedAngle);
                }
                
                return true;
            }
            
            return false;
        }

        protected override IEnumerator<bool> StateIdle()
        {
            currentShotTime = firstWaitTimeShot;
            firstWaitTimeShot = 0;
            
            while (true)
            {
                if (guyOnDetectionArea)
                {
                    // isGuyFron comes from the base; a one-sided enemy stays idle here until the
                    // player is in front.
                    if (twoSides || isGuyFron)
                    {
                        state.SetStorage("guy", guyOnDetectionArea);
                        state.SetState(StateSeeGuy);
                        break;
                    }
                }

                yield return true;
            }
        }

        protected override IEnumerator<bool> StateSeeGuy()
        {
            var tGuy = state.GetStorageAndClean("guy") as Transform;
            Guy guy = tGuy != null ? tGuy.GetComponent<Guy>() : null;

            if (tGuy == null || guy == null)
            {
                state.SetState(StateWaitForGuy);
                yield break;
            }
            
            while (true)
            {
                TurnToGuy(tGuy);

                if (guy.isDie)
                {
                    state.SetState(StateWaitForGuy);
                    break;
                }

                // The timer always counts down, so once it has expired a shot fires on the first
                // frame the player is on the facing side.
                currentShotTime -= Time.deltaTime;
                
                // ReverseArmToGuy is the left operand, so it runs every frame and keeps the arm
                // tracking even before the timer expires.
                if (ReverseArmToGuy(tGuy) && currentShotTime < 0) //if the guy is in behind of the enemy start shoot mode
                {
                    if (!dontShot)
                    {
                        state.SetStorage("tGuy", tGuy);
                        state.SetState(StateShoot);
                        break;
                    }
                    
                    currentShotTime = ResetShootTime;
                }
                
                yield return true;
            }
        }
    }
}
