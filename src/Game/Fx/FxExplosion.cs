/*
 * Pulses damage in a circle: every updateTime seconds of physics time it sends OnHit with a
 * HitMessage to every collider within radius on the chosen layers or the default layer, for
 * liveTime seconds unless neverStop is set. Timers reset in OnEnable, so a re-enabled explosion
 * fires again. With forceUded set, the first pulse after enabling also pushes each rigidbody away
 * from the center.
 */
using UnityEngine;
using Calretro.Game.Hit;
namespace Calretro.Game.Fx
{
    public class FxExplosion : MonoBehaviour
    {
        public int power = 1;
        public float physicForce = 100;
        public float radius = 1;
        public float liveTime = 2;
        public float updateTime = 0.5f;
        public HitType hitType = HitType.Explosion;
        public bool forceUded;
        public string[] layers;
        public bool neverStop;

        private int layerCollision;
        private float currentLiveTime;
        private float currentUpdateTime;
        private bool isForceUsed;

        public void OnDrawGizmosSelected()
        {
            Gizmos.color = Color.blue;
            Gizmos.DrawWireSphere(transform.position, radius);
        }
        public void Start()
        {
            layerCollision = LayersManager.GetLayerMask(layers);
        }

        public void OnEnable()
        {

            currentLiveTime = liveTime;
            currentUpdateTime = updateTime;
            isForceUsed = forceUded;
            enabled = true;

        }

        public void FixedUpdate()
        {

            // Example: liveTime 2 and updateTime 0.5 give pulses at about 0.5, 1.0 and 1.5
            // seconds; around 2.0 the live timer has run out first.
            if (!neverStop && currentLiveTime <= 0) 
            {
                return;
            }

            if (currentUpdateTime <= 0)
            {

                currentUpdateTime = updateTime;

                Vector2 center = (Vector2)transform.position;
                Collider2D[] colliders = Physics2D.OverlapCircleAll(center, radius, layerCollision | LayersManager.LAYER_MASK_DEFAULT);
                foreach (Collider2D c in colliders)
                {
                    // The hit direction is only horizontal: -1 when the target is left of the
                    // center, otherwise 1.
                    c.gameObject.SendMessage("OnHit", new HitMessage(new Vector2(((Vector2)c.transform.position - center).x < 0 ? -1 : 1, 0), center, power, gameObject, physicForce, hitType), SendMessageOptions.DontRequireReceiver);
                    if (c.GetComponent<Rigidbody2D>() != null && isForceUsed)
                    {
                        c.GetComponent<Rigidbody2D>().AddForceAtPosition(((Vector2)c.transform.position - center).normalized * physicForce, center);
                    }
                }
                isForceUsed = false;
            }

            float deltaTime = Time.deltaTime;

            currentUpdateTime -= deltaTime;
            if (!neverStop) 
                currentLiveTime -= deltaTime;
        }
    }
}
