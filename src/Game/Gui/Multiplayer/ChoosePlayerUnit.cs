/*
 * Wraps one selectable character object in a choice panel, exposing its visibility, its name and
 * the number that name parses to.
 */
using UnityEngine;

namespace Calretro.Game.Gui.Multiplayer
{
	public class ChoosePlayerUnit
	{
		/// <summary>
		/// -1 marks a unit that no panel has locked; UIPlayerChoose sets it to its playerIndex on
		/// selection and back to -1 on release.
		/// </summary>
		public int playerIndexData = -1;
		GameObject unit;

		public ChoosePlayerUnit(GameObject g)
		{
			unit = g;
			unit.SetActive(false);
		}

		public bool showOnView {
			get { return unit.activeSelf; }
			set { unit.SetActive(value); }
		}

		public string name {
			get { return unit.name; }
		}

		public int id {
			// int.Parse throws if the object's name is not a number.
			get { return int.Parse(unit.name); }
		}

		/// <summary>
		/// Matches by name, so units built from like-named objects in different panels count as the
		/// same choice.
		/// </summary>
		public bool Compare(ChoosePlayerUnit u)
		{
			return unit.name == u.unit.name;
		}

		public override string ToString ()
		{
			return string.Format ("[ChoosePlayerUnit: showOnView={0}, parent: {1}]", 
				unit.name, unit.transform.parent.parent.name);
		}
	}
}
