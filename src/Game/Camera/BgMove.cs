/*
 * Moves a background layer by the camera's motion scaled per axis, giving a parallax effect. Each
 * Update adds the camera's move since the last frame times oxSpeed and oySpeed: with oxSpeed 0.5,
 * a camera step of 2 units right shifts the layer 1 unit. Assigning datas restores a saved
 * position and pauses following until the camera comes within 3 units of TargetCameraPosition.
 */
using UnityEngine;

namespace Calretro.Game.Camera
{
	public class BgMove : MonoBehaviour
	{
		public Datas datas {
			get {
				return new Datas (transform.position, name);
			}
			set {
				isWaitForWriteData = LockWriteData.isWrite;
				transform.position = value.position;
			}
		}

		public Vector2 TargetCameraPosition {
			set {
				gLastPosition = value;

			}
			get {
				return gLastPosition;
			}
		}

		public float oxSpeed = 1;
		public float oySpeed = 1;

		Transform tform;
		Transform mainCamera;
		Vector3 gLastPosition;
		LockWriteData isWaitForWriteData;


		public void Start ()
		{
			tform = transform;
			mainCamera = GameObject.FindWithTag ("MainCamera").transform;
			if (isWaitForWriteData != LockWriteData.isWrite) {
				var saveGO = GameObject.Find (SaveDatas.SavePoint.SavePointData.SAVE_POINT_DATA_NAME);
				if (saveGO != null) {
					var save = saveGO.GetComponent<SaveDatas.SavePoint.SavePointData> ();
					if (save != null) {
						// A layer reported as locked stays frozen, because Update returns for
						// every state other than ok.
						isWaitForWriteData = save.IsLockBgForWrite (this) ? LockWriteData.lockWrite : LockWriteData.ok;
					}
				}
				gLastPosition = mainCamera.position;
			}
		}

		public void Update ()
		{
			if (isWaitForWriteData != LockWriteData.ok) {
				if (isWaitForWriteData == LockWriteData.isWrite && Vector2.Distance (TargetCameraPosition, mainCamera.position) < 3f) {
					isWaitForWriteData = LockWriteData.ok;
				}
				return;
			}
			var delta = (Vector2)(mainCamera.position - gLastPosition);
			delta.x *= oxSpeed;
			delta.y *= oySpeed;
			tform.Translate (delta);
			gLastPosition = mainCamera.position;
		}

		public class Datas
		{
			public Vector3 position;
			public string name;

			public Datas (Vector3 p, string n)
			{
				position = p;
				name = n;
			}

			public Datas ()
			{
				position = new Vector3 ();
				name = string.Empty;
			}
		} 

		enum LockWriteData
		{
			ok,
			lockWrite,
			isWrite
		}
	}
}
