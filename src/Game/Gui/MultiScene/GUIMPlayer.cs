/*
 * Per-player HUD panel that keeps its own death count and forwards kill count and kill-limit reads
 * to the KillsCounter on its child named kills.
 */
using UnityEngine;

namespace Calretro.Game.Gui.MultiScene
{
	public class GUIMPlayer : MonoBehaviour
	{
		KillsCounter kills;
		public int playerId {
			get; set;
		}

		public int deathCounter {
			get; set;
		}

		public int killsCounter {
			get { return kills.killCount; }
			set { kills.killCount = value; }
		}

		public bool isKillsMax {
			get { return kills.isKillsMax; }
		}

		public void Awake()
		{
			kills = transform.Find("kills").GetComponent<KillsCounter>();
			// The panel starts hidden until other code activates it.
			gameObject.SetActive(false);
		}
	}
}
