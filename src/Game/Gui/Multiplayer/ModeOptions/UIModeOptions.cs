/*
 * Owns the multiplayer mode-options overlay. It finds the death and race UIModeMatch panels among
 * its children, loads the Modesdoc once in Start and hands it to both. The Animator's "showMode"
 * flag opens and closes the overlay, and the named animator states let other scripts tell whether
 * it is fully open or fully closed. While the overlay is closed, Escape or the B button fades out
 * and returns to the main menu.
 */
using Calretro.Game.Fx;
using Calretro.Game.Gui.Multiplayer.ModeOptions.XML;
using Calretro.Game.Inputs;
using Calretro.Game.Singleton;
using UnityEngine;


namespace Calretro.Game.Gui.Multiplayer.ModeOptions
{
    public class UIModeOptions : SingleTemp<UIModeOptions>
    {
        private UIModeMatch death;
        private UIModeMatch race;
        private Animator anim;

        private Animator fadeOut;
        private bool waitForFadeOut;

        #region Properties
        public Modesdoc modes
        {
            get;
            private set;
        }
        public bool isVisible
        {
            // Reports the requested flag, not the finished animation; isHideAnimState and
            // isShowAnimState are the ones to wait on.
            get { return anim.GetBool("showMode"); }
            set { anim.SetBool("showMode", value); }
        }
        public bool isHideAnimState
        {
            get
            {
                // Only the base layer, index 0, is inspected.
                return anim.GetCurrentAnimatorStateInfo(0).IsName("Mode_Options_Idle");
            }
        }
        public bool isShowAnimState
        {
            get
            {
                return anim.GetCurrentAnimatorStateInfo(0).IsName("Mode_Options_open");
            }
        }
        #endregion

        public void OnShowMatch(MatchTypes type)
        {
            // Only death and race have panels; any other type opens the overlay without showing
            // either of them.
            isVisible = true;
            switch (type)
            {
                case MatchTypes.death: death.isShow = true; race.isShow = false; break;
                case MatchTypes.race: race.isShow = true; death.isShow = false; break;
            }
        }
        public override void Awake()
        {
            base.Awake();
            anim = GetComponent<Animator>();

            UIModeMatch value = null;
            foreach (Transform tr in transform)
            {
                value = tr.GetComponent<UIModeMatch>();
                if (value != null)
                {
                    // If several children share a type, the last one found is kept.
                    switch (value.type)
                    {
                        case MatchTypes.death: death = value; break;
                        case MatchTypes.race: race = value; break;
                    }
                }
            }
        }
        public void Start()
        {
            // Both panels start hidden and are shown only through OnShowMatch.
            death.isShow = false;
            race.isShow = false;

            fadeOut = GameObject.Find("FADE_IN_menu").GetComponent<Animator>();
            waitForFadeOut = false;

            modes = Modesdoc.Load();
            death.Initiation(modes);
            race.Initiation(modes);
        }
        public void Update()
        {
            // Once the fade has started, input is ignored and each Update only polls until the
            // fade animator reaches "fade_in_menu_on", then loads "menu_main".
            if (waitForFadeOut)
            {
                if (fadeOut.GetCurrentAnimatorStateInfo(0).IsName("fade_in_menu_on"))
                {
                    FxLoaderView.LoadScene("menu_main");
                }
                return;
            }
            if (Input.GetKey(KeyCode.Escape) ||
                SingleDontDestroy<InputControl>.instance.controlHandling.IsButton("B"))
            {
                // Leaving only from the closed idle state lets Escape inside an open panel go to
                // UIModeMatch's back handling instead.
                if (isHideAnimState)
                {
                    waitForFadeOut = true;
                    fadeOut.SetBool("start", true);
                    SingleDontDestroy<Music.MusicManager>.instance.OnLevelMusicEnd();
                }
            }
        }
    }
}
