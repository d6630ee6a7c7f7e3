/*
 * Spawns copies of randomly chosen objects at a set of offsets around this object, on a repeating
 * timer that can be delayed. OnEnable starts the Clone coroutine, either directly or through
 * StartDelay. Each Clone pass calls CloneUnits, which picks a random subset of clonePoints and
 * instantiates one random object at each. The pass count is kept in currentCountClone; once it
 * reaches maxCountClone the whole GameObject is deactivated, so enabling it again starts a fresh
 * count.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;


namespace Calretro.Game.Cloner {
   public class ClonerPoints : MonoBehaviour {
      [Tooltip("Prefab or object in scene to cloning")]
      public GameObject[] cloneObj;

      [Tooltip("Punkty w ktorych będzie klonowac")]
      public Vector2[] clonePoints;

      [Tooltip("liczba punktow klonowania do usuniecia")]
      public int removeClonePoints;

      [Tooltip("maximum count of object clone when FxCloner turns off (if number is 0 then is infinity)")]
      public int maxCountClone = 0;

      [Tooltip("opoznienie uruchomiienie klonera")]
      public float startDelay;

      [Tooltip("The time inteval between object clones")]
      public float repeatTime = 3.0f;

      [Tooltip("Rates offest ot the release to a new object (1 = 100% and 0.5 is 50%)")]
      [Range(0, 10)]
      public float repeatTimeOffsetRate;

      [Tooltip("Is the live time of the object, when is 0 then is infinite live time")]
      public float liveTime = 1.0f;

      [Tooltip("rotacja dla sklonowanego obiektu")]
      public bool isWithoutRotation;

      public bool isIncludeAxisZ;

      // count clone obj 
      private int currentCountClone;


      private GameObject cloneRandomObject {
         get {
            return cloneObj[Utils.RandomRange(0, cloneObj.Length - 1)];
         }
      }

      public void OnDrawGizmos() {
         Gizmos.color = Color.white;
         Vector2 position = transform.position;
         foreach (Vector2 point in clonePoints) {
            Gizmos.DrawSphere(position + point, 0.25f);
         }
      }

      public void OnEnable() {
         // Abs makes any non-zero delay, negative included, take the delayed path.
         if (Mathf.Abs(startDelay) > 0.0f) {
            StartCoroutine(StartDelay());
         }
         else {
            StartCoroutine(Clone());
         }
      }

      IEnumerator Clone() {
         // Reseeds the global UnityEngine.Random from the clock ticks truncated to int, which
         // affects every other user of that generator.
         UnityEngine.Random.seed = (int)(DateTime.Now.Ticks);
         currentCountClone = 0;
         // The loop ends only on the maxCountClone exit, or when the component is found disabled
         // after a wait.
         do {
            CloneUnits();
            if (maxCountClone > 0 && ++currentCountClone == maxCountClone) {
               gameObject.SetActive(false);
               yield break;
            }
            // Example: repeatTime 3 and repeatTimeOffsetRate 0.5 give a wait between 3 and 4.5
            // seconds.
            yield return new WaitForSeconds(repeatTime + UnityEngine.Random.value * repeatTimeOffsetRate * repeatTime);
         } while (enabled);
      }

      IEnumerator StartDelay() {
         yield return new WaitForSeconds(startDelay);
         StartCoroutine(Clone());
      }

      void CloneUnits() {

         // Starts from every point index and then removes random ones, so the remaining points are
         // distinct. Example: 4 points with removeClonePoints 1 leave 3 points, and each gets one
         // clone.
         List<int> pointIndexes = new List<int>();
         for (int i = 0; i < clonePoints.Length; i++) {
            pointIndexes.Add(i);
         }

         removeClonePoints = Mathf.Clamp(removeClonePoints, 0, clonePoints.Length);
         for (int i = 0; i < removeClonePoints; i++) {
            pointIndexes.RemoveAt(Utils.RandomRange(0, pointIndexes.Count - 1));
         }

         foreach (int id in pointIndexes) {
            GameObject gobj = null;

            // With isIncludeAxisZ the clone keeps this object's z. Otherwise the Vector2 sum is
            // widened with z = 0.
            if (isIncludeAxisZ == true) {
               gobj = GameObject.Instantiate(cloneRandomObject, transform.position + (Vector3)clonePoints[id], isWithoutRotation ? Quaternion.identity : transform.rotation);
            }
            else {
               gobj = GameObject.Instantiate(cloneRandomObject, ((Vector2)transform.position + clonePoints[id]), isWithoutRotation ? Quaternion.identity : transform.rotation);
            }

            // Instantiate copies the source's active state, so this makes a clone of an inactive
            // scene template visible.
            gobj.SetActive(true);
            // A liveTime of 0 or less keeps clones forever.
            if (liveTime > 0.0f) {
               GameObject.Destroy(gobj, liveTime);
            }
         }

      }

   }

}
