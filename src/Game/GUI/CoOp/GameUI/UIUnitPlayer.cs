/*
 * One player's panel in the co-op HUD. Awake builds the fuel, boots, cloner and grenade widgets
 * from named children, and each setter skips a widget that was not found. Setting the player id
 * shows the numbered child under "UICO_Player". Death is shown by a "dead" child in that same
 * container.
 */
using Calretro.Game.Gui;
using Calretro.Game.Gui.GameGUI.Fuel;
using Calretro.Game.Gui.GameGUI.Grenades;
using UnityEngine;

namespace Calretro.Game.GUI.CoOp.GameUI
{
    public class UIUnitPlayer : MonoBehaviour
    {
        private const string PLAYER_DEATH_ID = "dead";

        UIFuel uiFuel;
        UIShoes uiShoes;
        UICloner uiCloner;
        UIGrenade uiGrenade;

        /// <summary>
        /// -1 marks an unclaimed panel; the manager searches for this value to find a free slot.
        /// </summary>
        int _playerID = -1;
        Transform playerCountVisible;

        public int playerID
        {
            get
            {
                return this._playerID;
            }

            set
            {
                this._playerID = value;

                if (this.playerCountVisible == null)
                {
                    // The container is looked up on the first assignment and cached, so isDead,
                    // GuyDie and GuyResurrect need playerID to have been set first.
                    this.playerCountVisible = this.transform.Find("UICO_Player");
                }

                // Hiding every child also hides the "dead" marker, so assigning an id clears any
                // death display.
                foreach (Transform child in this.playerCountVisible)
                {
                    child.gameObject.SetActive(false);
                }

                // Shows the child named after the id; for example, id 2 shows child "2", and an id
                // with no matching child leaves all hidden.
                var find = this.playerCountVisible.Find(value.ToString());

                if (find != null)
                {
                    find.gameObject.SetActive(true);
                }
            }
        }

        public bool isDead
        {
            get
            {
                // Death state is the active flag of the "dead" marker under the player container.
                return this.playerCountVisible.Find(PLAYER_DEATH_ID).gameObject.activeSelf;
            }
        }

        public void Awake()
        {
            this.uiFuel = UIFuel.Build(this.transform, "UICO_Fuel");
            this.uiShoes = UIShoes.Build(this.transform, "UICO_Boots");
            this.uiCloner = UICloner.Build(this.transform);
            this.uiGrenade = UIGrenade.Build(this.transform, null);
        }

        public virtual void GuyDie()
        {
            this.playerCountVisible.Find(PLAYER_DEATH_ID).gameObject.SetActive(true);
        }

        public virtual void GuyResurrect()
        {
            this.playerCountVisible.Find(PLAYER_DEATH_ID).gameObject.SetActive(false);
        }

        public virtual void SetClonerActive(bool val)
        {
            if (this.uiCloner != null)
            {
                this.uiCloner.isVisible = val;
            }
        }

        public virtual void SetFuelCount(int val)
        {
            if (this.uiFuel != null)
            {
                this.uiFuel.SetFuelCount(val);
            }
        }

        public virtual void SetShoesShow(bool show)
        {
            if (this.uiShoes != null)
            {
                this.uiShoes.show = show;
            }
        }

        public virtual void SetShoesJumpCount(int val)
        {
            if (this.uiShoes != null)
            {
                this.uiShoes.jumpCount = val;
            }
        }

        /// <summary>
        /// Applies visibility first, then the jump count.
        /// </summary>
        public virtual void SetShoes(bool show, int jumpCount)
        {
            this.SetShoesShow(show);
            this.SetShoesJumpCount(jumpCount);
        }

        public virtual void SetGrenadeCount(int val)
        {
            if (this.uiGrenade != null)
            {
                this.uiGrenade.SetCount(val);
            }
        }
    }
}
