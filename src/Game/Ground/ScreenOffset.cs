using UnityEngine;

namespace Calretro.Game.Ground
{
	/// <summary>
	/// Screen wrap of bullets: the children hold trigger colliders (layer ScreenOffsetBullet) along the edges
	/// of the zone; a bullet that reaches one edge goes on from the opposite one.
	/// </summary>
	public class ScreenOffset : MonoBehaviour
	{
		public void OnTeleport (Transform unit)
		{
			var edges = GetComponentsInChildren<Collider2D> ();
			// With fewer than two edges there is no opposite edge to wrap to.
			if (edges.Length < 2)
				return;
			Vector2 pos = unit.position;

			// the zone, and the edge reached: the one nearest to the unit
			Vector2 min = edges [0].bounds.min, max = edges [0].bounds.max;
			Collider2D near = null;
			float nearGap = float.MaxValue;
			foreach (var edge in edges) {
				min = Vector2.Min (min, edge.bounds.min);
				max = Vector2.Max (max, edge.bounds.max);
				float gap = Gap (edge.bounds, pos);
				if (gap < nearGap) {
					nearGap = gap;
					near = edge;
				}
			}
			Vector2 side = (Vector2)near.bounds.center - (min + max) * 0.5f, size = max - min;
			// The axis is the one where the edge sits farther out relative to the zone size. For a
			// zone 20 wide and 10 tall with the edge centre offset by (10, 4): 10*10=100 >=
			// 4*20=80, so the axis is x.
			int axis = Mathf.Abs (side.x) * size.y >= Mathf.Abs (side.y) * size.x ? 0 : 1;
			float sign = Mathf.Sign (side [axis]);

			// a bullet moving away from that edge has just come in through it
			var bullet = unit.GetComponent<Bullets.BulletBase> ();
			// Only bullets are filtered this way. Other units always wrap.
			if (bullet != null && bullet.Direction [axis] * sign <= 0f)
				return;

			// the opposite edge: the farthest on the other side
			Collider2D far = near;
			foreach (var edge in edges)
				if (sign * edge.bounds.center [axis] < sign * far.bounds.center [axis])
					far = edge;
			if (far == near)
				return;

			// the width of the inside of the zone, between the inner faces of both edges
			float width = sign > 0f ? near.bounds.min [axis] - far.bounds.max [axis] : far.bounds.min [axis] - near.bounds.max [axis];
			if (width <= 0f)
				return;
			pos [axis] -= sign * width;
			unit.position = new Vector3 (pos.x, pos.y, unit.position.z);
		}

		protected static float Gap (Bounds b, Vector2 p)
		{
			// Squared distance from the point to the box, 0 when the point is inside. Squared is
			// enough for finding the nearest edge.
			float dx = Mathf.Max (b.min.x - p.x, 0f, p.x - b.max.x);
			float dy = Mathf.Max (b.min.y - p.y, 0f, p.y - b.max.y);
			return dx * dx + dy * dy;
		}
	}
}
