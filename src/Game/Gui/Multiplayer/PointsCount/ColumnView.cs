/*
 * Moves a score column up from the "border down" sibling toward "border top" in proportion to
 * pointView / maxPoints, easing toward the target on each Update.
 */
using UnityEngine;

namespace Calretro.Game.Gui.Multiplayer.PointsCount
{
	public class ColumnView : MonoBehaviour
	{
		public int playerId;

		private Transform borderTop;
		private Transform borderDown;
		private Vector3 myPosition;

		#region Properties
		public int pointView { get; set; }
		public int maxPoints { get; set; }
		#endregion

		public void Awake () 
		{
			borderTop = transform.parent.Find("border top");
			borderDown = transform.parent.Find("border down");
			myPosition = new Vector3(transform.localPosition.x, borderDown.localPosition.y, transform.localPosition.z);
			maxPoints = 1;
		}
	
		public void Update ()
		{	
			// The float cast avoids integer division: with borders 200 apart, 3 of 4 points gives
			// 0.75 and a target 150 above the bottom border.
			float per = (float)pointView / maxPoints;
			Vector3 newPos = new Vector3(0f, Mathf.Abs(borderTop.localPosition.y - borderDown.localPosition.y) * per, 0f);
			transform.localPosition = Vector3.Lerp(transform.localPosition, myPosition + newPos, Time.deltaTime * 6f);
		}
	}
}
