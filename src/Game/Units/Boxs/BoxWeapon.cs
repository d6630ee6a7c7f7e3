/*
 * A weapon crate that hands a random gun to the player who opens it. For players with a
 * multi-container, it closes itself again after a delay so it can be opened once more.
 */
using System.Collections;
using UnityEngine;
using Calretro.Game.Units.Player;

namespace Calretro.Game.Units.Boxs
{
    public class BoxWeapon : BoxGift
    {
        public const int SUPPORT_WAIT_COUNT = 3;

        public const float WAIT_TIME = 1f;//SECOND

        private int supportWait;

        public BoxWeapon()
            : base()
        { }

        public void OnStillBeOpen()
        {
            supportWait = SUPPORT_WAIT_COUNT;
        }

        public override void Start()
        {
            SetOpenCloseObjects(this.transform.Find("crate_gun").gameObject, other => {
                Guy guy = other.GetComponent<Guy>();
                if (guy != null)
                {
                    guy.mgGuns.OnRandomWeapon(this);
                    if (guy.mgMultiContainer != null)
                    {
                        StartCoroutine(WaitForNextClose());
                    }
                }
            });
        }

        IEnumerator WaitForNextClose()
        {
            OnStillBeOpen();
            // Counts down from SUPPORT_WAIT_COUNT: with 3, the checks see 3, 2, 1 and 0, so the
            // crate closes after four one-second waits. Calling OnStillBeOpen during the wait
            // restarts the count.
            do
            {
                yield return new WaitForSeconds(WAIT_TIME);
            }
            while (supportWait-- > 0);
            OnCloseAgain();
        }
    }
}
