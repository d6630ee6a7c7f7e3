/*
 * Runs a yes/no confirmation inside a pause stripe as a coroutine state machine, timed with
 * Time.unscaledTime, which Time.timeScale does not affect. Setting isShow opens it on No. The
 * parent UIPauseStripe supplies the move direction, the A press and the arrow effects; left
 * selects Yes and right selects No. Callers read usedResult: wait while undecided, no after A on
 * No, and yes after A on Yes, which also locks the chooser in StOnExit.
 */
using Calretro.Game.State;
using System.Collections.Generic;
using UnityEngine;
using IStateMethod = System.Collections.Generic.IEnumerator<bool>;

namespace Calretro.Game.Gui.SingleScene.Pause
{
	public class UIPauseChoose : MonoBehaviour
	{
        public AudioSource audioClick;

        /// <summary>
        /// Arrow emphasis applied during a change: the scale, the colour, and how many unscaled
        /// seconds it lasts.
        /// </summary>
        public float sizeOnChange = 1.2f;
        public Color colorOnChange = Color.red;
        public float timeOnChange = 0.25f;


        private GameObject txtYes;
        private GameObject txtNo;
        private GameObject frame;

        private States state;

        private UIPauseStripe parent;


        //===========================================
        private UsedResult _usedResult = UsedResult.wait;
        public UsedResult usedResult { get { return _usedResult; } private set { _usedResult = value; } }
        //===========================================

        public bool isShow { get; set; }


        //===========================================

        public void Awake()
        {
            txtYes = transform.Find("yes").gameObject;
            txtNo = transform.Find("no").gameObject;
            frame = transform.Find("frame").gameObject;
            parent = transform.parent.GetComponent<UIPauseStripe>();
        }
        public void Start()
        {
            state = new States(StIdle, false);
        }
        public void Update()
        {
            if (state != null) state.Update();
        }


        //===========================================

        private IStateMethod StIdle()
        {
            // Each return to idle resets the result and hides both answers and the frame.
            usedResult = UsedResult.wait;


            txtYes.SetActive(false);
            txtNo.SetActive(false);
            frame.SetActive(false);

            while (true)
            {
                if (isShow)
                {
                    state.SetState(StFirstShow);
                    break;
                }

                yield return true;
            }
        }



        private IStateMethod StFirstShow()
        {
            txtYes.SetActive(false);
            txtNo.SetActive(true);
            frame.SetActive(true);

            // Spends one frame on the No display before StIdleNo starts reading input.
            yield return true;
            state.SetState(StIdleNo);
        }
        private IStateMethod StIdleYes()
        {
            usedResult = UsedResult.wait;

            while(true)
            {
                if(parent.moveDirection > 0)
                {
                    state.SetState(StChangeToNo);
                    break;
                }
                if (!isShow)
                {
                    state.SetState(StIdle);
                    break;
                }

                if(parent.isPressA)
                {
                    // Confirming Yes ends in StOnExit, which no code in this class leaves, so
                    // usedResult stays yes.
                    usedResult = UsedResult.yes;

                    state.SetState(StOnExit);
                    break;
                }
                yield return true;
            }
        }
        private IStateMethod StIdleNo()
        {
            usedResult = UsedResult.wait;

            while (true)
            {
                if (parent.moveDirection < 0)
                {
                    state.SetState(StChangeToYes);
                    break;
                }
                if (!isShow)
                {
                    state.SetState(StIdle);
                    break;
                }
                // A on No records the answer but keeps listening, so moving to Yes afterwards
                // resets it to wait through StIdleYes.
                if(parent.isPressA)
                {
                    usedResult = UsedResult.no;
                }

                yield return true;
            }
        }



        private IStateMethod StChangeToYes()
        {
            txtYes.SetActive(true);
            txtNo.SetActive(false);

            // Example: with timeOnChange 0.25 and unscaledTime 10.0, the left arrow stays
            // emphasised until 10.25.
            float time = Time.unscaledTime + timeOnChange;
            parent.OnShowArrowLeft(sizeOnChange, colorOnChange);
            do { yield return true; }
            while (Time.unscaledTime < time);
            parent.OnShowArrowLeftNormal();

            // Then holds until parent.isMovePress is false before the next idle state reads input.
            do { yield return true; }
            while (parent.isMovePress);

            state.SetState(StIdleYes);
        }
        private IStateMethod StChangeToNo()
        {
            txtNo.SetActive(true);
            txtYes.SetActive(false);


            float time = Time.unscaledTime + timeOnChange;
            parent.OnShowArrowRight(sizeOnChange, colorOnChange);
            do { yield return true; }
            while (Time.unscaledTime < time);
            parent.OnShowArrowRightNormal();

            do { yield return true; }
            while (parent.isMovePress);

            state.SetState(StIdleNo);
        }


        private IStateMethod StOnExit()
        {
            while (true) yield return true;
        }



        //=================================================================================

        public enum UsedResult
        {
            /// <summary>
            /// wait is 0, yes is 1 and no is 2.
            /// </summary>
            wait = 0, yes, no
        }
        

        
	}
}
