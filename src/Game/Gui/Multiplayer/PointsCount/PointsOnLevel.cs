/*
 * Draws a per-level score chart. Each ColumnView child is set to the stored win count of the
 * player whose id it carries, and the matching label under Points shows the number. All columns
 * then share the highest value as their scale. Scores are read from storage once, in Awake.
 */
using System.Collections.Generic;
using Calretro.Game.Gui.Multiplayer.PointsCount.XML;
using Calretro.Game.Singleton;
using UnityEngine;
using UnityEngine.UI;

namespace Calretro.Game.Gui.Multiplayer.PointsCount
{
	public class PointsOnLevel : SingleTemp<PointsOnLevel>
	{
		LinkedList<ColumnView> allColumns = new LinkedList<ColumnView>();
		List<Text> allTxt = new List<Text>();
		Points levelPoints;

		public void OnShowStatisticOnLevel(string name)
		{
			// GetLevel adds a missing level to the loaded data in memory only; nothing is saved
			// here.
			var level = levelPoints.GetLevel(name);
			Player player = null;
			if(level.players != null) {
				foreach(var cv in allColumns) {
					player = level.players.Find(x => x.id == cv.playerId);
					if(player != null) {
						cv.pointView = player.winners;
						// Labels are indexed by player id, so the Text children under Points must
						// follow the order of the ids.
						allTxt[cv.playerId].text = player.winners.ToString();
					}
					else {
						cv.pointView = 0;
						allTxt[cv.playerId].text = "0";
					}
				}
			}else {
				foreach(var cv in allColumns) {
					cv.pointView = 0;
					allTxt[cv.playerId].text = "0";
				}
			}
			TakeMaxPoints();
		}

		public override void Awake() {
			base.Awake();
			ColumnView cv = null;
			foreach(Transform t in transform) {
				cv = t.GetComponent<ColumnView>();
				if(cv != null) {
					allColumns.AddLast(cv);
				}
			}
			Transform points = transform.Find("Points");
			Text pt = null;
			foreach(Transform t in points) {
				pt = t.GetComponent<Text>();
				if(pt != null) {
					allTxt.Add(pt);
				}
			}
			levelPoints = Points.Load();
		}

		public void Start() {
			TakeMaxPoints();
		}

		void TakeMaxPoints() {
			// Starting at 1 keeps maxPoints above 0 when every column shows 0; with 0, 3 and 2,
			// every column gets 3.
			int maxValue = 1;
			foreach(var cv in allColumns) {
				if(maxValue < cv.pointView) {
					maxValue = cv.pointView;
				}
			}
			foreach(var cv in allColumns) {
				cv.maxPoints = maxValue;
			}
		}
	}
}
