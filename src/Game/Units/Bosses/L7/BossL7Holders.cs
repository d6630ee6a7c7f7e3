/*
 * Reports the energy state of the two holder boxes found as children "holderL" and "holderR" in
 * Awake.
 */
using Calretro.Game.Units.Enemys;
using UnityEngine;

namespace Calretro.Game.Units.Bosses.L7
{
    public class BossL7Holders : MonoBehaviour
    {
        public bool isDestroyAll
        {
            get
            {
                // True only when neither holder has energy left.
                return !(holdLeft.IsEnergy || holdRight.IsEnergy);
            }
        }
        public bool isDestroyOne
        {
            get
            {
                // True once at least one holder has no energy, so it is also true whenever
                // isDestroyAll is.
                return !(holdLeft.IsEnergy && holdRight.IsEnergy);
            }
        }

        EnemySimpleBox holdLeft;
        EnemySimpleBox holdRight;

        #region MonoBehaviour method
        public void Awake()
        {
            holdLeft = transform.Find("holderL").GetComponent<EnemySimpleBox>();
            holdRight = transform.Find("holderR").GetComponent<EnemySimpleBox>();
        }

        #endregion
    }
}
