/*
 * At start, walks all groups and activates every non-null object listed in groups tagged android;
 * objects in groups with any other build version keep whatever active state the scene gave them.
 */
using UnityEngine;

namespace Calretro.Game.Fx
{
    public class FxActiveObiectBuild : MonoBehaviour
    {
        public enum BuildVersion
        {
            pc,
            android,
            ios,
            windowsPhone
        }
        [System.Serializable]
        public class UnitsGroup
        {
            public BuildVersion buildVersion;
            public GameObject[] units;
        }
        public UnitsGroup[] groups;
        public void Start()
        {
            foreach (UnitsGroup g in groups)
            {
                if (g.buildVersion == BuildVersion.android)
                {
                    foreach (GameObject u in g.units)
                    {
                        // Null slots in a group's array are skipped.
                        if (u != null)
                            u.SetActive(true);
                    }
                }
            }
        }
    }
}
