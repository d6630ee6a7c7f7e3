/*
 * Counts destroyed drill parts and reports them to the boss. Start subscribes to the destroy event
 * of every direct child that has an EnemySimpleBox. Each destruction is passed on as a single
 * drill loss, except the one that brings the count up to the number of drills, which is reported
 * as all drills destroyed instead.
 */
using Calretro.Game.Unit;
using Calretro.Game.Units.Enemys;
using System.Collections.Generic;
using UnityEngine;

namespace Calretro.Game.Units.Bosses.L2.Main
{
    public class BossL2MainDrill : MonoBehaviour
    {
        private List<EnemySimpleBox> drill = new List<EnemySimpleBox>();
        private BossL2Main main;
        private int drillDestroyCount;

        public void Start()
        {
            EnemySimpleBox esb = null;
            foreach (Transform tr in transform)
            {
                esb = tr.GetComponent<EnemySimpleBox>();
                if (esb != null)
                {
                    drill.Add(esb);
                    esb.evtDestroyUnit += EvtDrillDestroy;
                }
            }

            main = transform.parent.GetComponent<BossL2Main>();

            drillDestroyCount = 0;
        }

        /// <summary>
        /// With three drills, the first two report OnDrillDestroy and the third reports only
        /// OnDrillAllDestroy.
        /// </summary>
        private void EvtDrillDestroy(UnitBase ub)
        {

            if (++drillDestroyCount >= drill.Count)
            {
                main.OnDrillAllDestroy();
            }
            else
            {
                main.boss.OnDrillDestroy();
            }
        }

    }
}
