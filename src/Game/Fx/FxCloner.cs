/*
 * Repeatedly instantiates a randomly chosen object at clonePosition. Optional settings add a start
 * delay, a lifetime per clone, an overall cap and a cap on live clones. OnEnable starts Clone,
 * either directly or after StartDelay. Clone runs until the component is disabled or maxCountClone
 * clones have been made, at which point the GameObject deactivates itself. Subclasses can override
 * clonePosition and Clone, and they share currentCountClone, allClone and the IsHoldToMax check.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;


namespace Calretro.Game.Fx {
   public class FxCloner : MonoBehaviour {
      [Tooltip("Prefab or object in scene to cloning")]
      public GameObject[] cloneObj;

      [Tooltip("The time inteval between object clones")]
      public float repeatTime = 3.0f;

      [Tooltip("Rates offest ot the release to a new object (1 = 100% and 0.5 is 50%)")]
      [Range(0, 10)]
      public float repeatTimeOffsetRate;

      [Tooltip("Is the live time of the object, when is 0 then is infinite live time")]
      public float liveTime = 1.0f;

      [Tooltip("maximum count of object clone when FxCloner turns off (if number is 0 then is infinity)")]
      public int maxCountClone = 0;

      [Tooltip("zatrzymuje klonowanie do wskazanej liczby - gdy jest wieksze od zera")]
      public int holdMaxCount = 0;

      public float startDelay = 0.0f;

      public bool isWithoutRotation;

      protected GameObject cloneRandomObject {
         get {
            return cloneObj[Utils.RandomRange(0, cloneObj.Length - 1)];
         }
      }

      /// <summary>
      /// The default spawn point is this object's position. Subclasses override this to move it.
      /// </summary>
      protected virtual Vector3 clonePosition {
         get {
            return transform.position;
         }
      }

      // count clone obj 
      protected int currentCountClone;

      protected List<GameObject> allClone = new List<GameObject>();

      /// <summary>
      /// Each read removes at most one clone, the first one that is destroyed or inactive, then
      /// reports whether the rest still fill holdMaxCount. Destroyed objects compare equal to null
      /// through Unity's overloaded ==. Example: holdMaxCount 2 with [destroyed A, live B] drops A,
      /// leaves 1 and returns false.
      /// </summary>
      protected bool IsHoldToMax {
         get {
            GameObject o = null;
            int index = -1;
            for (int i = 0, max = allClone.Count; i < max; i++) {

               o = allClone[i];

               if (o == null || o.activeSelf == false) {
                  index = i;
                  break;
               }

            }


            if (index > -1) {
               allClone.RemoveAt(index);
            }

            if (allClone.Count >= holdMaxCount) {
               return true;
            }

            return false;
         }
      }

      public void OnEnable() {
         if (Mathf.Abs(startDelay) > 0.0f) {
            StartCoroutine(StartDelay());
         }
         else {
            StartCoroutine(Clone());
         }
      }


      protected virtual IEnumerator Clone() {
         UnityEngine.Random.seed = (int)(DateTime.Now.Ticks);
         currentCountClone = 0;
         do {
            GameObject gobj = GameObject.Instantiate(cloneRandomObject, clonePosition, isWithoutRotation ? Quaternion.identity : transform.rotation);
            gobj.SetActive(true);


            // Clones are tracked only when a live-count cap is set.
            if (holdMaxCount > 0) {
               allClone.Add(gobj);
            }

            if (liveTime > 0.0f) {
               GameObject.Destroy(gobj, liveTime);
            }

            if (holdMaxCount > 0) {
               // Blocks in 0.1 s steps until fewer than holdMaxCount tracked clones remain. Each
               // check prunes one entry, so several dead clones take several steps to clear.
               while (IsHoldToMax) {
                  yield return new WaitForSeconds(0.1f);
               }
            }

            // The pre-increment counts this clone, so with maxCountClone 3 the third clone
            // deactivates the object. Enabling it again restarts the count from zero.
            if (maxCountClone > 0 && ++currentCountClone == maxCountClone) {
               gameObject.SetActive(false);
               yield break;
            }

            yield return new WaitForSeconds(repeatTime + UnityEngine.Random.value * repeatTimeOffsetRate * repeatTime);
         } while (enabled);
      }

      protected IEnumerator StartDelay() {
         yield return new WaitForSeconds(startDelay);
         StartCoroutine(Clone());
      }

   }

}
