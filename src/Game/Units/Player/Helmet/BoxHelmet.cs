/*
 * Helmet pickup that gives the helmet to the touching Guy and is consumed only when OnTakeHelmet
 * returns true.
 */
using UnityEngine;

namespace Calretro.Game.Units.Player.Helmet
{
    public class BoxHelmet : ICollect
    {
        public override bool OnActionTake(Collider2D hit)
        {
            Guy guy = hit.GetComponent<Guy>();
            if (guy != null)
                return guy.OnTakeHelmet();

            return false;
        }
    }
}
