/*
 * Pickup handler that gives shoes to the touching Guy and returns whether he took them.
 */
using UnityEngine;

namespace Calretro.Game.Units.Player.Shoes
{
	public class ShoeCollect : ICollect
	{
		public override bool OnActionTake (Collider2D hit)
		{
			return hit.GetComponent<Guy>().OnTakeShoes();
		}
	}
}
