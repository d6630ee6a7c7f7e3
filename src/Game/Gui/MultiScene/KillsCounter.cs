/*
 * Shows a kill tally as a row of child mark objects, lighting the first N and hiding the rest, and
 * reports whether the tally has reached the kill target held by the UnlockKnifeAndGrenade
 * singleton.
 */
namespace Calretro.Game.Gui.MultiScene
{
    using Calretro.Game.Inputs;
    using Calretro.Game.Singleton;
    using Calretro.Game.Units.Player;
    using System.Collections.Generic;
    using UnityEngine;

    public class KillsCounter : MonoBehaviour 
    {
        /// <summary>
        /// Child marks in name order "1", "2" and so on, filled in Awake, so killCount must not be
        /// assigned before Awake has run.
        /// </summary>
        private GameObject[] marks;

        private int _killCount;
        public int killCount
        {
            get
            {
                return _killCount;
            }
            set
            {
                _killCount = value;
                // Clamped to the number of marks: with 5 marks, setting 7 stores 5 and lights all
                // five; a negative value is stored as is and lights none.
                if (_killCount > marks.Length)
                {
                    _killCount = marks.Length;
                }
                int cnt = 0;
                for (cnt = 0; cnt < _killCount; cnt ++)
                {
                    marks[cnt].SetActive(true);
                }
                for (; cnt < marks.Length; cnt ++)
                {
                    marks[cnt].SetActive(false);
                }
            }
        }
        public bool isKillsMax
        {
            get
            {
                return killCount >= SingleTemp<UnlockKnifeAndGrenade>.instance.killToWin;
            }
        }
        private void Awake()
        {
            List<GameObject> children = new List<GameObject>();
            Transform child = null;
            for (int cnt = 0, max = transform.childCount; cnt < max; cnt ++)
            {
                // Children are looked up by the names "1" to childCount, so a child named outside
                // that range is skipped and the array shrinks.
                child = transform.Find((cnt + 1).ToString());
                if (child != null)
                {
                    children.Add(child.gameObject);
                    child.gameObject.SetActive(false);
                }
            }
            marks = children.ToArray();

            MultiPlayerControl.isLock = false;
        }
    }
}
