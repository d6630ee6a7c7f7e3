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
        private bool isForseUsed;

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
            isForseUsed = forceUded;
            enabled = true;

        }

        public void FixedUpdate()
        {

            if (!neverStop && currentLiveTime <= 0) 
            {
                return;
            }

            if (currentUpdateTime <= 0)
            {

                currentUpdateTime = updateTime;

                Vector2 e = (Vector2)transform.position;
                Collider2D[] clds = Physics2D.OverlapCircleAll(e, radius, layerCollision | 1);
                foreach (Collider2D c in clds)
                {
                    c.gameObject.SendMessage("OnHit", new HitMessage(new Vector2(((Vector2)c.transform.position - e).x < 0 ? -1 : 1, 0), e, power, gameObject, physicForce, hitType), SendMessageOptions.DontRequireReceiver);
                    if (c.GetComponent<Rigidbody2D>() != null && isForseUsed)
                    {
                        c.GetComponent<Rigidbody2D>().AddForceAtPosition(((Vector2)c.transform.position - e).normalized * physicForce, e);
                    }
                }
                isForseUsed = false;
            }

            float r = Time.deltaTime;

            currentUpdateTime -= r;
            if (!neverStop) 
                currentLiveTime -= r;
        }
    }
}
