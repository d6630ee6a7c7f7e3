/*
 * Each frame, finds colliders on the chosen layers or the default layer inside a box around this
 * object and spawns a random pooled effect at each object the moment it enters the box. Entered
 * objects are remembered in unitsInsideNow so staying inside does not spawn again; each effect is
 * returned to the pool after showPrefTime seconds.
 */
using UnityEngine;
using System.Collections;

using System.Collections.Generic;
namespace Calretro.Game.Fx
{
	public class FxCollisionsEffect : MonoBehaviour
	{
		[System.Serializable]
		public struct TriggerArea
		{
			public Vector2 offset;
			public Vector2 size;
		}
		class UnitInside
		{
			public GameObject unit;
			public bool isCheck;
			/// <summary>
			/// New entries start checked so they survive this frame's sweep.
			/// </summary>
			public UnitInside(GameObject g){
				unit = g;
				isCheck = true;
			}
		}
		private int layerCollision;
		public TriggerArea triggArea;
		public string[] layers;

		public float showPrefTime = 2;
		public GameObject[] showPref;
		List<UnitInside> unitsInsideNow = new List<UnitInside> (10);
		public void OnDrawGizmos(){
			Gizmos.color = Color.blue;
			Gizmos.DrawWireCube (transform.position + (Vector3)triggArea.offset, triggArea.size);
		}
		public void Start(){
			layerCollision = LayersManager.GetLayerMask (layers) | LayersManager.LAYER_MASK_DEFAULT; 
		}
		public void Update () {

			Vector2 center = (Vector2)transform.position + triggArea.offset;
			Vector2 size = triggArea.size * 0.5f;
			Vector2 from = center - size;
			Vector2 to = center + size;

			UnitInside u = null;
			Collider2D[] units = Physics2D.OverlapAreaAll (from, to, layerCollision);

			foreach (Collider2D colli in units) {

				u = unitsInsideNow.Find (delegate(UnitInside x) {
					return x.unit == colli.gameObject;
				});

				if (u != null) {
					u.isCheck = true;
				} else {
					unitsInsideNow.Add (new UnitInside (colli.gameObject));
					StartCoroutine (ShowPref (colli));
				}
			}

			// Entries not seen this frame still carry the false flag left by the previous frame's
			// reset, so they drop out and can trigger again on re-entry.
			unitsInsideNow.RemoveAll (delegate(UnitInside x) {
				return !x.isCheck;
			});

			foreach (UnitInside x in unitsInsideNow) {
				x.isCheck = false;
			}
		}
		IEnumerator ShowPref(Collider2D unit){
			GameObject g = PoolManager.Instance.Pull (showPref [Utils.RandomRange (0, showPref.Length-1)], unit.gameObject.transform.position, Quaternion.identity);
			yield return new WaitForSeconds (showPrefTime);
			PoolManager.Instance.Push (g);
		}
	}
}
