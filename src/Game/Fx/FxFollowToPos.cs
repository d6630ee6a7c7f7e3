/*
 * Moves this object toward targetPosition, which with isLocalTarget set is measured from where the
 * object stood when last enabled. It uses the same line and smooth speed modes and child-sprite
 * tilt as FxFollowThePlayer, but has no stop box: it halts once within 0.05 units of the target.
 */
using UnityEngine;

namespace Calretro.Game.Fx
{
    public class FxFollowToPos : MonoBehaviour
    {
		public bool isLocalTarget;
		public Vector2 targetPosition;
        public bool lockAxisX = false;
        public bool lockAxisY = false;
        public Vector2 offset;
        [Range(0, 90)]
        public float angle;

        public float speed = 1;
        public FxFollowThePlayer.MoveType moveType = FxFollowThePlayer.MoveType.smooth;
        public float ratio = 0.25f;
        public float angleRatio = 2;

		private Vector2 offsetTargetPosition = Vector2.zero;
        private Transform tform;
        private Transform sprite;
        private float currentRatio = 0.2f;

        public void OnDrawGizmos()
        {
            Vector3 t = transform.position;
            Gizmos.color = Color.green;
            Gizmos.DrawLine(t + Vector3.left * Mathf.Abs(offset.x), t + Vector3.right * Mathf.Abs(offset.x));
            Gizmos.DrawLine(t + Vector3.up * Mathf.Abs(offset.y), t + Vector3.down * Mathf.Abs(offset.y));
        }
        /// <summary>
        /// OnEnable runs before Start, so this reads the transform directly rather than through
        /// tform.
        /// </summary>
        public void OnEnable()
        {
			offsetTargetPosition = Vector2.zero;
			if (isLocalTarget)
				offsetTargetPosition = transform.position;

        }
        public void Awake()
        {
            sprite = transform.GetChild(0);
        }
        public void Start()
        {

            tform = transform;

            offset.x = Mathf.Abs(offset.x);
            offset.y = Mathf.Abs(offset.y);
        }

        public void Update()
        {
            Vector2 dir = GetDirection(targetPosition + offsetTargetPosition);
			Vector2 mv = Vector2.zero;

			if (dir.magnitude <= 0.05f)
				return;

			if (moveType == FxFollowThePlayer.MoveType.line)
				mv = dir.normalized * (speed * Time.deltaTime);
			else {
				// currentRatio starts at 0.2 and is never raised again, so the ease-in happens
				// once per component: with ratio 0.25 the first frame moves at about 20% of speed,
				// reaching full speed 0.2 seconds later.
				currentRatio = Mathf.Clamp (currentRatio - Time.deltaTime, 0, ratio);
				float currentSpeed = Mathf.Lerp (speed, 0, currentRatio / ratio);
				mv = dir.normalized * (currentSpeed * Time.deltaTime);
			}

			// The step is clipped to the remaining distance so the object lands on the target
			// instead of overshooting.
			if (dir.magnitude < mv.magnitude)
				mv = dir;

            tform.Translate(mv);
            SetUpToDirection(mv.x);
        }

        private Vector2 GetDirection(Vector2 currentPosition)
        {

			Vector2 returnPos = currentPosition - (Vector2)tform.position;
            if (lockAxisX)
                returnPos.x = 0;
            if (lockAxisY)
                returnPos.y = 0;

            return returnPos;
        }

        private void SetUpToDirection(float dx)
        {

			if (Mathf.Abs(dx) > 0.001f)
			{

				// As in FxFollowThePlayer, the tilt builds at angleRatio * 100 degrees per second
				// against the movement and stays within angle of zero.
				Quaternion q = sprite.localRotation * Quaternion.Euler(0, 0, angleRatio * 100 * Time.deltaTime * -(dx / Mathf.Abs(dx + 0.001f)));

				if (!(q.eulerAngles.z > angle && q.eulerAngles.z < 360 - angle))
					sprite.localRotation = q;

			}
			else
			{
				sprite.localRotation = Quaternion.Lerp(sprite.localRotation, Quaternion.identity, Time.deltaTime * (angleRatio * 10));
			}
        }
    }
}
