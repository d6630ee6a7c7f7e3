/*
 * Polls a set of watched objects every quarter second and switches a target on once enough of them
 * are active. With canInactive set, LookUnit and LookUnitInactive restart each other, so the
 * target goes off when the condition fails and on again when it returns.
 */
using UnityEngine;
using System.Collections;

namespace Calretro.Game.Fx
{
    public class FxActiveWhenAllActive : MonoBehaviour
    {
        public int minCountToActive;
        public GameObject[] lookUnits;
        /// <summary>
        /// Needs at least one active object; with minCountToActive zero or less every object must
        /// be active, otherwise the count must reach minCountToActive. Three objects, two active:
        /// min 0 gives false, min 2 gives true.
        /// </summary>
        private bool isAllActive
        {
            get
            {
                int c = 0;
                foreach (GameObject u in lookUnits)
                {
                    if (u.activeSelf)
                        c++;
                }
                if (minCountToActive <= 0)
                    return c > 0 && c == lookUnits.Length;
                return c > 0 && c >= minCountToActive;
            }
        }
        [System.Serializable]
        public class ToActive
        {
            public GameObject unit;
            [Tooltip("czas po ktorym objekt sie aktywuje")]
            public float timeToActive;
            [Tooltip("jesli aktywne to deaktywacja objektu do sprawdzenia deaktywuje target")]
            public bool canInactive;
        }
        public ToActive toActive;
        public void Start()
        {

            StartCoroutine(LookUnit());
        }
        IEnumerator LookUnit()
        {
            while (true)
            {
                if (isAllActive)
                {
                    // Delays of 0.05 seconds or less, of either sign, mean the target is switched
                    // on at once.
                    if (Mathf.Abs(toActive.timeToActive) > 0.05f)
                        StartCoroutine(TimeToActive());
                    else
                        toActive.unit.SetActive(true);
                    break;
                }
                else
                {
                    yield return new WaitForSeconds(0.25f);
                }
            }
            if (toActive.canInactive)
                StartCoroutine(LookUnitInactive());
        }
        IEnumerator TimeToActive()
        {
            yield return new WaitForSeconds(Mathf.Abs(toActive.timeToActive));
            // With canInactive set, the condition is checked again after the wait.
            if (!toActive.canInactive || isAllActive)
                toActive.unit.SetActive(true);
        }
        IEnumerator LookUnitInactive()
        {
            while (true)
            {
                if (!isAllActive)
                {
                    toActive.unit.SetActive(false);
                    break;
                }
                else
                {
                    yield return new WaitForSeconds(0.25f);
                }
            }
            if (toActive.canInactive)
                StartCoroutine(LookUnit());
        }
    }
}
