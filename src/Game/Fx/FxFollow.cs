/*
 * Keeps an effect object at a fixed offset from another transform. FxFollow copies its target's
 * position plus a set offset every Update. FxFollowPositionUnit finds a named child of rootUnit
 * when it is enabled and takes its starting offset from that child in Start. It then reapplies the
 * offset in LateUpdate, after movement done in Update.
 */
using UnityEngine;

namespace Calretro.Game
{
	namespace Fx
	{
		public class FxFollow : MonoBehaviour
		{
			public Transform someObject;
			public Vector3 offsetPosition;

			public void Update()
			{
				if (someObject != null)
				{
					this.transform.position = someObject.position + offsetPosition;
				}
			}
		}


		public class FxFollowPositionUnit : MonoBehaviour
		{
			public string nameUnit;
			public Transform rootUnit;

			private Vector3 offsetPosition;
			private Transform currentUnit;
			private Transform tform;
			

			public void OnEnable()
			{
				currentUnit = this.rootUnit.Find(this.nameUnit);
			}

			// Use this for initialization
			public void Start()
			{
				Transform unit=this.rootUnit.Find(this.nameUnit);
				tform = this.transform;
				offsetPosition = tform.position - unit.position;
			}

			// Update is called once per frame
			public void LateUpdate()
			{
				if (currentUnit != null)
				{
					tform.position = currentUnit.position + offsetPosition;
				}
			}

		}

	}

}
