/*
 * Parent of the co-op level list. It merges input from all players: any player's up or down
 * counts, but jump counts only from a ready player. Its state machine keeps every entry deselected
 * until the menu is open and some player has made a selection. It then selects the first entry,
 * and it returns to sleep when the menu closes.
 */
using Calretro.Game.State;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Calretro.Game.Gui.CoOp
{
    public class CoOpLevels : MonoBehaviour
    {
        List<CoOpLevelSelect> allSelects;
        Menu menu;
        CoOpPlayers players;
        States state;

        public bool isPressUp
        {
            get
            {
                foreach (var p in this.players.players)
                {
                    if (p.control != null && p.control.IsUp)
                    {
                        return true;
                    }
                }

                return false;
            }
        }

        public bool isPressDown
        {
            get
            {
                foreach (var p in this.players.players)
                {
                    if (p.control != null && p.control.IsDown)
                    {
                        return true;
                    }
                }

                return false;
            }
        }

        public bool isPressJump
        {
            get
            {
                foreach (var p in this.players.players)
                {
                    // Unlike up and down, jump requires the player to be ready, so only a ready
                    // player can start a level.
                    if (p.isReady && p.control != null && p.control.IsJump)
                    {
                        return true;
                    }
                }

                return false;
            }
        }

        public void OnLevelSelected(string levelName)
        {
            this.players.OnLevelSelected(levelName);
        }

        // Use this for initialization
        public void Start()
        {
            // Sorted by name, so allSelects[0] is the entry whose name sorts first.
            this.allSelects = Utils.ToList<CoOpLevelSelect>(this.transform.Find("scrolled")).OrderBy(u => u.name).ToList();
            this.menu = this.transform.parent.parent.GetComponent<Menu>();
            this.players = this.transform.parent.Find("Players").GetComponent<CoOpPlayers>();
            this.state = new States(StSleep, true);
        }

        // Update is called once per frame
        public void Update()
        {
            if (this.state) this.state.Update();
        }

        //
        // States
        //

        IEnumerator<bool> StSleep()
        {
            foreach (var level in this.allSelects)
            {
                level.isSelected = false;
            }

            do
            {
                yield return true;
            }
            while (!this.menu.IsOpen || !this.players.isSomeoneSelected);

            state.SetState(StIdle);

            // Selecting the first entry lets that entry move itself into its selected state on its
            // next update.
            this.allSelects[0].isSelected = true;
        }

        IEnumerator<bool> StIdle()
        {
            while (true)
            {
                // Closing the menu sends the list back to sleep, which clears every selection.
                if (!this.menu.IsOpen)
                {
                    state.SetState(StSleep);

                    break;
                }

                yield return true;
            }
        }
    }
}
