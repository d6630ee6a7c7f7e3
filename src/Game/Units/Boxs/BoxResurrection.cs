/*
 * A collectible that gives a Guy a resurrection.
 */
namespace Calretro.Game.Units.Boxs
{
    using Calretro.Game.Units.Player;
    using UnityEngine;

    /// <summary>
    /// Box need any resurrect for player.
    /// </summary>
    public class BoxResurrection : ICollect
    {
        /// <summary>
        /// Returns true only when the collider has a Guy whose resurrection manager is not already
        /// active; otherwise nothing is taken.
        /// </summary>
        public override bool OnActionTake(Collider2D hit)
        {
            Guy g = hit.GetComponent<Guy>();
            if (g != null && g.mgResurrect.isActive == false)
            {
                g.mgResurrect.OnTakeResurrect();
                return true;
            }
            return false;
        }

    }
}
