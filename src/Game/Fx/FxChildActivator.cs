/*
 * Each time this object is enabled, every listed child is looked up by name, put back to the local
 * position and rotation recorded on its first lookup, switched off, and switched on again after
 * its own time in seconds.
 */
using UnityEngine;
using System.Collections;
using System;

namespace Calretro.Game.Fx
{
    public class FxChildActivator : MonoBehaviour
    {

        [System.Serializable]
        public class Unit
        {
            public float time;
            public string unitName;
            private GameObject unit;

            /// <summary>
            /// Empty until the first successful lookup records the child's pose; later enables
            /// restore that pose.
            /// </summary>
            public Vector3? firstPosition { get; set; }

            public Quaternion? firstRotation { get; set; }

            public IEnumerator SwitchOnTime()
            {
                yield return new WaitForSeconds(time);
                // If no child was ever found for this name, the timer ends without activating
                // anything.
                if (unit != null)
                    unit.SetActive(true);
            }

            public void InitialSetings(Transform parent)
            {
                Transform t = parent.Find(unitName);
                if (t != null)
                {
                    if (firstPosition.HasValue)
                        t.localPosition = firstPosition.Value;
                    else
                        firstPosition = t.localPosition;

                    if (firstRotation.HasValue)
                        t.localRotation = firstRotation.Value;
                    else
                        firstRotation = t.localRotation;

                    unit = t.gameObject;
                    unit.SetActive(false);
                }
            }
        }
        public Unit[] units;
        public void OnEnable()
        {
            foreach (Unit u in units)
            {

                u.InitialSetings(transform);
                StartCoroutine(u.SwitchOnTime());
            }
        }
    }
}
