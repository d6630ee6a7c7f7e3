/*
 * Marks a spawn position with a facing direction; it is free when no collider on the player layers
 * overlaps a circle of radius around it, so with radius 2 a player 1.5 units away blocks it.
 */
using UnityEngine;


namespace Calretro.Game.Respawn {
   public class RespawnPoint : MonoBehaviour {
      [Tooltip("The side the player faces after spawning")]
      public Vector3 direction = Vector3.right;

      [Tooltip("No player may stand within this radius for the point to be free")]
      public float radius = 2.0f;

      public Vector3 position {
         get {
            return transform.position;
         }
      }

      public bool isFree {
         get {
            return Physics2D.OverlapCircle(position, radius, LayersManager.LAYER_MASK_PLAYER) == null;
         }
      }
   }
}
