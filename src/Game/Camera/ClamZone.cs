/*
 * Holds a stop-moving zone with one multiplier per axis, 0 to freeze that camera axis and 1 to
 * leave it, which CameraLookPlayer multiplies into each move step.
 */
using UnityEngine;
using static Calretro.Game.Unit.UnitBase;
using Calretro.Game.Units.Player;
using Calretro.Game.Singleton;

namespace Calretro.Game.Camera
{
	class ClamZone
	{
		public float x;

		public float y;

		public StopMovingZone zone;



		public ClamZone (StopMovingZone z, float x, float y)
		{
			this.x = x;
			this.y = y;
			zone = z;
		}

		public override string ToString ()
		{
			return string.Format ("[ClamZone - name: {0}, x: {1}, y: {2}]", zone.name, x, y);
		}

	}
}
