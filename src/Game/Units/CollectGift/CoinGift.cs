/*
 * A pickup that polls each frame for the player inside its radius, then credits coins once, hides
 * itself and shows a pooled effect for two seconds before returning it to the pool. The amount is
 * either fixed or drawn from the from/to range, and a subclass sends the coins to the shop balance
 * instead of the map tally.
 */
using System.Collections;
using UnityEngine;
using Calretro.Game.Unit;
using Calretro.Game.Singleton;
using Calretro.Game.SaveDatas.Map;

namespace Calretro.Game.Units.CollectGift
{
    public class CoinGift : MonoBehaviour, IUnitRoot
    {
        [System.Serializable]
        public struct CoinValue
        {
            public int from, to;
        }

        public GameObject showWhenCollect;//GO jaki zostanie wywolanie gdy bedziemy zbierac coins
        public CoinValue value;
        public float radius = 1f;

        public void OnDrawGizmosSelected()
        {
            Gizmos.color = Color.grey;
            Gizmos.DrawWireSphere(transform.position, radius);
        }

        /// <summary>
        /// Reverses the deactivation done in ShowCollect so the pickup can be collected again.
        /// </summary>
        public virtual void OnResurrection()
        {
            gameObject.SetActive(true);
            enabled = true;
            IsActive = true;
        }

        public bool IsActive { get; protected set; }
        /// <summary>
        /// Tests overlap against the player layer mask only, so other units inside the circle do
        /// not trigger collection.
        /// </summary>
        bool isGuyRange
        {
            get
            {
                return Physics2D.OverlapCircle(transform.position, radius, LayersManager.LAYER_MASK_PLAYER) != null;
            }
        }
        //IUnitRoot
        public virtual Vector3 Direction { get { return Vector3.zero; } set { } }
        public virtual bool isJumped { get { return false; } }
        public virtual bool isShoots { get { return false; } }
        public virtual bool IsMoved { get { return false; } }
        public virtual bool IsGrounded { get { return false; } }
        public virtual GameObject gObject { get { return gameObject; } }

        public void Start()
        {
            IsActive = true;
        }

        public void Update()
        {
            if (isGuyRange)
            {
                // Runs on PoolManager because ShowCollect deactivates this GameObject, which would
                // stop a coroutine hosted here. Disabling the component keeps Update from starting
                // it a second time.
                PoolManager.Instance.StartCoroutine(ShowCollect());
                enabled = false;
            }
        }

        protected virtual void AddCollectionCoins(int val)
        {
            SingleDontDestroy<MapManager>.instance.OnCollectCoins(val);
        }

        IEnumerator ShowCollect()
        {
            GameObject show = null;
            GameObject additional = null;
            if (showWhenCollect != null)
            {
                show = PoolManager.Instance.Pull(showWhenCollect
                    , transform.position
                    , Quaternion.identity);
            }

            // Equal bounds give a fixed amount and show no number child. Otherwise a value v is
            // drawn, and the effect must contain a child named after v: for example, v = 7
            // activates child "7".
            if (value.from - value.to == 0)
            {
                AddCollectionCoins(value.from);
            }
            else
            {
                int v = Utils.RandomRange(value.from, value.to);
                if (show != null)
                {
                    additional = show.transform.Find(v.ToString()).gameObject;
                    additional.SetActive(true);
                }
                AddCollectionCoins(v);
            }

            IsActive = false;
            gameObject.SetActive(false);
            yield return new WaitForSeconds(2f);

            if (additional) additional.SetActive(false);
            if (show) PoolManager.Instance.Push(show);
        }
    }

    public class CoinShopGift : CoinGift
    {
        protected override void AddCollectionCoins(int val)
        {
            // Saves at once so shop coins persist without a later save call.
            SingleDontDestroy<Calretro.Game.SaveDatas.Shop.ShopManager>.instance.OnAddedCoins(val);
            SingleDontDestroy<Calretro.Game.SaveDatas.Shop.ShopManager>.instance.Save();
        }
    }
}
