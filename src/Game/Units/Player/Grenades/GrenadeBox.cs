/*
 * Pickup that, when collected by a collider carrying Guy, hands over grenades and returns Guy's
 * answer; any other collider gives false.
 */
using UnityEngine;

namespace Calretro.Game.Units.Player.Grenades
{
    public class GrenadeBox : ICollect
    {
        public override bool OnActionTake(Collider2D hit)
        {
            var guy = hit.GetComponent<Guy>();
            if (guy != null)
            {
                return guy.OnTakeGrenades();
            }
            return false;
        }
    }
}
