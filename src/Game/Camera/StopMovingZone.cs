/*
 * Freezes camera movement on the axes flagged by stopOx and stopOy while the object tagged
 * "Player" found at Start is inside this trigger. It registers with the CameraLookPlayer on the
 * object tagged "MainCamera" on entry and releases that registration on exit.
 */
using UnityEngine;
using Calretro.Game.Units.Player;

namespace Calretro.Game.Camera
{
	/// <summary>
	/// fix move oX and oY to camera.
	/// use a frezze effect
	/// </summary>
	public class StopMovingZone : MonoBehaviour
	{

		public bool stopOx;

		public bool stopOy;

		Guy guy;
		CameraLookPlayer cam;

		public void Start ()
		{
			guy = GameObject.FindWithTag ("Player").GetComponent<Guy> ();
			cam = GameObject.FindWithTag ("MainCamera").GetComponent<CameraLookPlayer> ();
		}


		public void OnTriggerEnter2D (Collider2D other)
		{
			if (other.gameObject == guy.gameObject) {
				cam.AddClampZone (this);
			}
		}

		public void OnTriggerExit2D (Collider2D other)
		{
			if (other.gameObject == guy.gameObject) {
				cam.ReleaseClampZone (this);
			}
		}
	}
}
