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
			private Transform currnetUnit;
			private Transform tme;
			

			public void OnEnable()
			{
				currnetUnit = this.rootUnit.Find(this.nameUnit);
			}

			// Use this for initialization
			public void Start()
			{
				Transform tra=this.rootUnit.Find(this.nameUnit);
				tme = this.transform;
				offsetPosition = tme.position - tra.position;
			}

			// Update is called once per frame
			public void LateUpdate()
			{
				if (currnetUnit != null)
				{
					tme.position = currnetUnit.position + offsetPosition;
				}
			}

		}

	}

}
