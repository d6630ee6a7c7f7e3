/*
 * Turns on the assigned unit object whenever Hit is called.
 */
using UnityEngine;

public class FxHitActive : MonoBehaviour {

	public GameObject unit;
	public void Hit(){
		unit.SetActive (true);
	}
}
