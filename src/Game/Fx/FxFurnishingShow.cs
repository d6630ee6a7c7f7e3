/*
 * Every two seconds, switches on each inactive child whose name ShopManager reports as a
 * furnishing, and stops polling once the number of children switched on by this loop reaches the
 * child count.
 */
using UnityEngine;
using System.Collections;
using Calretro.Game.Singleton;
using Calretro.Game.SaveDatas.Shop;
namespace Calretro.Game.Fx
{
    public class FxFurnishingShow : MonoBehaviour
    {
        public IEnumerator Start()
        {
            int countShow = 0;
            do
            {
                foreach (Transform t in transform)
                {
                    if (!t.gameObject.activeSelf && SingleDontDestroy<ShopManager>.instance.IsFurnishing(t.name))
                    {
                        t.gameObject.SetActive(true);
                        countShow++;
                    }
                }
                yield return new WaitForSeconds(2);
            } while (countShow < transform.childCount);
        }
    }
}
