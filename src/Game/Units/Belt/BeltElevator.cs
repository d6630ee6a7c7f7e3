/*
 * Conveyor belt that also acts as an elevator. Each physics step it moves every collider with a
 * Rigidbody2D inside a box area by the belt speed. It also moves units that registered through
 * OnStepUnit (called from SetLift) but were not in the box. The register is cleared every
 * FixedUpdate, so a unit is carried only while its ground check keeps stepping it on.
 */
using Calretro.Game.Unit;
using Calretro.Game.Units.Enemys.Box;
using System.Collections.Generic;
using UnityEngine;

namespace Calretro.Game.Units.Belt
{
    public class BeltElevator : UnitBase, IElevator
    {
        private static readonly float FORCE_RATIO = 0.15f;

        /// <summary>
        /// Box centre offset from the transform and its full size; OnDrawGizmos draws it in red.
        /// </summary>
        public AreaUnitCollision areaUnitCollision;
        public string[] layers;
        private int layersMask;

        public Vector2 beltSpeed = new Vector2(0.05f, 0.0f);

        [System.Serializable]
        public class AreaUnitCollision
        {
            public Vector2 center;
            public Vector2 size;
        }

        protected LinkedList<UnitBase> liftUnits = new LinkedList<UnitBase>();

        public void OnDrawGizmos()
        {
            Gizmos.color = Color.red;
            Gizmos.DrawWireCube((Vector2)transform.position + areaUnitCollision.center, areaUnitCollision.size);
        }

        /// <summary>
        /// Linear search keeps each unit listed once.
        /// </summary>
        public virtual void OnStepUnit(UnitBase ub)
        {
            if (liftUnits.Find(ub) == null)
                liftUnits.AddLast(ub);
        }

        /// <summary>
        /// Nothing to undo here, because FixedUpdate clears the whole list after every step.
        /// </summary>
        public virtual void OnUnstepUnit(UnitBase ub)
        {

        }

        public override void Awake()
        {
            base.Awake();

            layersMask = LayersManager.GetLayerMask(layers);
        }

        public void FixedUpdate()
        {
            Vector2 pos = (Vector2)tform.position + areaUnitCollision.center;
            Vector2 span = areaUnitCollision.size * 0.5f;
            Collider2D[] colls = Physics2D.OverlapAreaAll(pos - span, pos + span, layersMask);
            Rigidbody2D rb = null;

            // Scaled so the default 0.02-second step moves by exactly beltSpeed, for example 0.05
            // along x, and longer steps move proportionally further.
            Vector2 move = beltSpeed * Time.fixedDeltaTime * 50f;
            foreach (Collider2D c in colls)
            {
                rb = c.GetComponent<Rigidbody2D>();
                if (rb != null)
                {
                    rb.transform.Translate(move);
                    // A unit in the box is removed from the register so it is not moved a second
                    // time below.
                    liftUnits.Remove(c.GetComponent<UnitBase>());
                }
            }

            foreach (UnitBase ub in liftUnits)
            {
                ub.transform.Translate(move);
            }

            liftUnits.Clear();
        }
    }
}
