/*
 * Moves a Rigidbody2D by hand inside a rectangle fixed around its start position. Speed and
 * direction change smoothly at random, and the body bends back when it nears an edge. The one
 * state, StRandomMove, steps once per FixedUpdate and only writes offsetMove. FixedUpdate then
 * adds that offset to the body's position, tilts the body by its horizontal step and clears the
 * offset. Start records firstPosition, which both the zone and the play-mode gizmo use.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Calretro.Game.State;

namespace Calretro.Game.Units
{
    /// <summary>
    /// Its enemy based on fish from sonic klasik games it moves in sector and if something hit it it will change direction
    /// </summary>
    public class MoveZoneRandom : MonoBehaviour
    {
        #region CONSTANS STATIC

        /// <summary>
        /// These two rotations bound a random turn of up to 45 degrees either way, applied after an
        /// edge bounce.
        /// </summary>
        static readonly Quaternion ROT_LEFT = Quaternion.Euler(0f, 0f, -45f);
        static readonly Quaternion ROT_RIGHT = Quaternion.Euler(0f, 0f, 45f);
        /// <summary>
        /// How far inside each zone edge the bounce begins.
        /// </summary>
        static readonly float RANDOM_MOVE_BORDER = 0.8f;

        #endregion VARIABLES STATIC
        #region MEMBERS VARIABLES

        public float speedMin;
        public float speedMax;
        public float agnleMin;
        public float angleMax;
        public float angleMoveMax = 10f;
        public float currentSpeedTimeMin;
        [Tooltip("czas po którym wylosuje nową prędkość")]
        public float currentSpeedTimeMax;
        public float currentAngleTimeMin;
        public float currentAngleTimeMax;
        /// <summary>
        /// czas po jakim zmieni na nowa predkosc
        /// </summary>
        [Tooltip("czas po jakim zmieni na nowa predkosc")]
        public float changeSpeed;
        [Tooltip("predkosc zmiany kierunku")]
        public float changeAngle;
        /// <summary>
        /// czas ruchu min i max
        /// </summary>
        [Tooltip("czas ruchu min i max")]
        public float timeMoveMin;
        public float timeMoveMax;
        public Rect area;

        Rigidbody2D rb;
        Transform tm;

        States states;
        Vector2 firstPosition;
        Vector2 offsetMove;
        Vector2 lastPosition;
        /// <summary>
        /// SmoothDamp's velocity for the tilt; it must persist between frames.
        /// </summary>
        float currentAngleMove;

        float speedRandomTime { get { return Utils.RandomRange(currentSpeedTimeMin, currentSpeedTimeMax) + Time.time; } }
        float speedRandomValue { get { return Utils.RandomRange(speedMin, speedMax); } }

        float angleRandomTime { get { return Utils.RandomRange(currentAngleTimeMin, currentAngleTimeMax) + Time.time; } }
        /// <summary>
        /// Draws a magnitude between agnleMin and angleMax, then a signed angle within plus or
        /// minus that magnitude, so the actual turn can be smaller than agnleMin.
        /// </summary>
        Quaternion angleRandomValue { get { var angle = Mathf.Abs(Utils.RandomRange(agnleMin, angleMax)); return Quaternion.Euler(0, 0, Utils.RandomRange(-angle, angle)); } }

        #endregion MEMBERS VARIABLES
        #region MONO METHODS

        public void OnDrawGizmos()
        {
            var origin = (Vector2)transform.position + area.center - (area.size * 0.5f);
            // While playing, the box stays at the start position instead of following the body.
            if (Application.isPlaying)
                origin = firstPosition + area.center - (area.size * 0.5f);

            Gizmos.color = Color.yellow;
            Gizmos.DrawWireCube(origin, area.size);
        }

        public void Start()
        {
            rb = GetComponent<Rigidbody2D>();
            tm = transform;

            firstPosition = tm.position;
            // Seeds the tilt so the first step sees no horizontal motion.
            lastPosition = rb.position;

            states = new States(StRandomMove, true);
        }

        public void FixedUpdate()
        {
            Vector2 pos = rb.position;

            if (states)
                states.Update();


            // The state's offset is applied straight to rb.position, not as a velocity.
            pos += offsetMove;
            rb.position = pos;
            // The tilt target is proportional to the horizontal step. Moving right 0.02 gives
            // distance 0.2 and a target of -0.2 × 10 = -2 degrees with the default angleMoveMax;
            // the rotation eases toward it over about 1.5 seconds.
            float distance = (rb.position.x - lastPosition.x) * 10f;
            rb.rotation = Mathf.SmoothDamp(rb.rotation, distance * -angleMoveMax, ref currentAngleMove, 1.5f);
            // Cleared so that a step where the state writes nothing leaves the body still.
            offsetMove = Vector2.zero;
            lastPosition = rb.position;
        }
        #endregion MONO METHODS
        #region STATES

        protected IEnumerator<bool> StRandomMove()
        {
            Vector2 myCurrentPosition = Vector2.zero;
            // The z part is dropped when this is stored as a Vector2, so its length can be below
            // one. Every use of the direction normalizes it.
            Vector2 currentSpeedDirection = (Random.rotation * Vector3.right).normalized;
            Vector2 nextSpeedDirection = currentSpeedDirection;

            float currentSpeed = speedRandomValue;
            float nextSpeed = currentSpeed;

            float currentSpeedTime = speedRandomTime;
            float currentAngleTime = angleRandomTime;

            float smoothChangeAngleSpeed = 1f;

            Vector2 valueSmoothAngle = Vector2.zero;
            float valueSmoothSpeed = 0f;

            // The zone is centred on firstPosition plus area.position, so the body wanders around
            // where it started.
            Rect zone = new Rect(firstPosition + area.position - area.size * 0.5f, area.size);

            offsetMove = Vector2.zero;
            while (true)
            {
                // sprawdza czy nie wychodzimy poza obszar
                myCurrentPosition = tm.position;
                // Near the left edge the x part is forced positive and turned at random by up to
                // 45 degrees. Speed drops to speedMin and the turn eases faster: with speedMin 2,
                // changeAngle is scaled by 1 / (2 × 2) = 0.25.
                if (myCurrentPosition.x <= zone.xMin + RANDOM_MOVE_BORDER)
                {
                    nextSpeedDirection.x = Mathf.Abs(nextSpeedDirection.x);
                    nextSpeedDirection = Quaternion.Lerp(ROT_LEFT, ROT_RIGHT, Random.value) * nextSpeedDirection;
                    currentAngleTime = angleRandomTime;
                    smoothChangeAngleSpeed = 1f / (speedMin * 2f);
                    nextSpeed = speedMin;
                }
                else if (myCurrentPosition.x >= zone.xMax - RANDOM_MOVE_BORDER)
                {
                    nextSpeedDirection.x = -Mathf.Abs(nextSpeedDirection.x);
                    nextSpeedDirection = Quaternion.Lerp(ROT_LEFT, ROT_RIGHT, Random.value) * nextSpeedDirection;
                    currentAngleTime = angleRandomTime;
                    smoothChangeAngleSpeed = 1f / (speedMin * 2f);
                    nextSpeed = speedMin;
                }

                // This check is separate from the horizontal one, so in a corner both parts flip
                // in the same step.
                if (myCurrentPosition.y >= zone.yMax - RANDOM_MOVE_BORDER)
                {
                    nextSpeedDirection.y = -Mathf.Abs(nextSpeedDirection.y);
                    nextSpeedDirection = Quaternion.Lerp(ROT_LEFT, ROT_RIGHT, Random.value) * nextSpeedDirection;
                    currentAngleTime = angleRandomTime;
                    smoothChangeAngleSpeed = 1f / (speedMin * 2f);
                    nextSpeed = speedMin;
                }
                else if (myCurrentPosition.y <= zone.yMin + RANDOM_MOVE_BORDER)
                {
                    nextSpeedDirection.y = Mathf.Abs(nextSpeedDirection.y);
                    nextSpeedDirection = Quaternion.Lerp(ROT_LEFT, ROT_RIGHT, Random.value) * nextSpeedDirection;
                    currentAngleTime = angleRandomTime;
                    smoothChangeAngleSpeed = 1f / (speedMin * 2f);
                    nextSpeed = speedMin;
                }

                // A new target speed is drawn each time this deadline passes, and the deadline is
                // redrawn.
                if (Time.time > currentSpeedTime) // zmiania czas losowania predkosci
                {
                    currentSpeedTime = speedRandomTime;
                    nextSpeed = speedRandomValue;
                }

                if (Time.time > currentAngleTime) // zmiana kata kierunku
                {
                    currentAngleTime = angleRandomTime;
                    // The new direction is a random rotation of the current direction, and the
                    // easing returns to its normal rate.
                    nextSpeedDirection = angleRandomValue * currentSpeedDirection;
                    smoothChangeAngleSpeed = 1.0f;
                }

                Debug.DrawRay(tm.position, currentSpeedDirection.normalized * 3f, Color.red);

                // Speed and direction ease toward their targets, with changeSpeed and changeAngle
                // as the smoothing times.
                currentSpeed = Mathf.SmoothDamp(currentSpeed, nextSpeed, ref valueSmoothSpeed, changeSpeed);
                currentSpeedDirection = Vector2.SmoothDamp(currentSpeedDirection, nextSpeedDirection, ref valueSmoothAngle,
                    changeAngle * smoothChangeAngleSpeed, Mathf.Infinity, Time.deltaTime);

                // The offset is per physics step. With speed 3 and a fixedDeltaTime of 0.02, the
                // body moves 0.06 along the normalized direction.
                offsetMove = currentSpeedDirection.normalized * (currentSpeed * Time.fixedDeltaTime);

                yield return true;
            }
        }
        #endregion STATES
    }
}
