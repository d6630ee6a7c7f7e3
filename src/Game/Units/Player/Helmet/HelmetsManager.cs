/*
 * Manages the helmets worn by the player, one per child object. Active swaps in a helmet after
 * throwing off the worn one, and OnHit spawns a spinning thrown copy and leaves no helmet worn.
 * While a helmet is worn and the player is airborne and rising or still jumping, FixedUpdate scans
 * a box above the player for units. It collects each distinct unit that is not an immune Box and
 * hands them to ClearOnHitResult, which strikes them and clears the list 0.1 s later. The results
 * list blocks a second strike until that clear, and isHitSomething reports a strike and resets
 * when read.
 */
using UnityEngine;
using System.Collections;
using System;
using Calretro.Game.Anim;
using System.Collections.Generic;
using Calretro.Game.Hit;
using Calretro.Game.Unit;
using Calretro.Game.Units.Enemys.Box;

namespace Calretro.Game.Units.Player.Helmet
{
    public class HelmetsManager : MonoBehaviour
    {
        [Serializable]
        public struct Hits
        {
            public Rect area;
            public int power;
            public string[] layers;
        }

        [Serializable]
        public struct HitShow
        {
            public GameObject hit;
            public float time;
            public Vector2 offsetPosition;
        }

        private List<HelmetItem> helmets = new List<HelmetItem>();
        private HelmetItem currentHelmet;
        public GameObject helmetThrow;
        public float forceThrow = 3f;
        public Vector2 directionThrow;
        public Hits hits;
        public HitShow hitShow;

        private Guy player;
        private Rigidbody2D playerBody;
        private int hitLayersMask;
        private bool _isHitSomething;
        private List<UnitBase> results = new List<UnitBase>(5);

        /// <summary>
        /// Picks a random helmet other than the worn one, unless only one exists. The helmets list
        /// must not be empty.
        /// </summary>
        public HelmetItem FindRandom
        {
            get
            {
                HelmetItem newActive = null;

                do
                {
                    newActive = helmets[Utils.RandomRange(0, helmets.Count - 1)];
                
                } while (newActive == currentHelmet && helmets.Count > 1);

                return newActive;
            }
        }

        public bool IsActive { get { return currentHelmet != null; } }

        public HelmetItem Active 
        { 
            // Throws away any worn helmet first, then shows the new one. Once the player is known,
            // the new helmet starts on the player's current clip, frame and time.
            set {
                OnHit();
                
                this.currentHelmet = value;
                this.currentHelmet.Enabled = true;

                if (player != null)    
                    currentHelmet.OnAnimationAbsolutely(player.mgAnims.CurrentClipName, player.mgAnims.CurrentClipIndex, player.mgAnims.CurrentClipTime); 
            } 
        }

        public bool isHitSomething
        {
            // Read-and-reset: a true value is returned once, and the flag then stays false until
            // the next strike.
            get
            {
                bool result = _isHitSomething;
                _isHitSomething = false;
                return result;
            }
            set { _isHitSomething = value; }
        }

        public void OnDrawGizmos()
        {
            /* При выстреле полетит вот так */
            Gizmos.color = Color.red;
            Vector2 throwPoint = directionThrow.normalized * 0.7f;
            if (player != null)
            {
                Vector2 direction = player.Direction;
                throwPoint.x = Mathf.Abs(directionThrow.x) * (direction.x < 0 ? 1 : -1);
            }
            Gizmos.DrawRay(transform.position, throwPoint);

            Gizmos.color = Color.blue;
            Gizmos.DrawWireCube(transform.position + (Vector3)hits.area.center, hits.area.size);
        }

        /// <summary>
        /// Кинуть шлем
        /// </summary>
        public void OnHit()
        {
            if (currentHelmet != null)
            {
                // Throw speed is forceThrow scaled by a random factor from 1 to 1.5; for example,
                // 3 * 1.2 = 3.6.
                float force = forceThrow * Utils.RandomRange(1f, 1.5f);
                GameObject throwed = MonoBehaviour.Instantiate(helmetThrow, transform.position, Quaternion.identity);
                // The thrown prefab holds a child for each helmet, and only the one named like the
                // worn helmet is activated.
                throwed.transform.Find(String.Format("{0}", currentHelmet.Name)).gameObject.SetActive(true);
                
                /* У шлема при выстреле определяется направление на лету, это нужно для закручивания */
                directionThrow.x = Mathf.Abs(directionThrow.x) * (player.Direction.x < 0 ? 1 : -1);
                
                /* Вращаем его по часовой стрелке или против */
                throwed.GetComponent<Rigidbody2D>().velocity = directionThrow.normalized * force;
                // Spin follows the throw side. With directionThrow (0.5, 1) and the player facing
                // right, x becomes -0.5 and angular velocity is -0.5 * 3.6 * -150 = 270. The
                // flipped x stays stored in directionThrow.
                throwed.GetComponent<Rigidbody2D>().angularVelocity = directionThrow.x * force * -150;

                MonoBehaviour.Destroy(throwed, 5f);
                
                currentHelmet.Enabled = false;
            }

            currentHelmet = null;
        }

        public void Awake()
        {
            foreach (Transform child in transform)
                helmets.Add(new HelmetItem(child));

            hitLayersMask = LayersManager.GetLayerMask(hits.layers);
        }

        public void Start()
        {
            player = transform.parent.GetComponent<Guy>();
            playerBody = player.GetComponent<Rigidbody2D>();
        }

        public void FixedUpdate()
        {
            if (currentHelmet == null) return;
            currentHelmet.Direction = this.player.Direction;

            /* Обработка столкновения шлема с врагом для его удара */

            /* Шлем может ударить только в воздухе */
            if (player.IsGrounded) 
                return;  

            /* Не бьет, когда падаем в воздухе */
            if (playerBody.velocity.y <= 0 && !player.IsStillJump) 
                return;

            /* Если еще не нашли результат удара, то ищем, если же нашли, то он не может ударить дважды! */
            if (results.Count >= 1)
                return;

            /* Патрон бьет только в пределах своей коллизии */
            Vector2 area = this.hits.area.size * 0.5f;             
            // The box is centred on the manager's position plus hits.area.center and is moved
            // vertically by an offset that UnitBase derives from the vertical velocity. Its width
            // is then cut to 85%, so an area of size (1, 0.5) gives a box 0.85 wide and 0.5 tall.
            Vector2 offset = (Vector2)transform.position + this.hits.area.center + new Vector2(0, UnitBase.ConvertVelocityToTransformOffset(playerBody.velocity.y));

            area.x *= 0.85f;
            Collider2D[] hits = Physics2D.OverlapAreaAll(offset - area, offset + area, hitLayersMask);

            /* Проходим по попавшим обьектам: запоминаем юнитов, по которым еще не били,
             * кроме ящиков, на которые шлем не действует */
            int hitsCount = 0;
            for (int i = 0; i < hits.Length; i++)
            {
                if (hits[i] != null)
                {
                    UnitBase unit = hits[i].GetComponent<UnitBase>();
                    // Unity's bool conversion skips colliders that have no UnitBase. Exists keeps
                    // one entry per unit even when that unit has several colliders.
                    if (unit ? !results.Exists((x) => x == unit) : false)
                    {
                        Box box = unit as Box;
                        if (box != null ? box.notAffect.helmet : false)
                            continue;

                        results.Add(unit);
                        
                    }
                }
                // Counted for every collider returned, including duplicates and immune boxes. The
                // hit effect therefore shows on any overlap, even when no unit is struck.
                hitsCount++;
            }

            if (hitsCount > 0)
                StartCoroutine(this.ShowHit((Vector2)transform.position + this.hitShow.offsetPosition));

            // Once results is non-empty, the earlier check stops further scans until
            // ClearOnHitResult empties the list.
            if (results.Count > 0) 
                StartCoroutine(this.ClearOnHitResult());
        }

        public void SetAnim(Guy player)
        {
            if (!IsActive) return;
            if (currentHelmet == null) return;

            currentHelmet.OnAnimationAbsolutely(player.mgAnims.CurrentClipName, player.mgAnims.CurrentClipIndex, player.mgAnims.CurrentClipTime);
        }

        private IEnumerator ClearOnHitResult()
        {
            if (this.results.Count > 0)
            {
                this.isHitSomething = true;
                foreach (var hit in this.results)
                    hit.OnHit(new HitMessage().SetPower(this.hits.power));
            }

            // The 0.1 s wait keeps results non-empty, so the same units are not struck again on
            // the next physics steps.
            yield return new WaitForSeconds(0.1f);
            this.results.Clear();
        }

        private IEnumerator ShowHit(Vector2 position)
        {
            var hitAnim = PoolManager.Instance.Pull(this.hitShow.hit, position, Quaternion.identity);
            yield return new WaitForSeconds(hitShow.time);
            PoolManager.Instance.Push(hitAnim);
        }
    }
}
