/*
 * Drives the co-op in-game HUD. It keeps a name-ordered list of per-player panels, and a panel is
 * claimed by a player id when a guy joins. Every per-player update is routed to the matching panel
 * by that id. Deaths are queued oldest first: when every claimed panel's guy is dead, a coroutine
 * plays the fade and reloads the level, and a resurrection point revives the guy who died
 * earliest. Cash is a single shared counter shown in one text field.
 */
using Calretro.Game.Fx;
using Calretro.Game.Gui;
using Calretro.Game.Gui.GameGUI.Fuel;
using Calretro.Game.Gui.GameGUI.Grenades;
using Calretro.Game.Singleton;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Calretro.Game.GUI.CoOp.GameUI
{
    public class UIPlayersManager : GUIManager
    {
        public Animator fade;
        /// <summary>
        /// Dead guys in order of death; resurrection pops from the front, and the count is compared
        /// with the claimed panels to detect that everyone is down.
        /// </summary>
        LinkedList<Units.Player.Guy> guyDies = new LinkedList<Units.Player.Guy>();

        /// <summary>
        /// Panels sorted by object name in Awake; a panel whose playerID is -1 is still free.
        /// </summary>
        List<UIUnitPlayer> uiPlayers;

        public override bool isSomeoneDies
        {
            get
            {
                return this.guyDies.Count > 0;
            }
        }

        public virtual int cashCount
        {
            get
            {
                int result = 0;

                if (this.uiCach != null)
                {
                    // Reads cash back from the displayed text; SetCachCount always writes an int's
                    // ToString, so for example "120" parses back to 120.
                    result = int.Parse(this.uiCach.Text);
                }

                return result;
            }
        }

        public override void Awake()
        {
            base.Awake();

            // Only the singleton instance builds the panel list; for any other instance uiPlayers
            // stays null.
            if (SingleTemp<GUIManager>.instance == this)
            {
                this.uiPlayers = Utils.ToList<UIUnitPlayer>(this.transform).OrderBy(u => u.name).ToList();
            }
        }

        // Use this for initialization
        public void Start()
        {
            // Carried-over cash is restored only when the persistent container holds a boxed int
            // and the level just loaded is the one it was stored for; for example, a container of
            // 50 with a matching scene name shows 50, and any other case shows 0.
            if (SingleDontDestroy<ContainerMulti.ContainerMulitPlayer>.instance.container != null && SingleDontDestroy<ContainerMulti.ContainerMulitPlayer>.instance.container is int)
            {
                if (SingleDontDestroy<ContainerMulti.ContainerMulitPlayer>.instance.nextSceneName == Application.loadedLevelName)
                {
                    this.SetCachCount(null, (int)SingleDontDestroy<ContainerMulti.ContainerMulitPlayer>.instance.container);
                }
                else
                {
                    this.SetCachCount(null,0);
                }
            }
            else
            {
                this.SetCachCount(null, 0);
            }
        }

        //
        // Interface
        //

        public override void GuySayHello(Units.Player.Guy guy)
        {
            // The first free panel in name order goes to the arriving guy; if every panel is
            // taken, that guy gets no panel.
            var find = this.uiPlayers.Find(g => g.playerID == -1);

            if (find != null)
            {
                find.playerID = guy.id;
                find.gameObject.SetActive(true);
            }
        }

        public override void GuyDie(Units.Player.Guy guy)
        {
            var find = this.uiPlayers.Find(g => g.playerID == guy.id);

            if (find != null)
            {
                find.GuyDie();
                // Only guys that own a panel are queued, so only they count toward the wipe check.
                this.guyDies.AddLast(guy);

                // Claimed panels stay claimed after death, so this counts dead and living players
                // alike; with two panels claimed, the second death triggers the reload.
                var onlinePlayer = this.uiPlayers.Where(g => g.playerID > -1).Count();

                if (this.guyDies.Count == onlinePlayer)
                {
                    StartCoroutine(this.ReloadLevel());
                }
            }
        }

        IEnumerator ReloadLevel()
        {
            // The one-second pause lets the last death play out before the fade starts.
            yield return new WaitForSeconds(1f);

            // Sets the fade flag, then polls every quarter second until the animator reaches
            // "Fade_wait", so the scene is reloaded only behind a fully faded screen.
            fade.SetBool("allDie", true);
            AnimatorStateInfo stateInfo;

            do
            {
                yield return new WaitForSeconds(0.25f);
                stateInfo = fade.GetCurrentAnimatorStateInfo(0);
            }
            while (!stateInfo.IsName("Fade_wait"));

            FxLoaderView.LoadScene(FxLoaderView.currentLevelName);
        }

        public override void GuyFindToResurrect(Vector3 resPosition)
        {
            if (this.guyDies.Count > 0)
            {
                // The earliest death is revived first; it leaves the queue only when its panel is
                // found.
                var guy = this.guyDies.First.Value;
                var find = this.uiPlayers.Find(g => g.playerID == guy.id);

                if (find != null)
                {
                    find.GuyResurrect();
                    guy.OnCoOpResurrect(resPosition);

                    this.guyDies.RemoveFirst();
                }
            }
        }

        //
        // Clone
        //

        public override void SetClonerActive(Units.Player.Guy guy, bool val)
        {
            var find = this.uiPlayers.Find(g => g.playerID == guy.id);

            if (find != null)
            {
                find.SetClonerActive(val);
            }
        }

        //
        // Cach
        //

        public override void SetCachCount(Units.Player.Guy guy, int val)
        {
            // The guy argument is ignored because cash is shared by all players.
            if (this.uiCach != null)
            {
                this.uiCach.Text = val.ToString();
            }
        }

        public override void SetFuelCount(Units.Player.Guy guy, int val)
        {
            // Each per-player setter below looks up the panel by guy id and silently ignores guys
            // without one.
            var find = this.uiPlayers.Find(g => g.playerID == guy.id);

            if (find != null)
            {
                find.SetFuelCount(val);
            }
        }

        public override void SetShoes(Units.Player.Guy guy, bool show, int jumpCount)
        {
            var find = this.uiPlayers.Find(g => g.playerID == guy.id);

            if (find != null)
            {
                find.SetShoes(show, jumpCount);
            }
        }

        public override void SetShoesShow(Units.Player.Guy guy, bool show)
        {
            var find = this.uiPlayers.Find(g => g.playerID == guy.id);

            if (find != null)
            {
                find.SetShoesShow(show);
            }
        }

        public override void SetShoesJumpCount(Units.Player.Guy guy, int val)
        {
            var find = this.uiPlayers.Find(g => g.playerID == guy.id);

            if (find != null)
            {
                find.SetShoesJumpCount(val);
            }
        }

        public override void SetGrenadeCount(Units.Player.Guy guy, int val)
        {
            var find = this.uiPlayers.Find(g => g.playerID == guy.id);

            if (find != null)
            {
                find.SetGrenadeCount(val);
            }
        }
    }
}
