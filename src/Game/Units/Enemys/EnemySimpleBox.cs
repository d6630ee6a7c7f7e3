/*
 * A breakable hazard. Each hit is recorded and forwarded to the Enemy hit handling that
 * EnemyStatic otherwise drops, and hit particles are oriented from the hit's speed. On destruction
 * a death prefab is spawned by a coroutine started on the PoolManager, so the coroutine is tied to
 * that object rather than to this one.
 */
using UnityEngine;
using System.Collections;
using Calretro.Game.Hit;
using Calretro.Game.Units.Player;

namespace Calretro.Game.Units.Enemys
{
    public class EnemySimpleBox : EnemyStatic
    {
        [Tooltip("when we die place the this prefab")]
        public GameObject diePrefabNormal;
        
        [Tooltip("is the time of appearance of the object die")]
        public float timeDie = 4;

        [Tooltip("if it is true then prefab die normal/explo have give direction")]
        public bool DieDirection = true;

        [Tooltip("change direction of the axis for DieDirection")]
        public bool changeZtoY;

        protected HitMessage hitMsg;
        /// <summary>
        /// Needs hitMsg, which OnHit sets first. Normally it rotates the unit's up axis onto the
        /// hit speed; with changeZtoY it chooses one of two fixed rotations by the sign of the
        /// speed's x, with zero counting as left.
        /// </summary>
        protected virtual Quaternion HitDirection
        {
            get {
                if (!changeZtoY)
                {
                    Vector3 upAxis = this.transform.rotation * Vector3.up;
                    return Quaternion.FromToRotation(upAxis, hitMsg.Speed.normalized);
                }

                return hitMsg.Speed.x <= 0 ? HIT_DIRECTION_OYLEFT : HIT_DIRECTION_OYRIGHT;
            }
        }

        public override void OnHit(HitMessage hitMsg)
        {
            this.hitMsg = hitMsg;
            // Routes through OnBaseHit to reach Enemy.OnHit, passing over EnemyStatic's empty
            // override.
            OnBaseHit(hitMsg);
        }

        public override void DestroyMe()
        {
            if (diePrefabNormal != null)
            {
                // Before any hit has landed, a zero speed is passed for the rotation.
                PoolManager.Instance
                    .StartCoroutine(ShowDie(new HitDie(diePrefabNormal, transform.position, 
                               Quaternion.FromToRotation(Vector3.up, hitMsg != null ? hitMsg.Speed : Vector2.zero), timeDie,
                               hitMsg)));
            }
            base.DestroyMe();
        }
        
        protected override IEnumerator ShowHitParticle(HitMessage msg)
        {
            if (hit == null)
                yield break;

            // The particle is pulled at the hit point and returned to the pool after hitShowTime.
            GameObject currentHit = PoolManager.Instance.Pull(hit, msg.Point, DieDirection ? HitDirection : Quaternion.identity);
            yield return new WaitForSeconds(hitShowTime);
            PoolManager.Instance.Push(currentHit);
        }
    }
}
