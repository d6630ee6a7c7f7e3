/*
 * Base for pickups. Each frame it checks its area, offset by the object's position, for a collider
 * on the player layer tagged "Player". The subclass's OnActionTake then decides whether the pickup
 * is taken. A taken pickup deactivates itself and, if a catch effect is set, shows that effect for
 * effectTime seconds.
 */
using UnityEngine;
using System.Collections;

namespace Calretro.Game.Units.Player
{
    public abstract class ICollect : MonoBehaviour
    {
        public Rect area;
        public GameObject catchEffect;
        public float effectTime = 3f;

        public void OnDrawGizmos()
        {
            Gizmos.color = Color.blue;
            Gizmos.DrawWireCube(area.center + (Vector2)transform.position, area.size);
        }

        protected Transform tform;
        public void Awake()
        {
            tform = transform;
        }

        /// <summary>
        /// Взял шлем. Если вернет TRUE, то шлему удалиться. Иначе ничего не произойдет.
        /// </summary>
        /// <returns></returns>
        public abstract bool OnActionTake(Collider2D hit);

        public void Update()
        {
            Vector2 pos = tform.position;
            Collider2D hit = Physics2D.OverlapArea(area.min + pos, area.max + pos, LayersManager.LAYER_MASK_PLAYER);

            if (hit && hit.tag == "Player")
                if (OnActionTake(hit))
                {
                    gameObject.SetActive(false);
                    if (catchEffect){
                        // The coroutine runs on PoolManager because this object was just
                        // deactivated, and Unity does not start coroutines on inactive objects.
                        PoolManager.Instance.StartCoroutine(ShowCatchEfekt());
                    }
                }
        }

        private IEnumerator ShowCatchEfekt()
        {
            var effect = PoolManager.Instance.Pull(catchEffect,tform.position, Quaternion.identity);
            yield return new WaitForSeconds(effectTime);
            PoolManager.Instance.Push(effect);
        }
    }
}
