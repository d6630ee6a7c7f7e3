/*
 * Moves the boss toward a target for BossL2. Movement sets a velocity and a remaining distance,
 * and FixedUpdate translates the parent transform on each physics step until that distance runs
 * out, optionally decaying the speed. The SetAnim methods pick the left or right track animation
 * from the sign of move.x and zero the motion when stopping. Movement must therefore come before
 * the start call, and the stop call must come before any new Movement.
 */
using UnityEngine;



namespace Calretro.Game.Units.Bosses.L2
{
    public class BossL2Track : MonoBehaviour
    {
        public static readonly float RANDOM_DISCANCE = 0.6f;

        private static readonly float PROXIMITY_DISTANCE = 1f;

        private BossL2 boss;

        private Transform bossTr;
        private Animator anim;
        private Vector2 positionTarget;
        private float speedMultiplier;
        private GameObject chargeFx;
        /// <summary>
        /// Speed threshold for switching the animator off; -1 disables the check, and it resets to
        /// -1 once it fires.
        /// </summary>
        private float stopTrackSpeed = -1;


        public float moveDistance { get; set; }
        public GameObject chargeUnit { get; private set; }
        public Vector2 move { get; private set; }
        public bool isVisibleChargeFx
        {
            get { return chargeFx.activeSelf; }
            set { chargeFx.SetActive(value); }
        }

        public void OnAnimDrill(bool val)
        {
            anim.SetBool("drill", val);
        }

        public void OnTrackStopSpeed(float val)
        {
            stopTrackSpeed = val;
        }

        public void OnAnimEnable()
        {
            anim.enabled = true;
        }

        public void Start()
        {
            bossTr = transform.parent;
            boss = bossTr.GetComponent<BossL2>();
            chargeFx = transform.Find("charge_fx").gameObject;
            positionTarget = bossTr.position;
            anim = GetComponent<Animator>();
            moveDistance = 0;
            move = Vector2.zero;
            speedMultiplier = 1;
            chargeUnit = transform.Find("charge_fx").gameObject;
        }

        /// <summary>
        /// The step uses move from before this tick's decay. A step that would overshoot is cut to
        /// the remaining distance, so moveDistance lands at about 0: with move 10, a 0.02 s step
        /// and 0.15 left, the step is 0.15 rather than 0.2. Time.deltaTime returns the fixed step
        /// inside FixedUpdate.
        /// </summary>
        public void FixedUpdate()
        {
            Vector2 step = this.move * Time.deltaTime;
            this.move *= speedMultiplier;
            if (step.magnitude > moveDistance)
            {
                step = this.move.normalized * moveDistance;
            }

            if (moveDistance > 0)
            {
                moveDistance -= step.magnitude;
                bossTr.Translate(step);
            }

            // Fires once: when |move.x| drops below the threshold, the animator stays off until
            // OnAnimEnable.
            if (stopTrackSpeed > 0)
            {
                if (Mathf.Abs(this.move.x) < stopTrackSpeed)
                {
                    stopTrackSpeed = -1;
                    anim.enabled = false;
                }
            }

        }

        /// <summary>
        /// Direction and distance are measured from the parent's current position, so a zero
        /// distance gives a zero move and an arrival on the next step.
        /// </summary>
        public void Movement(float speed, Vector2 targetPositon, float speedMultiplier = 1)
        {
            positionTarget = targetPositon;
            Vector2 direction = positionTarget - (Vector2)bossTr.position;
            moveDistance = direction.magnitude;
            move = direction.normalized * speed;
            this.speedMultiplier = speedMultiplier;
        }

        /// <summary>
        /// Starting a move turns main toward move.x and stopping turns it the other way; a move.x
        /// of 0 counts as right.
        /// </summary>
        public void SetAnimMoveNormal(bool isMove)
        {
            if (move.x < 0)
            {
                anim.SetBool("goLeft", isMove);
                if (isMove)
                {
                    boss.main.OnAnimRotateLeft();
                }
                else
                {
                    boss.main.OnAnimRotateRight();
                }
            }
            else
            {
                anim.SetBool("goRight", isMove);
                if (isMove)
                {
                    boss.main.OnAnimRotateRight();
                }
                else
                {
                    boss.main.OnAnimRotateLeft();
                }
            }

            if (!isMove)
            {
                move = Vector2.zero;
                speedMultiplier = 1f;
            }

        }

        public void SetAnimTrack(bool isMove)
        {
            if (move.x < 0)
            {
                anim.SetBool("goLeft", isMove);
            }
            else
            {
                anim.SetBool("goRight", isMove);
            }

            if (!isMove)
            {
                move = Vector2.zero;
                speedMultiplier = 1f;
            }

        }

        /// <summary>
        /// With val 0.6 this draws between 600 and 1000 and scales by 0.001, giving a factor of 0.6
        /// to 1.
        /// </summary>
        public float RandomDystance(float val)
        {
            return Utils.RandomRange(val * 1000, 1000f) * 0.001f;
        }
    }
}
