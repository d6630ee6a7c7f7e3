/*
 * A shield piece that sends hits to the base handler and, while isKillPlayer is set, kills any
 * player overlapping its collision box each frame.
 */
using Calretro.Game.Hit;
using Calretro.Game.Units.Enemys;
using UnityEngine;

namespace Calretro.Game.Units.Bosses.L4
{
    public class Bossl4ShieldUnit : EnemyStatic
    {
        public bool isKillPlayer { get; set; }

        #region MonoBehaviour
        public override void OnHit(HitMessage hitMsg)
        {
            // Hits go to OnBaseHit, not to the parent class's OnHit.
            OnBaseHit(hitMsg);
        }
        public override void Update()
        {
            if (isKillPlayer)
            {
                // The box is centred on tform position plus collisionAreaPosition and reaches half
                // its size to each side.
                Vector2 hs = collisionAreaSize * 0.5f;
                Vector2 offset = (Vector2)tform.position + collisionAreaPosition;
                var c = Physics2D.OverlapArea(offset - hs, offset + hs, LayersManager.LAYER_MASK_PLAYER);
                TryKill(c);
            }
        }
        #endregion
    }
}
