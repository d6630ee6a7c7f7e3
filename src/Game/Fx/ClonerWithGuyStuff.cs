/*
 * Clones like FxCloner but pauses while any player carries a chosen item. Its Clone override
 * checks isGuyHaveSelectedStuff before every clone and then follows the base steps: instantiate,
 * track for holdMaxCount, schedule destruction, wait for room, count against maxCountClone, and
 * wait a jittered interval.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

using Calretro.Game.Units.Player;

namespace Calretro.Game.Fx {
   public class ClonerWithGuyStuff : FxCloner {
      public enum GuyStuff { none, helmet, grenade, boots }

      public GuyStuff stuffToLockClone;

      /// <summary>
      /// Scans every Player-tagged object on each read and returns true at the first Guy that holds
      /// the selected item. When stuffToLockClone is none, this is always false.
      /// </summary>
      protected bool isGuyHaveSelectedStuff {
         get {
            foreach (GameObject obj in GameObject.FindGameObjectsWithTag("Player")) {
               Guy g = obj.GetComponent<Guy>();
               if (g != null) {
                  if (stuffToLockClone == GuyStuff.boots && g.isStuffBoots) {
                     return true;
                  }

                  if (stuffToLockClone == GuyStuff.grenade && g.isStuffGrenade) {
                     return true;
                  }

                  if (stuffToLockClone == GuyStuff.helmet && g.isStuffHelmet) {
                     return true;
                  }

               }

            }

            return false;
         }
      }

      protected override IEnumerator Clone() {

         UnityEngine.Random.seed = (int)(DateTime.Now.Ticks);
         currentCountClone = 0;
         do {
            // Rechecked every 0.5 s. This wait comes before the clone and adds to the usual repeat
            // interval.
            while (isGuyHaveSelectedStuff) {
               yield return new WaitForSeconds(0.5f);
            }
            GameObject gobj = GameObject.Instantiate(cloneRandomObject, clonePosition, isWithoutRotation ? Quaternion.identity : transform.rotation);
            gobj.SetActive(true);

            if (holdMaxCount > 0) {
               allClone.Add(gobj);
            }

            if (liveTime > 0.0f) {
               GameObject.Destroy(gobj, liveTime);
            }

            if (holdMaxCount > 0) {
               while (IsHoldToMax) {
                  yield return new WaitForSeconds(0.1f);
               }
            }

            if (maxCountClone > 0 && ++currentCountClone == maxCountClone) {
               gameObject.SetActive(false);
               yield break;
            }

            yield return new WaitForSeconds(repeatTime + UnityEngine.Random.value * repeatTimeOffsetRate * repeatTime);
         } while (enabled);
      }

   }

}
