/*
 * A contact hazard that polls for the player by overlap every frame instead of relying on
 * collision callbacks. Start copies the shape of its BoxCollider2D, or failing that its
 * CircleCollider2D. Update queries the same shape against the player layer, then TryKill damages
 * or instantly kills the collider if it is tagged Player. Its OnHit does nothing, so it takes no
 * hits unless a subclass calls OnBaseHit.
 */
using Calretro.Game.Hit;
using Calretro.Game.Unit;
using Calretro.Game.Units.Player;
using UnityEngine;

namespace Calretro.Game.Units.Enemys
{
    public class EnemyStatic : Enemy
    {
        public HitType hitType;

        public bool instantKill;
        public int power = 1;
        public float force = 1f;
        public bool ignoreBoots = true;

        /// <summary>
        /// Local offset and size copied from the collider in Start.
        /// </summary>
        protected Vector2 collisionAreaPosition;
        protected Vector2 collisionAreaSize;

        protected float collisionRadius;// for sphere collisions
        protected bool isSphere;

        public override void OnHit(HitMessage hitMsg)
        {
            //empty
        }
        
        //for EnemySimpleBox etc...
        //not override
        protected virtual void OnBaseHit(HitMessage hitMsg)
        {
            base.OnHit(hitMsg);
        }

        public override void Start()
        {
            base.Start();

            // A box wins when both colliders exist. With neither, isSphere stays false and the
            // size stays zero, so Update queries a zero-size area at the unit's position.
            BoxCollider2D box = GetComponent<BoxCollider2D>();
            if (box != null)
            {
                collisionAreaPosition = box.offset;
                collisionAreaSize = box.size;
                return;
            }

            CircleCollider2D circle = GetComponent<CircleCollider2D>();
            if (circle != null)
            {
                isSphere = true;
                collisionAreaPosition = circle.offset;
                collisionRadius = circle.radius;
            }
        }

        public virtual void Update()
        {
            Collider2D guyCollider = null;
            Vector2 position = tform.position;
            if (isSphere)
            {
                // The collider offset is added to the world position without rotation or scale.
                guyCollider = Physics2D.OverlapCircle(collisionAreaPosition + position
                                                , collisionRadius
                                                , LayersManager.LAYER_MASK_PLAYER);
            }
            else
            {
                Vector2 halfSize = collisionAreaSize * .5f;
                position = collisionAreaPosition + position;
                guyCollider = Physics2D.OverlapArea(position - halfSize, position + halfSize, LayersManager.LAYER_MASK_PLAYER);

            }
            
            TryKill(guyCollider);
        }

        protected void TryKill(Collider2D unitGuy)
        {
            // Only a collider tagged Player counts, and its object must carry a UnitBase.
            if (unitGuy != null && unitGuy.tag == "Player")
            {
                if (instantKill)
                {
                    // The hit speed is the unit vector from this hazard to the player scaled by
                    // 0.5, so a player straight to the right gets (0.5, 0); power, force and
                    // hitType come from the fields.
                    unitGuy.GetComponent<UnitBase>()
                        .OnInstancKill(new HitMessage(
                                (unitGuy.transform.position - tform.position).normalized *.5f,
                                gameObject.transform.position, power, gameObject, force,hitType));
                }
                else
                {
                    unitGuy.GetComponent<UnitBase>()
                        .OnHit(new HitMessage(
                                (unitGuy.transform.position - tform.position).normalized *.5f,
                                gameObject.transform.position, power, gameObject, force,hitType));
                }
            }
        }
    }
}
