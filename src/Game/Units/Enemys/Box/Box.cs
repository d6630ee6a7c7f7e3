/*
 * A crate enemy that either stays put or, with usedGravity, runs a per-frame state machine of
 * iterator methods driven from Update. It falls with an easing speed and probes below with five
 * short raycasts. On contact it settles on ground, rides a belt, rests on some other object, or
 * crushes a unit and destroys itself. While resting on an object it watches that object, and once
 * the object moves or vanishes it shakes a visible sprite and falls again. Independently,
 * FixedUpdate measures the box's own displacement each physics step and passes it to units that
 * registered through OnStepUnit.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Calretro.Game.Unit;
using Calretro.Game.Hit;
using Calretro.Game.Units.Belt;
using Calretro.Game.State;
using Calretro.Game.Units.Player;

namespace Calretro.Game.Units.Enemys.Box
{
    public class Box : Enemy, IElevator
    {
        /// <summary>
        /// Snapshot of the object the box landed on and that object's position at landing; StIdle
        /// compares against it to detect movement.
        /// </summary>
        protected class Stand
        {
            public Stand(GameObject t, Vector2 p) { Target = t; Position = p; }
            public GameObject Target { get; private set; }
            public Vector2 Position { get; private set; }
        }

        [Serializable]
        public struct NotAffect
        {
            public bool shoes;
            public bool helmet;
        }

        public static readonly float SPEED_MAX = 17f;
        /// <summary>
        /// The ray fan spans this fraction of the collider width: a width of 1 gives rays at -0.4,
        /// -0.2, 0, 0.2 and 0.4 from the centre plus offset.
        /// </summary>
        public static readonly float SHRINK_SIZE_X = 0.8f;
        /// <summary>
        /// Seconds between shake jolts in StReportFall; each jolt also costs one extra frame.
        /// </summary>
        public static readonly float SHAKE_ONE_VIBRATION = 0.02f;
        public static readonly int SHAKE_COUNT_REPEAT = 5;
        public static readonly float SHAKE_ROTATION_ANGLE;
        public static readonly float SHAKE_POSITION_CHANGE = 0.1f;
        /// <summary>
        /// Growth of the fall angle per second; the sine in currentSpeed reaches full speed after
        /// about 1.5708 / 1.9 ≈ 0.83 s.
        /// </summary>
        public static readonly float ANGLE_CONST = 1.9f;
        /// <summary>
        /// Distance the supporting object may drift from its landing position before the box starts
        /// to shake and fall.
        /// </summary>
        public static readonly float STAN_CONST_MAGNITUDE = 0.02f;
        public static readonly string FX_BOX_STAND = "fx_ground_stand";
        public static readonly string FX_BOX_FELL = "fx_ground_fell";

        [Tooltip("prefab for destroing box")]
        public GameObject destroyPrefab;
        [Tooltip("we show destroy prefab which seconds")]
        public float destroyPrefabTime;
        [Tooltip("is direction for destroing prefab - direciton of bullet hit")]
        public bool exploHitDirection;
        public bool usedGravity;
        public bool isElevator;
        public NotAffect notAffect;
        [Tooltip("boxcrush nie moze go zniszczyc")]
        public bool isNoCrush;
        [Tooltip("obrot explozji do rotacji boxa")]
        public bool isRotateExploZ;

        /// <summary>
        /// Displacement per physics step, not per second, as measured in ElevatorUpdate; upward
        /// components are zeroed.
        /// </summary>
        public Vector2 elevatorVelocity
        {
            get;
            private set;
        }

        protected HitMessage hitMsg;
        protected States state;
        protected Stand stand;
        protected Transform shakeBody;
        protected BoxCollider2D myCollider;
        protected int layersGround;
        protected GameObject fxStand, fxFell;
        [Tooltip("czas wyswietlenia game objectu 'fx_ground_fell'")]
        public float timeGroundFell = 2f;

        //ratujemy nas przed uzyciem new
        protected RaycastHit2D[] hits = new RaycastHit2D[5];

        protected Vector2 backupPosition = Vector2.zero;
        /// <summary>
        /// Units that reported standing on this box since the last physics step; emptied at the end
        /// of every ElevatorUpdate.
        /// </summary>
        protected LinkedList<UnitBase> liftUnits = new LinkedList<UnitBase>();

        /// <summary>
        /// Keeps the last hit so DestroyMe can point the explosion along the hit's speed.
        /// </summary>
        public override void OnHit(HitMessage hitMsg)
        {
            this.hitMsg = hitMsg; base.OnHit(hitMsg);
        }

        /// <summary>
        /// Draws the same five-ray fan as CheckGround, but with unit length instead of the
        /// speed-dependent length.
        /// </summary>
        public virtual void OnDrawGizmos()
        {
            if (usedGravity)
            {
                Vector2 size = ((BoxCollider2D)GetComponent<Collider2D>()).size; Vector2 offset = ((BoxCollider2D)GetComponent<Collider2D>()).offset;
                float x = size.x * SHRINK_SIZE_X; Vector2 position = this.transform.position;
                Vector2 rayPosition = position + offset + new Vector2(-x * 0.5f, -size.y * 0.5f);
                Vector2 raySteep = new Vector2(x / 4f, 0f);
                Gizmos.color = Color.red;
                for (int i = 0; i < 5; i++)
                {
                    Gizmos.DrawRay(rayPosition, Vector3.down);
                    rayPosition += raySteep;
                }
            }
        }

        public override void OnEnable()
        {
            base.OnEnable();
            // Must run before GetShakeBody, which only picks enabled sprites, so the shaking body
            // is the sprite just made visible.
            SpriteRandomTurnOn();
            if (usedGravity)
            {
                shakeBody = GetShakeBody();
                state = new States(StFall, true);
            }
            else
            {
                state = new States(StNoGravity, true);
            }
            if (body != null)
            {
                // Resets the elevator reference so the first ElevatorUpdate after reuse does not
                // report the jump from the previous position.
                backupPosition = this.body.position;
            }

            elevatorVelocity = Vector2.zero;
        }

        /// <summary>
        /// Plain rigidbodies resting on the box get its elevator displacement, scaled by
        /// FORCE_PROPORTIAL, added to their velocity on every frame of contact. UnitBase objects
        /// are carried by ElevatorUpdate instead.
        /// </summary>
        public void OnCollisionStay2D(Collision2D collision)
        {
            GameObject go = collision.gameObject;
            UnitBase ub = go.GetComponent<UnitBase>();
            if (ub == null)
            {
                Rigidbody2D body = go.GetComponent<Rigidbody2D>();
                if (body != null)
                {
                    Vector2 speed = body.velocity;
                    speed += elevatorVelocity * UnitBase.FORCE_PROPORTIAL;
                    body.velocity = speed;
                }
            }
        }

        public virtual void OnStepBox(Box box)
        {

        }

        public virtual void OnStepUnit(UnitBase ub)
        {
            // The linear search keeps each unit in the list only once per step; boxes that are not
            // elevators ignore riders.
            if (isElevator && liftUnits.Find(ub) == null)
            {
                liftUnits.AddLast(ub);
            }
        }

        public virtual void OnUnstepUnit(UnitBase ub)
        {

        }

        public virtual void OnRenderObject()
        {
            
        }

        public override void Awake()
        {
            base.Awake();
            this.myCollider = GetComponent<Collider2D>() as BoxCollider2D;
            // Players, enemies and units count as ground here, so a falling box detects them and
            // can crush them.
            layersGround = LayersManager.LAYER_MASK_GROUND
                | LayersManager.LAYER_MASK_PLAYER
                | LayersManager.LAYER_MASK_ENEMY
                | LayersManager.LAYER_MASK_UNITS
                | LayersManager.LAYER_MASK_GROUND_NO_EDGE;
            Transform findFx = transform.Find(FX_BOX_STAND);
            if (findFx != null) {
                fxStand = findFx.gameObject;
            }
            findFx = transform.Find(FX_BOX_FELL);
            if (findFx != null) {
                fxFell = findFx.gameObject;
            }
        }

        public virtual void Update()
        {
            if (state)
            {
                state.Update();
            }
        }

        public virtual void FixedUpdate()
        {
            ElevatorUpdate();
        }

        public virtual void LateUpdate()
        {

        }

        public override void DestroyMe()
        {
            // The explosion coroutine is hosted on PoolManager so it keeps running regardless of
            // this box's own state. With exploHitDirection, the prefab's up axis is turned toward
            // the stored hit speed.
            PoolManager.Instance.StartCoroutine(
                ShowDie(new HitDie(destroyPrefab
                    , transform.position
                    , exploHitDirection ?
                        Quaternion.FromToRotation(Vector3.up, hitMsg != null ? hitMsg.Speed : Vector2.zero) : Quaternion.identity
                        , destroyPrefabTime, hitMsg)
                ));
            base.DestroyMe();
        }

        protected override IEnumerator ShowDie(HitDie hit)
        {
            // isRotateExploZ overrides any hit-based rotation with the box's own rotation.
            GameObject currentDie = PoolManager.Instance.Pull(hit.exploObject, hit.position, isRotateExploZ ? tform.rotation : hit.rotation);
            if (currentDie != null) {
                CheckThrowSite(currentDie.transform, hit);
            }
            yield return new WaitForSeconds(hit.time);
            if (currentDie != null)
            {
                PoolManager.Instance.Push(currentDie);
            }
        }

        protected virtual void ElevatorUpdate()
        {
            if (body != null)
            {
                if (isElevator)
                {
                    // Example: moving from (0, 5) to (0.1, 4.9) gives (0.1, -0.1), while moving to
                    // (0.1, 5.2) gives (0.1, 0), so riders follow sideways and downward motion
                    // only.
                    this.elevatorVelocity = (Vector2)tform.position - backupPosition;
                    if (this.elevatorVelocity.y > 0) {
                        this.elevatorVelocity = new Vector2(this.elevatorVelocity.x, 0);
                    }
                }
                else
                {
                    this.elevatorVelocity = Vector2.zero;
                }
            }
            // Riders are translated in their own local space by the displacement, but only while
            // their recorded left or right hit still points at this box.
            GameObject g = this.gameObject;
            foreach (UnitBase ub in this.liftUnits)
            {
                if (ub.lastHitLeft == g || ub.lastHitRight == g)
                {
                    ub.transform.Translate(this.elevatorVelocity);
                }
            }
            // Riders must re-register through OnStepUnit before each physics step to keep being
            // carried.
            this.liftUnits.Clear();
            // Updated every step, elevator or not, so the next delta covers exactly one step.
            backupPosition = tform.position;
        }

        /// <summary>
        /// Casts five downward rays from the collider's bottom edge, each 0.1 plus this frame's
        /// fall distance long, so it sees anything the coming move would pass through. The first
        /// hit on any other layer wins: with isTranslate the box is shifted by hit point minus ray
        /// origin so its bottom sits on that surface, and the object is returned. Player or enemy
        /// hits are only remembered, and the last one found is returned only when no ray hits a
        /// surface. Null means nothing is below.
        /// </summary>
        protected virtual GameObject CheckGround(Vector2 speed, bool isTranslate = true)
        {
            if (myCollider == null) { return null; }

            Vector2 size = myCollider.size;
            Vector2 offset = myCollider.offset;
            float x = size.x * SHRINK_SIZE_X;
            Vector2 position = transform.position;
            Vector2 raySteep = new Vector2(x / 4f, 0f);
            Vector2 rayPosition = position + offset + new Vector2(-x * 0.5f, -size.y * 0.5f);

            int len = 0;
            GameObject go = null;
            for (int i = 0; i < 5; i++)
            {
                len = Physics2D.RaycastNonAlloc(rayPosition, Vector3.down, hits, 0.1f + Mathf.Abs(speed.y), layersGround);
                for (int t = 0; t < len; t++)
                {
                    var hit = hits[t];
                    if (hit.collider != myCollider)
                    {
                        Transform ctrans = hit.transform;
                        int layer = ctrans.gameObject.layer;
                        if (layer == LayersManager.LAYER_INDEX_ENEMY 
                            || layer == LayersManager.LAYER_INDEX_PLAYER)
                        {
                            go = ctrans.gameObject; continue;
                        }
                        else
                        {
                            if (isTranslate)
                            {
                                tform.Translate(hit.point - rayPosition);
                            }
                            return ctrans.gameObject;
                        }
                    }
                }

                rayPosition += raySteep;
            }
            return go;
        }

        /// <summary>
        /// Hides every sprite child except the three effect children, then shows one chosen at
        /// random; nothing happens when there are no sprite children.
        /// </summary>
        protected void SpriteRandomTurnOn()
        {
            SpriteRenderer rander = null;
            var randers = new List<SpriteRenderer>();
            foreach (Transform child in transform)
            {
                if (child.name == Enemy.FX_BOX
                    || child.name == FX_BOX_FELL
                    || child.name == FX_BOX_STAND) { continue; }

                rander = child.GetComponent<SpriteRenderer>();
                if (rander != null)
                {
                    rander.enabled = false;
                    randers.Add(rander);
                }
            }
            if (randers.Count > 0)
            {
                rander = randers[Utils.RandomRange(0, randers.Count - 1)];
                if (rander != null)
                {
                    rander.enabled = true;
                }
            }
        }

        protected Transform GetShakeBody()
        {
            var ls = new List<Transform>();
            foreach (Transform child in transform)
            {
                if (child.name == Enemy.FX_BOX || child.name == FX_BOX_FELL || child.name == FX_BOX_STAND
                    || child.GetComponent<SpriteRenderer>() == null || !child.GetComponent<SpriteRenderer>().enabled) { continue; }

                ls.Add(child);
            }

            // StReportFall moves this transform, so a falling box needs at least one visible
            // sprite child.
            if (ls.Count < 1) { return null; }

            return ls[Utils.RandomRange(0, ls.Count - 1)];
        }

        protected Vector3 currentSpeed(float angle, float maxSpeed)
        {
            // Eases in: angle 0 gives no movement, angle 0.95 gives about 0.81 of maxSpeed per
            // second, and from π/2 on the full maxSpeed applies. The result is this frame's
            // displacement.
            return Vector3.down * (Time.deltaTime * maxSpeed * Mathf.Sin(Mathf.Clamp(angle, 0f, 1.5707964f)));
        }

        protected IEnumerator ShowGroundFell()
        {
            if (fxFell != null) {
                fxFell.SetActive(true);
            }
            yield return new WaitForSeconds(timeGroundFell);
            if (fxFell != null) {
                fxFell.SetActive(false);
            }
        }

        /// <summary>
        /// Lets a box underneath react to being landed on.
        /// </summary>
        protected void SendMsgStepBox(GameObject g)
        {
            Box box = g.GetComponent<Box>();
            if (box != null)
            {
                box.OnStepBox(this);
            }
        }

        //======== STATES ==========
        protected virtual IEnumerator<bool> StIdle()
        {
            //Show particle on ground
            if (fxStand != null) {
                fxStand.SetActive(true);
            }

            while (true)
            {
                // Falls again once the support is gone, inactive, or has moved at least
                // STAN_CONST_MAGNITUDE: a platform shifted by 0.03 units triggers the shake.
                if (stand == null
                    || stand.Target == null
                    || !stand.Target.activeSelf
                    || (stand.Position - (Vector2)stand.Target.transform.position).magnitude >= STAN_CONST_MAGNITUDE)
                {
                    stand = null;
                    state.SetState(StReportFall); break;
                }
                yield return true;
            }
        }

        protected virtual IEnumerator<bool> StFall()
        {
            // Kept separate from MethodFall so subclasses can override the fall state while
            // reusing the base fall loop.
            return MethodFall();
        }

        protected virtual IEnumerator<bool> StGround()
        {
            //Show particle hit the ground.
            StartCoroutine(ShowGroundFell());

            //Show particle on ground
            if (fxStand != null) {
                fxStand.SetActive(true);
            }

            // Ground is terminal: the box stays in this state for good.
            while (true)
            {
                yield return true;
            }            
        }

        protected virtual IEnumerator<bool> StReportFall()
        {
            float wait = SHAKE_ONE_VIBRATION;

            // Each of the five jolts waits at least SHAKE_ONE_VIBRATION seconds, counted down by
            // frame time, then moves and tilts the shake body at random. The extra yield after a
            // jolt keeps each pose for one frame.
            for(int t = 0; t < SHAKE_COUNT_REPEAT; t++)
            {
                do
                {
                    wait -= Time.deltaTime; yield return true;
                }
                while (wait > 0);

                shakeBody.localPosition = new Vector2(Utils.RandomRange(-SHAKE_POSITION_CHANGE, SHAKE_POSITION_CHANGE)
                    , Utils.RandomRange(-SHAKE_POSITION_CHANGE, SHAKE_POSITION_CHANGE));
                shakeBody.rotation = Quaternion.Euler(0, 0, Utils.RandomRange(-SHAKE_ROTATION_ANGLE, SHAKE_ROTATION_ANGLE));

                wait = SHAKE_ONE_VIBRATION; yield return true;
            }

            // Restores the sprite's pose before falling so later shakes start from rest.
            shakeBody.localPosition = Vector2.zero;
            shakeBody.rotation = Quaternion.identity;

            state.SetState(StFall); yield break;
        }

        protected virtual IEnumerator<bool> StDestroy()
        {
            // HitDestroy runs once on entry; the loop only keeps the state alive.
            this.HitDestroy();
            while (true)
            {
                yield return true;
            }
        }

        protected virtual IEnumerator<bool> StNoGravity()
        {
            while (true)
            {
                yield return true;
            }
        }

        protected virtual IEnumerator<bool> StBelt()
        {
            GameObject g = null;
            BeltElevator belt = null;
            while (true)
            {
                // Probes 0.2 units down every frame without snapping the box, so sliding off the
                // belt drops it into StFall.
                g = CheckGround(Vector2.down * 0.2f, false);
                if (g == null || !(g.activeSelf) || g.tag != Tags.TAG_BELT)
                {
                    state.SetState(StFall);
                    break;
                }
                else
                {
                    belt = g.GetComponent<BeltElevator>();
                    if (belt != null)
                    {
                        // Re-registers with the belt on every frame the box stays on it.
                        belt.OnStepUnit(this);
                    }
                    else
                    {
                        state.SetState(StFall);
                    }
                }
                yield return true;
            }
        }

        protected IEnumerator<bool> MethodFall()
        {
            float angle = 0;
            Vector3 speed = Vector3.zero;
            GameObject g = null;

            //Hide particle on ground
            if (fxStand != null) {
                fxStand.SetActive(false);
            }

            while (true)
            {
                // Speed is computed before the probe so the ray length covers this frame's move.
                speed = currentSpeed(angle, UnitBase.MAX_SPEED);
                g = CheckGround(speed);
                if (g != null)
                {
                    if (g.tag == Tags.TAG_BELT)
                    {
                        state.SetState(StBelt);
                    }
                    else if (g.layer == LayersManager.LAYER_INDEX_GROUND)
                    {
                        SendMsgStepBox(g);
                        state.SetState(StGround);
                    }
                    else if (g.layer == LayersManager.LAYER_INDEX_ENEMY
                        || g.layer == LayersManager.LAYER_INDEX_PLAYER)
                    {
                        if (g.layer == LayersManager.LAYER_INDEX_PLAYER)
                        {
                            // Objects on the player layer are expected to carry Guy: the player is
                            // hit, while other units are killed outright with Deathtouch.
                            g.GetComponent<Guy>().OnBoxHitMe();
                        }
                        else
                        {
                            UnitBase ub = g.GetComponent<UnitBase>();
                            if (ub != null)
                            {
                                ub.OnInstancKill(new HitMessage().SetHit(HitType.Deathtouch)
                                    .SetSpeed(ub.Direction));
                            }
                        }
                        // Hitting any unit destroys the box itself.
                        state.SetState(StDestroy);
                    }
                    else
                    { 
                        SendMsgStepBox(g);
                        // Any other layer is treated as a support that may move, so its position
                        // is stored for StIdle.
                        stand = new Stand(g, g.transform.position);
                        state.SetState(StIdle);
                    }

                    // The landing frame skips tform.Translate; for surfaces, CheckGround has
                    // already snapped the box into contact.
                    break;
                }

                tform.Translate(speed);
                angle += ANGLE_CONST * Time.deltaTime;

                yield return true;
            }
        }
    }
}
