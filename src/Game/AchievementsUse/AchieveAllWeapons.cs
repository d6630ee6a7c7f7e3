/*
 * Grants a configured achievement when every name in allGuns appears among the shop's collected
 * guns. It waits 0.1 seconds, skips when the achievement is already held, and does nothing if no
 * shop manager exists.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Calretro.Game.Singleton;
using Calretro.Game.SteamAchievements;
using Calretro.Game.SaveDatas.Shop;

namespace Calretro.Game.AchievementsUse
{
    public class AchieveAllWeapons : MonoBehaviour
    {
        public SteamAchieveManager.AchieveNames achievement;
        public string[] allGuns;

        public IEnumerator Start()
        {
            yield return new WaitForSeconds(0.1f);
            if (SteamAchieveManager.instance
                && SteamAchieveManager.instance.IsAchieve(achievement))
                yield break;

            if (ShopManager.instance)
            {
                List<string> gunCollected = ShopManager.instance.allCollectedGuns;
                int countCollected = 0;
                // Each listed name is counted once when found, so a name that appears twice in
                // allGuns counts twice.
                foreach (string itGun in allGuns)
                {
                    if (gunCollected.Contains(itGun))
                        countCollected++;
                }

                // An empty allGuns gives 0 >= 0, so the achievement is granted as soon as a shop
                // manager exists.
                if (countCollected >= allGuns.Length
                    && SteamAchieveManager.instance)
                {
                    SteamAchieveManager.instance.OnAchieve(achievement);
                }
            }
        }
    }
}
