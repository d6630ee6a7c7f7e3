/*
 * Keeps a virtual-control button visible only when it is needed. About once a second it checks the
 * preference to always show virtual controls and the count of connected control pads. If either
 * calls for the button, it switches on its Image, its "ico" child and its Button. Otherwise it
 * switches all three off.
 */
using UnityEngine;
using UnityEngine.UI;
using Calretro.Game.Inputs.MusicSound;
using Calretro.Game.Singleton;
using Calretro.Game.ControlPad;

namespace Calretro.Game.GUI
{
    /// <summary>
    /// Скрыть или показать элемент интерфейса при просинии.
    /// </summary>
    public class UIShowHIdeWhenControll : MonoBehaviour
    {
        #region Private Vars

        private Image img;
        private GameObject ico;
        private Button button;

        /// <summary>
        /// Next Time.time at which the check may run; because it starts at 0, the first Update runs
        /// the check at once.
        /// </summary>
        private float time;

        #endregion

        #region Implemented Monobehaviour

        public void Start()
        {
            img = GetComponent<Image>();
            button = GetComponent<Button>();
            ico = transform.Find( "ico" ).gameObject;
        }

        public void Update()
        {
            if( Time.time > time )
            {
                // Limits the check to once per second: a check at 3.2 s sets the next one for
                // after 4.2 s.
                time = Time.time + 1f;

                if( ( SingleDontDestroy<Preferency>.instance != null && SingleDontDestroy<Preferency>.instance.vcontrolAlwayShow ) || SingleDontDestroy<ControlPadManager>.instance.controllsCount < 1 )
                {
                    img.enabled = true;
                    ico.SetActive( true );
                    button.enabled = true;
                }
                else
                {
                    img.enabled = false;
                    ico.SetActive( false );
                    button.enabled = false;
                }
            }
           

        }

        #endregion
    }
}
