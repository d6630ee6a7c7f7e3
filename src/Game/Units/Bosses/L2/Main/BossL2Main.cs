/*
 * Controls the boss body's animations and effect children. BossL2 and BossL2Track call its On
 * methods, several of which run short Unity coroutines that show an object for a set time and then
 * hide it. Start finds its named children and wires the back engine's destroy event to the boss.
 * OnDrillAllDestroy passes the drill child's report up to BossL2.
 */
using Calretro.Game.Unit;
using Calretro.Game.Units.Enemys;
using System.Collections;
using UnityEngine;

namespace Calretro.Game.Units.Bosses.L2.Main
{
    public class BossL2Main : MonoBehaviour
    {
        private Animator anim;

        private GameObject dropColumn;
        private GameObject drill;
        private GameObject backCover;
        private GameObject backEngine;
        private GameObject exhaustFire;

        /// <summary>
        /// Number of OnTryShowDropColum calls left before the drop column shows; Start sets it from
        /// randomShowDropColumn and it is set again after each showing.
        /// </summary>
        private int countTryShowDropColumn;

        public BossL2 boss { get; private set; }
        private int randomShowDropColumn
        {
            get
            {
                return Utils.RandomRange(1, 2);
            }
        }

        public void OnAnimRotateLeft()
        {
            StartCoroutine(AnimRotate("rotLeft"));
        }

        public void OnAnimRotateRight()
        {
            StartCoroutine(AnimRotate("rotRight"));
        }

        public void OnAnimMadnessLeft()
        {
            anim.SetBool("madnessLeft", true);
        }

        public void OnAnimMadnessRight()
        {
            anim.SetBool("madnessRight", true);
        }

        public void OnAnimMadnessWait()
        {
            anim.SetBool("madnessLeft", false);
            anim.SetBool("madnessRight", false);
        }

        public void OnAnimCharge(bool val)
        {
            anim.SetBool("charge", val);
        }

        public void OnAnimDrill(bool val)
        {
            anim.SetBool("drill", val);
        }

        /// <summary>
        /// StNormalIdle calls this on each entry. When the count reaches zero the column shows for
        /// dropColumnShowTime, and the count is set again only once the column hides.
        /// </summary>
        public void OnTryShowDropColum()
        {
            if (--countTryShowDropColumn <= 0)
            {
                StartCoroutine(ShowDropColumn());
            }
        }

        public void OnDrillAllDestroy()
        {
            boss.OnAllDrillDestroy();
        }

        /// <summary>
        /// The activeSelf check makes the swap happen once; later calls do nothing.
        /// </summary>
        public void OnShowEngine()
        {
            if (!backEngine.activeSelf)
            {
                backCover.SetActive(false);
                backEngine.SetActive(true);
            }
        }

        public void OnShowExhaustFire(float time)
        {
            StartCoroutine(ShowExhaustFire(time));
        }

        public void OnHideDrill()
        {
            StartCoroutine(HideDestroyedDrill());
        }

        public void Start()
        {
            boss = transform.parent.GetComponent<BossL2>();
            drill = transform.Find("drill_main").gameObject;
            anim = GetComponent<Animator>();
            dropColumn = transform.Find("drop_column").gameObject;
            backCover = transform.Find("back_cover").gameObject;
            backEngine = transform.Find("back_engine").gameObject;
            exhaustFire = transform.Find("exhaust_fire").gameObject;
            countTryShowDropColumn = randomShowDropColumn;
            // Needs a back_engine/engine child with a UnitBase; its destroy event sets BossL2's
            // back-engine marker.
            backEngine.transform.Find("engine").GetComponent<UnitBase>().evtDestroyUnit += boss.OnBackEngineDestroy;
        }

        /// <summary>
        /// Keeps the rotate bool on, checked each frame, until the base layer leaves stop_norotate,
        /// then clears it so the bool works as a one-shot request.
        /// </summary>
        private IEnumerator AnimRotate(string name)
        {
            anim.SetBool(name, true);
            yield return new WaitWhile(() => anim.GetCurrentAnimatorStateInfo(0).IsName("stop_norotate"));
            anim.SetBool(name, false);
        }

        private IEnumerator ShowDropColumn()
        {
            dropColumn.SetActive(true);
            yield return new WaitForSeconds(boss.normalAttack.dropColumnShowTime);
            dropColumn.SetActive(false);
            countTryShowDropColumn = randomShowDropColumn;
        }

        /// <summary>
        /// Started when madness begins; the drill body disappears after timeWhenHideDestroyDrill.
        /// </summary>
        private IEnumerator HideDestroyedDrill()
        {
            yield return new WaitForSeconds(boss.wallAttack.timeWhenHideDestroyDrill);
            drill.SetActive(false);
        }

        private IEnumerator ShowExhaustFire(float time)
        {
            exhaustFire.SetActive(true);
            yield return new WaitForSeconds(time);
            exhaustFire.SetActive(false);
        }
    }
}
