/*
 * Holds the respawn points found under this object and picks a random free one; Guy's versus die
 * state calls RandomPoint each frame until it gets a point.
 */
using UnityEngine;
using System.Collections.Generic;
using Calretro.Game.Singleton;


namespace Calretro.Game.Respawn {
   public class Respawn : SingleTemp<Respawn> {
      public bool isCoOp;

      [Tooltip("Player prefabs, one for each character id")]
      public GameObject[] multiPlayers;

      private List<RespawnPoint> points;

      public override void Awake() {
         base.Awake();
         points = Utils.ToList<RespawnPoint>(transform);
      }

      // a point no player stands near, or null
      public RespawnPoint RandomPoint() {
         // Freedom is checked again on every call, so the result follows where players stand now.
         List<RespawnPoint> free = points.FindAll(p => p.isFree);
         if (free.Count == 0) {
            return null;
         }
         return free[Utils.RandomRange(0, free.Count - 1)];
      }
   }
}
