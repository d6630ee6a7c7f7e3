/*
 * Moves this object after the nearest player with hysteresis: it starts once the player leaves a
 * box 5% larger than offset and stops once the player is back in one 5% smaller. Line mode moves
 * at constant speed; smooth mode eases speed in and out over ratio seconds. The first child tilts
 * with horizontal movement, up to angle degrees.
 */
using UnityEngine;

using System.Collections.Generic;
using Calretro.Game.Units.Player;
namespace Calretro.Game.Fx
{
	public class FxFollowThePlayer : MonoBehaviour
	{
		/// <summary>
		/// Box around the transform's current position with half-extents offset times ratio; From
		/// is its lower-left corner, To its upper-right.
		/// </summary>
		class Area
		{
			public Area (Vector2 o, Transform t){
				transform = t;
				offset = o;
			}

			private Transform transform;
			private Vector2 offset;
			private float ratio = 1;
			public Vector2 From {
				get {
					return offset * -ratio + (Vector2)transform.position;
				}
			}
			public Vector2 To {
				get {
					return offset * ratio + (Vector2)transform.position;
				}
			}
			/// <summary>
			/// With lockAxisX only the vertical range is tested, with lockAxisY only the horizontal
			/// one, otherwise the full rectangle.
			/// </summary>
			public bool IsInside(Vector2 position, FxFollowThePlayer fx){

				if (fx.moveType == MoveType.smooth) {
					if (fx.lockAxisX)
						return position.y >= From.y && position.y <= To.y;
					else if (fx.lockAxisY)
						return position.x >= From.x && position.x <= To.x;
					else
						return Utils.IsPointInRectangle (From, To, position);
				}  else {
					if (fx.lockAxisX)
						return position.y >= From.y && position.y <= To.y;
					else if (fx.lockAxisY)
						return position.x >= From.x && position.x <= To.x;
					else
						return Utils.IsPointInRectangle (From, To, position);
				}
			}

			/// <summary>
			/// Sets ratio on this same instance and returns it, so new Area(offset, t) * 1.05f is
			/// the offset box scaled to 105%.
			/// </summary>
			public static Area operator * (Area a, float f){
				a.ratio = f;
				return a;
			}
		}
		public enum MoveType {
			line = 0,
			smooth = 1
		}

		public bool lockAxisX = false;			
		public bool lockAxisY = false;			
		public float speed = 1;
		public MoveType moveType = MoveType.smooth;
		public float ratio = 0.25f;
		public float angleRatio = 2;
		public Vector2 offset;
		public Vector2 guyOffset;
		[Range(0, 90)]
		public float angle;
		private float currentSpeed;
		private float currentRatio = 0.2f;
		private Vector2 lastDirection = Vector2.right;

		private Transform tform;
		private Area areaIn;
		private Area areaOut;
		private bool isMoving;
		private Transform sprite;
		List<Guy> guys = new List<Guy>();
		/// <summary>
		/// Fills the Guy list from Player-tagged objects only when it is empty and returns the
		/// closest one whose isDie is false; if none qualifies the list is cleared so the next call
		/// searches again.
		/// </summary>
		private Transform guy {
			get {
				if (guys.Count < 1) {
					guys.Clear ();
					GameObject[] gs = GameObject.FindGameObjectsWithTag ("Player");
					if (gs != null) {
						Guy g = null;
						for (int i = 0; i < gs.Length; i++) {
							g = gs[i].GetComponent<Guy> ();
							if (g != null)
								guys.Add (g);
						}
					} else
						return null;
				}

				Vector2 currentPosition = transform.position;
				float minDist = 99999, currentDist = 0;
				Transform t = null;
				foreach (Guy g in guys) {
					if (g != null) {
						currentDist = Vector2.Distance (currentPosition, g.transform.position);
						if (currentDist < minDist && !g.isDie) {
							t = g.transform;
							minDist = currentDist;
						}
					}
				}
				if (t == null)
					guys.Clear ();
				return t;
			}
		}
		public void OnDrawGizmos(){ 
			Vector3 t = transform.position;
			Gizmos.color = Color.green;
			Gizmos.DrawLine (t + Vector3.left * Mathf.Abs (offset.x), t + Vector3.right * Mathf.Abs (offset.x));
			Gizmos.DrawLine (t + Vector3.up * Mathf.Abs (offset.y), t + Vector3.down * Mathf.Abs (offset.y));
		}
		public void Awake(){
			sprite = transform.GetChild (0);
		}
		public void Start () {

			tform = transform;

			offset.x = Mathf.Abs (offset.x);
			offset.y = Mathf.Abs (offset.y);

			areaOut = new Area (offset, tform) * 1.05f;
			areaIn = new Area (offset, tform) * 0.95f;
		}

		public void Update () {

			Transform g = guy;

			Vector2 guyPos = g != null ? (Vector2)guy.position + guyOffset : (Vector2)tform.position;
			// Without a player the target is this object's own position, inside the inner box, so
			// movement stops.
			Vector2 dir = g != null ? GetDirection (guyPos) : lastDirection;


			Vector2 mv = Vector2.zero;
				
			if (!isMoving && !areaOut.IsInside (guyPos, this)) {
				isMoving = true;
				currentRatio = ratio;
			} else if (isMoving && areaIn.IsInside (guyPos, this))
				isMoving = false;

			if (isMoving) {
				if (moveType == MoveType.line)
					mv = dir.normalized * (speed * Time.deltaTime);
				else {
					// With ratio 0.25, currentRatio starts at 0.25 on departure and falls by
					// deltaTime, giving half speed after 0.125 seconds and full speed after 0.25
					// seconds.
					currentRatio = Mathf.Clamp (currentRatio - Time.deltaTime, 0, ratio);
					currentSpeed = Mathf.Lerp (speed, 0, currentRatio / ratio);
					mv = dir.normalized * (currentSpeed * Time.deltaTime);
				}
			} else if(moveType == MoveType.smooth) {
				// On stopping, currentRatio climbs back to ratio, fading the last moving speed to
				// zero.
				currentRatio = Mathf.Clamp (currentRatio + Time.deltaTime, 0, ratio);
				float c = Mathf.Lerp (currentSpeed, 0, currentRatio / ratio) * Time.deltaTime;
				mv = dir.normalized * c;
			}

			tform.Translate (mv);
			SetUpToDirection (mv.x);
			lastDirection = dir.x < 0 ? Vector2.left : Vector2.right;
		}

		private Vector2 GetDirection(Vector2 guyPosition){

			Vector2 returnPos = guyPosition - (Vector2)tform.position;
			if (lockAxisX)
				returnPos.x = 0;
			if (lockAxisY)
				returnPos.y = 0;

			return returnPos;
		}

		private void SetUpToDirection(float dx)
		{ 

			if (Mathf.Abs (dx) > 0.001f) {
					
				// dx / |dx + 0.001| is roughly the sign of dx, so the sprite turns against the
				// movement at angleRatio * 100 degrees per second, kept only while its z angle
				// stays within angle of zero.
				Quaternion q = sprite.localRotation * Quaternion.Euler (0, 0, angleRatio * 100 * Time.deltaTime * -(dx / Mathf.Abs(dx + 0.001f)));

				if (!(q.eulerAngles.z > angle && q.eulerAngles.z < 360 - angle))
					sprite.localRotation = q;
					
			} else {
				sprite.localRotation = Quaternion.Lerp(sprite.localRotation, Quaternion.identity, Time.deltaTime * (angleRatio * 10));
			}
		}
	}
}
