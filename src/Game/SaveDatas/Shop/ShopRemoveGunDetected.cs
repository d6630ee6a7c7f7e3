/*
 * Every frame, looks for thrown guns inside a box around this object; for each one found it
 * removes one owned gun of that type and destroys the thrown object, then saves the shop once if
 * anything was removed.
 */
using Calretro.Game.Singleton;
using Calretro.Game.Units.Player.Guns;
using UnityEngine;

namespace Calretro.Game.SaveDatas.Shop
{
    public class ShopRemoveGunDetected : MonoBehaviour
    {

        public Vector2 positionArea;
        public Vector2 sizeArea;

        public void Start()
        {

        }

        public void OnDrawGizmos()
        {
            Gizmos.color = Color.white;
            // Draws the same box that Update tests, centred at positionArea offset by the object's
            // position.
            Gizmos.DrawWireCube(positionArea + (Vector2)transform.position, sizeArea);
        }

        public void Update()
        {
            // Corners are centre minus and plus half the size; with positionArea (1,0), sizeArea
            // (2,2) and the object at (10,5), the box spans (10,4) to (12,6).
            Collider2D[] finded = Physics2D.OverlapAreaAll(positionArea - sizeArea * 0.5f + (Vector2)transform.position, positionArea + sizeArea * 0.5f + (Vector2)transform.position);
            bool result = false;
            for (int i = 0; i < finded.Length; i++)
            {
                ThrowedGun thr = finded[i].GetComponent<ThrowedGun>();
                if (thr != null)
                {
                    // The results are combined with OR so that one save covers every removal made
                    // in this frame.
                    result |= SingleDontDestroy<ShopManager>.instance.RemoveGun(thr.throwedGun, thr.gameObject);
                }
            }
            if (result)
            {
                SingleDontDestroy<ShopManager>.instance.Save();
            }
        }
    }
}
