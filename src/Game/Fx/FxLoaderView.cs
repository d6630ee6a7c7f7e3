/*
 * Keeps a loading overlay, its first child, alive across scenes at the main camera's position.
 * LoadScene shows it for most loads; after the requested scene arrives, HideLoader waits for a
 * fade_start object whose animator is in the Fade_start state and then hides the overlay.
 */
using UnityEngine;
using System.Collections;
using Calretro.Game.Singleton;
namespace Calretro.Game.Fx
{
	public class FxLoaderView : SingleDontDestroy<FxLoaderView>
	{
		private bool isStartHide = false;

		public static void LoadScene (string name)
		{
			if (instance != null) {
				instance.isStartHide = true;
				// Reloading the current scene, or any name containing menu or end, loads at once
				// without showing the overlay.
				if (currentLevelName == name || name.Contains("menu") || name.Contains("end"))
					Load (name);
				else
					instance.newSceneName = name;
			} else
				Load (name);
		}

		protected static void Load (string sceneName)
		{
			Application.LoadLevel (sceneName);
		}

		public static string currentLevelName {
			get{ return Application.loadedLevelName; }
		}

		private GameObject show;

		private string _newSceneName;

		public string newSceneName {
			set { 
				instance.isShow = true;
				_newSceneName = value;
				Load (_newSceneName);
			}
		}

		public bool isShow {
			get{ return show.activeSelf; }
			set{ show.SetActive (value); }
		}
		public override void Awake ()
		{
			base.Awake ();
			show = transform.GetChild (0).gameObject;
		}

		public void OnLevelWasLoaded(int level){
			if (_newSceneName == currentLevelName) {
				if(isStartHide)
					StartCoroutine (HideLoader ());
			}
		}
		public void LateUpdate ()
		{
			UnityEngine.Camera c = UnityEngine.Camera.main;
			if (c != null)
				transform.position = (Vector2)c.transform.position;

		}

		IEnumerator HideLoader ()
		{
			GameObject current = null;
			Animator fade = null;
			while (true) {

				while (true) {

					current = GameObject.FindWithTag ("fade_start");
					if (current != null) {

						fade = current.GetComponent<Animator> ();
						if (fade != null)
							break;
					}

					yield return new WaitForSeconds (0.5f);
				}

				// If the animator disappears while waiting, the outer loop goes back to searching
				// for a new fade_start object.
				while (true) {

					if (fade == null)
						break;
					if (fade.GetCurrentAnimatorStateInfo (0).IsName ("Fade_start"))
						break;

					yield return new WaitForSeconds (0.5f);
				}

				if (fade != null)
					break;
			}

			isStartHide = false;
			// Repeats the hide each half second in case something turned the overlay back on
			// during the wait.
			do {
				isShow = false;
				yield return new WaitForSeconds (0.5f);
			} while 	(isShow);
			isShow = false;



		}

	}
}
