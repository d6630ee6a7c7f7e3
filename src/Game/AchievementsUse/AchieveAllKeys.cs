/*
 * Grants a configured achievement once the map's collected blueprint names reach a set count.
 * After a 0.1 second delay it checks the result against the achievement manager and does nothing
 * if the achievement is already held.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Calretro.Game.SteamAchievements;
using Calretro.Game.SaveDatas.Map;

namespace Calretro.Game.AchievementsUse
{
    public class AchieveAllKeys : MonoBehaviour
    {
        public SteamAchieveManager.AchieveNames achievement;
        public int allKeysCountMax = 29;

        public IEnumerator Start()
        {
            yield return new WaitForSeconds(0.1f);
            if (SteamAchieveManager.instance
                && SteamAchieveManager.instance.IsAchieve(achievement))
                yield break;

            List<string> blueprints = MapManager.instance.allCollectBlueprintNames;
            // With the default 29, a list holding 29 or more names passes. The grant also needs
            // the achievement manager to exist.
            if (blueprints.Count >= allKeysCountMax
                && SteamAchieveManager.instance)
            {
                SteamAchieveManager.instance.OnAchieve(achievement);
            }
        }
    }
}
