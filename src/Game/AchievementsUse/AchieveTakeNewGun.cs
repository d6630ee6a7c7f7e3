/*
 * Grants a configured achievement once the player owns any gun outside the basicGuns list. It
 * waits 0.1 seconds, skips if the achievement is already held, and needs a shop manager.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Calretro.Game.Singleton;
using Calretro.Game.SteamAchievements;
using Calretro.Game.SaveDatas.Shop;

namespace Calretro.Game.AchievementsUse
{
    public class AchieveTakeNewGun : MonoBehaviour
    {
        public SteamAchieveManager.AchieveNames achievement;
        public string[] basicGuns;

        public IEnumerator Start()
        {
            yield return new WaitForSeconds(0.1f);
            if (SteamAchieveManager.instance
                && SteamAchieveManager.instance.IsAchieve(achievement))
                yield break;

            if (ShopManager.instance)
            {
                List<string> gunCollected = ShopManager.instance.allCollectedGuns;
                foreach (string itGunBasic in basicGuns)
                {
                    // List.Remove drops only the first occurrence of each basic name. Whatever is
                    // left is treated as a non-basic gun.
                    gunCollected.Remove(itGunBasic);
                }

                // For example, collected {pistol, shotgun} with basic {pistol} leaves one entry,
                // so the achievement is granted.
                if (gunCollected.Count > 0
                    && SteamAchieveManager.instance)
                {
                    SteamAchieveManager.instance.OnAchieve(achievement);
                }
            }
        }
    }
}
