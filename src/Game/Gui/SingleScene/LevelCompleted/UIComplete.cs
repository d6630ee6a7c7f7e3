/*
 * Base for the level-completed counters; each instance follows its parent's Animator through a
 * small coroutine state machine. It waits until layer 0 plays the result state, hides the virtual
 * controls and calls ShowResult one frame later. It then waits until the Guy_Completed bool clears
 * to restore the controls and call HideResult. Subclasses supply only ShowResult and HideResult,
 * and they can use txt when a count child exists.
 */
using Calretro.Game.Fx;
using Calretro.Game.Inputs.VControl;
using Calretro.Game.SaveDatas.Map;
using Calretro.Game.Singleton;
using Calretro.Game.State;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using IStateMethod = System.Collections.Generic.IEnumerator<bool>;

namespace Calretro.Game.Gui.SingleScene.LevelCompleted
{
    public abstract class IUIComplete : MonoBehaviour
    {
        const string NAME_SHOW_RESULT = "Fade_complete_wait";
        const string BOOL_GUY_COMPLETED = "Guy_Completed";

        /// <summary>
        /// Text on an optional child named count; it is null when that child is missing, so
        /// subclasses that write to it need the child.
        /// </summary>
        protected Text txt;

        Animator anim;

        States states;

        protected bool isUIVisible { get { return anim.GetCurrentAnimatorStateInfo(0).IsName(NAME_SHOW_RESULT); } }
        protected bool isComplete { get { return anim.GetBool(BOOL_GUY_COMPLETED); } }

        //==========================================================================

        public virtual void Start()
        {
            Transform count = transform.Find("count");
            if (count != null) txt = count.GetComponent<Text>();

            // The parent's Animator drives both isUIVisible and isComplete.
            anim = transform.parent.GetComponent<Animator>();
            states = new States(StIdle);
        }

        public virtual void Update()
        {
            // states is created in Start, which Unity runs before this object's first Update.
            states.Update();
        }

        //==========================================================================

        protected virtual IStateMethod StIdle()
        {
            if (VControl.instance != null) VControl.instance.OnHideOff();
            while (true)
            {
                if (isUIVisible)
                {
                    states.SetState(StShowResult);
                    break;
                }
                yield return true;
            }
        }

        protected virtual IStateMethod StShowResult()
        {
            if (VControl.instance != null) VControl.instance.OnHideOn();
            yield return true; // the exit's FinishLevel runs on the same animator state: read what it recorded
            ShowResult();
            while (true)
            {
                if (!isComplete)
                {
                    states.SetState(StHideResult);
                    break;
                }

                yield return true;
            }
        }

        protected virtual IStateMethod StHideResult()
        {
            if (VControl.instance != null) VControl.instance.OnHideOff();
            // Stays in this state for the rest of the object's life; nothing here shows the result
            // again.
            HideResult();
            while (true) yield return true;
        }

        //==========================================================================

        public abstract void ShowResult();
        public abstract void HideResult();
    }
}
