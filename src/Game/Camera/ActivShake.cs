/*
 * Starts camera shakes each time the component is enabled. It finds the object tagged "Cam In" and
 * caches its Shaking, ShakingRotate and ShakingZoom components. It then hands itself to each
 * component that exists, to the rotate and zoom ones only when their isUsed flag is set.
 */
using UnityEngine;
using Calretro.Game.Units.Player;

namespace Calretro.Game.Camera
{
	/// <summary>
	/// Shakes the camera when enabled.
	/// </summary>
	public class ActivShake : MonoBehaviour
	{
		


		public float time = 1.0f;
		public float amplitude = 0.5f;
		public int frequency = 12;
		public float suppressAmplitude = 0.965f;
		public float suppressMove = 0.989f;
		public bool lockX,lockY;

		public ShakingRotate.RotateShake rotate;
		public ShakingZoom.ZoomShake zoom;

		/// <summary>
		/// lower number is lower - can be minus
		/// </summary>
		[Tooltip ("lower number is lower - can be minus")]
		public int priority = 0;


		Shaking camShaking;
		ShakingRotate camShakingRot;
		ShakingZoom camShakingZoom;
		GameObject camIn;
		bool isStart = true;

		public void Awake ()
		{
			isStart = false;
		}

		public void OnEnable ()
		{
			if (isStart) {
				isStart = false;
				return;
			}

			InitCamera ();
			ShakeCamera ();
		}

		void InitCamera ()
		{
			// Each lookup runs again on a later enable only while its reference is still null, so
			// a component missing now is searched for again next time.
			if (camIn == null)
				camIn = GameObject.FindWithTag ("Cam In");
			if (camShaking == null && camIn != null)
				camShaking = camIn.GetComponent<Shaking> ();

			if (camShakingRot == null && camIn != null)
				camShakingRot = camIn.GetComponent<ShakingRotate> ();

			if (camShakingZoom == null && camIn != null)
				camShakingZoom = camIn.GetComponent<ShakingZoom> ();

		}

		void ShakeCamera ()
		{
			if (camShaking != null)
				camShaking.Shake (this);
				
			if (rotate.isUsed && camShakingRot != null)
				camShakingRot.Shake (this);

			if (zoom.isUsed && camShakingZoom != null)
				camShakingZoom.Shake (this);
		}
	}
}
