using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Calretro.Game.Singleton;
using Calretro.Game.SteamAchievements;

namespace Calretro.Game.AchievementsUse.UI
{
    /// <summary>
    /// Shows a child object for a set time whenever the achievement manager raises its achievement
    /// event. Children are found by name: each child whose name equals an achievement's enum name
    /// acts as that achievement's popup.
    /// </summary>
    public class AchieveUI : SingleTemp<AchieveUI>
    {
        public float showTime = 2f;
        Dictionary<string, GameObject> unitsAchieve = new Dictionary<string, GameObject>();

        /// <summary>
        /// The handler is attached only if the manager already exists when this object is enabled.
        /// A manager created later is not subscribed to until the next enable.
        /// </summary>
        public void OnEnable()
        {
            if (SteamAchieveManager.instance != null)
            {
                SteamAchieveManager.instance.evtSetAchievement += EvtNewAchievement;
            }
        }

        public void OnDisable()
        {
            if (SteamAchieveManager.instance != null)
            {
                SteamAchieveManager.instance.evtSetAchievement -= EvtNewAchievement;
            }
        }

        public void Start()
        {
            foreach (Transform itUnit in transform)
            {
                // Dictionary.Add throws on a duplicate key, so two children with the same name
                // stop the registration.
                unitsAchieve.Add(itUnit.name, itUnit.gameObject);
            }
        }

        private void EvtNewAchievement(SteamAchieveManager.AchieveNames achieve)
        {
            GameObject unit;
            // Achievements with no child of the matching name are ignored silently.
            if (unitsAchieve.TryGetValue(achieve.ToString(), out unit))
            {
                StartCoroutine(ShowCollectedAchievement(unit));
            }
        }

        /// <summary>
        /// Overlapping shows of the same popup share one object. With showTime 2 and a second event
        /// 1 second later, the first coroutine hides the popup at 2 seconds, not at 3.
        /// </summary>
        private IEnumerator ShowCollectedAchievement(GameObject unit)
        {
            unit.SetActive(true);
            yield return new WaitForSeconds(showTime);
            unit.SetActive(false);
        }
    }
}
