/*
 * Drives the player's sprite animation. The idle, move, fall and jump methods pick a clip
 * according to guy.Properties.IsNothing; the other methods use a fixed clip. Each method then
 * records CurrentState and raises ChangeAnimEvet with the guy. When the held item switches between
 * nothing and a gun, ReportWhenProfChange reissues the current idle or move animation so that the
 * clip matches the item. The guy is fetched in Start, so no SetAnim method may run before Start.
 */
using UnityEngine;
using Calretro.Game.Anim;
using Calretro.Game.Units.Player.Property;

namespace Calretro.Game.Units.Player
{
    public class GuyAnim : AnimSprite
    {
        public delegate void DelChangeAnimation(Guy player);
        /// <summary>
        /// Raised after each clip change. Its signature matches HelmetsManager.SetAnim and
        /// JetPack.SetAnim, which copy the guy's current clip onto their own sprites.
        /// </summary>
        public event DelChangeAnimation ChangeAnimEvet;

        public enum States { nothing, idle, move, fall, jump, climbHold, knife, grenade };
		/// <summary>
		/// Текущее состояние анимации
		/// </summary>
		public States CurrentState { get; private set; }

        private Guy guy;

        public void SetAnimIdle()
        {
			// Coming out of a fall clip selects the _fall variant: after "fall_gun" with a gun
			// held, this gives "idle_gun_fall". Any other clip gives "idle" or "idle_gun".
			switch(CurrentClipName)
			{
			case("fall"):
			case("fall_gun"):
				SetAnimationClip(guy.Properties.IsNothing? "idle_fall": "idle_gun_fall");
				break;
			default:
				SetAnimationClip(guy.Properties.IsNothing? "idle": "idle_gun");	
				break;
			}

            this.CurrentState = States.idle;

            if (ChangeAnimEvet != null) ChangeAnimEvet(guy);
        }

        public void SetAnimMove()
        {
			switch(CurrentClipName)
			{
			case("fall"):
			case("fall_gun"):
				SetAnimationClip(guy.Properties.IsNothing? "move_fall": "move_gun_fall");
				break;
			default:
				SetAnimationClip(guy.Properties.IsNothing? "move": "move_gun");
			break;
			}
            this.CurrentState = States.move;

            if (ChangeAnimEvet != null) ChangeAnimEvet(guy);
        }

        public void SetAnimFall()
        {
            SetAnimationClip(guy.Properties.IsNothing ? "fall" : "fall_gun");
            this.CurrentState = States.fall;

            if (ChangeAnimEvet != null) ChangeAnimEvet(guy);
        }

        public void SetAnimJump()
        {
            SetAnimationClip(guy.Properties.IsNothing ? "jump" : "jump_gun");
            this.CurrentState = States.jump;

            if (ChangeAnimEvet != null) ChangeAnimEvet(guy);
        }

        public void SetAnimClimbHold()
        {
            SetAnimationClip("edge");
            this.CurrentState = States.climbHold;

            if (ChangeAnimEvet != null) ChangeAnimEvet(guy);
        }

        public void SetAnimKnife()
        {
            // Restarts the clip at time zero. Knife watches this clip's frame index to time its
            // strike.
            SetAnimationClipAndTime("attack", 0);
            this.CurrentState = States.knife;

            if (ChangeAnimEvet != null) ChangeAnimEvet(guy);
        }

        public void SetAnimGrenade()
        {
            SetAnimationClipAndTime("guy_granade", 0);
            this.CurrentState = States.grenade;

            if (ChangeAnimEvet != null) ChangeAnimEvet(guy);
        }

        public void Start()
        {
            this.CurrentState = States.nothing;
            this.guy = GetComponent<Guy>();
        }

        /// <summary>
        /// Сообщить: Поменялись эфекты
        /// </summary>
        /// <param name="newProp"></param>
        /// <param name="oldProp"></param>
        /// <param name="property"></param>
        /// <returns>Сообщает: true - нужно менять ПО, false - не нужно менять ПО</returns>
        public bool ReportWhenProfChange(PropertyGeneral newProp, PropertyGeneral oldProp, PlayerProperty property)
        {
            // Мы начали носить винтовку
            if (newProp.hold == PlayerProperty.HOLD_NAME_GUN || newProp.hold == PlayerProperty.HOLD_NAME_SUPER_GUN)
                if (oldProp.hold == PlayerProperty.HOLD_NAME_NOTHING)
                {
                    ChangeAnimation();
                    return true;
                }

            // Мы перестали носить винтовку
            if (newProp.hold == PlayerProperty.HOLD_NAME_NOTHING)
                if (oldProp.hold == PlayerProperty.HOLD_NAME_GUN || oldProp.hold == PlayerProperty.HOLD_NAME_SUPER_GUN)
                {
                    ChangeAnimation();
                    return true;
                }

            // Other changes, such as gun to super gun, leave the clips alone and return false.
            return false;
        }

        private void ChangeAnimation()
        {
            // Only idle and move are reissued. Fall and jump keep their clip until the next
            // SetAnim call, and other states change nothing, though true is still returned.
            // Example: running with "move_gun" and dropping the gun calls SetAnimMove, which picks
            // "move".
            switch (CurrentState)
            {
                case (States.idle): SetAnimIdle(); break;
                case (States.move): SetAnimMove(); break;
                case (States.fall): break;
                case (States.jump): break;
            }
        }
    }
}
