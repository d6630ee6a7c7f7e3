using System.Collections;
using UnityEngine;

namespace Calretro.Game.Bullets.Helper
{
	/// <summary>
	/// An empty case flung out of a gun through its Rigidbody2D, spinning; back to the pool after its live time.
	/// </summary>
	public class BulletShell : MonoBehaviour
	{
		/// <summary>
		/// Speed of the throw, units for second (random between speedMin and speed)
		/// </summary>
		public float speed = 3f;
		public float speedMin = 2f;
		/// <summary>
		/// Spin, degrees for second (random between -spin and spin)
		/// </summary>
		public float spin = 720f;
		/// <summary>
		/// Live time in seconds
		/// </summary>
		public float liveTime = 1f;

		protected Rigidbody2D body;

		public void Awake ()
		{
			body = GetComponent<Rigidbody2D> ();
		}

		public void Throw (Vector3 pos, Vector3 dir)
		{
			transform.position = pos;
			// Without a Rigidbody2D the shell just stays where it was placed.
			if (body != null) {
				// The direction is normalized, so only the random speed sets how fast it flies,
				// for example between 2 and 3.
				body.velocity = (Vector2)dir.normalized * Utils.RandomRange (speedMin, speed);
				body.angularVelocity = Utils.RandomRange (-spin, spin);
			}
			// Stops the earlier timer, so a shell thrown again before its live time ends is not
			// pushed back early.
			StopAllCoroutines ();
			StartCoroutine (BackToPool ());
		}

		protected IEnumerator BackToPool ()
		{
			yield return new WaitForSeconds (liveTime);
			PoolManager.Instance.Push (gameObject);
		}
	}
}
