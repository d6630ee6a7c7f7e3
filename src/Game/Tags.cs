/*
 * Shared tag string constants, so a tag name is spelled in only one place.
 */
using UnityEngine;

namespace Calretro.Game
{
	public class Tags
	{
		public static readonly string TAG_BELT = "Belt";
	}
}
