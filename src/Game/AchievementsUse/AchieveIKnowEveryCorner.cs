/*
 * Grants a meta achievement once each achievement listed in cornersAchieve is recorded in the
 * local achievement store. It waits 0.1 seconds, skips if the meta achievement is already held,
 * and looks each corner up by its enum name.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Calretro.Game.SteamAchievements;
using Calretro.Game.SaveDatas.Achieve;

namespace Calretro.Game.AchievementsUse
{
    public class AchieveIKnowEveryCorner : MonoBehaviour
    {
        public SteamAchieveManager.AchieveNames achievement;
        public SteamAchieveManager.AchieveNames[] cornersAchieve;

        public IEnumerator Start()
        {
            yield return new WaitForSeconds(0.1f);
            if (SteamAchieveManager.instance
                && SteamAchieveManager.instance.IsAchieve(achievement))
                yield break;

            // A null or empty list, or a missing local store, never grants.
            if (cornersAchieve != null
                && cornersAchieve.Length > 0
                && AchieveLocal.instance)
            {
                // Counts down from the list length, one step per corner found in the local record.
                // For example, three corners with all three recorded reach 0 and grant. A
                // duplicated entry that is recorded decrements twice.
                int countAchieve = cornersAchieve.Length;
                foreach (var itAchievementType in cornersAchieve) { 
                    if (AchieveLocal.instance.IsAchievementExist(itAchievementType.ToString()))
                    {
                        countAchieve--;
                    }
                }

                if (countAchieve < 1
                    && SteamAchieveManager.instance)
                {
                    SteamAchieveManager.instance.OnAchieve(achievement);
                }
            }
        }
    }
}
