/*
 * Keeps one panel's carousel of character choices. Units still open to pick live in playersChoose,
 * with currentChoose as the one shown, and units taken by other panels are moved into chooses
 * until they are released. OnChoose and OnUnChoose move nodes between the two lists, and the move
 * methods step through the open list with wrap-around.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;

namespace Calretro.Game.Gui.Multiplayer
{
	class ChoosePlayersList
	{
		LinkedList<ChoosePlayerUnit> chooses = new LinkedList<ChoosePlayerUnit>(); 
		LinkedList<ChoosePlayerUnit> playersChoose = new LinkedList<ChoosePlayerUnit>();
		LinkedListNode<ChoosePlayerUnit> currentChoose;

		public ChoosePlayersList(Transform t)
		{
			// Only entries whose names are one or two digits become units, ordered by name as
			// strings.
			var names = Utils.ToList(t).
				Where(c=>Regex.IsMatch(c.name, @"^[0-9]{1,2}$")).OrderBy(c=>c.name).ToList();

			foreach (var n in names)
				playersChoose.AddLast(new ChoosePlayerUnit(n));

			// The first unit starts as current but hidden, because ChoosePlayerUnit hides its
			// object.
			currentChoose = playersChoose.First;
		}

		public bool active {
			get { return currentChoose.Value.showOnView; }
			set { currentChoose.Value.showOnView = value; }
		}

		public ChoosePlayerUnit selected {
			get { return currentChoose.Value; }
		}

		public void OnChoose(ChoosePlayerUnit unit)
		{
			// Reference equality holds only in the panel that owns this unit, so the panel that
			// chose it keeps it in its own open list.
			if(selected == unit)
				return;

			// Another panel took the unit shown here, so step to the next one before it leaves the
			// open list.
			if(selected.Compare(unit))
				OnListMoveRight();

			LinkedListNode<ChoosePlayerUnit> node = playersChoose.First;
			do {
				if(node.Value.Compare(unit)) {
					playersChoose.Remove(node);
					chooses.AddLast(node);
					break;
				}
				node = node.Next;
			}while(node != null);
		}

		public void OnUnChoose(ChoosePlayerUnit unit)
		{
			LinkedListNode<ChoosePlayerUnit> node = chooses.First;
			while(node != null) {
				if(node.Value.Compare(unit)) {
					chooses.Remove(node);
					break;
				}
				node = node.Next;
			}

			// A removed node keeps its value, so node is null here only when no name matched.
			if(node == null)
				return; // ignore: not found

			var moveNode = playersChoose.First;
			int nodeVal;
			if(!int.TryParse(node.Value.name, out nodeVal))
				return;
			do {
				int moveNodeVal;
				if(!int.TryParse(moveNode.Value.name, out moveNodeVal))
					break;
				// Inserts before the first open unit whose number is equal or larger, so releasing
				// 2 into 1, 3, 4 puts it between 1 and 3; if none is larger, it goes last.
				if(moveNodeVal - nodeVal > -1) {
					playersChoose.AddBefore(moveNode, node);
					return;
				}
				moveNode = moveNode.Next;
			} while(moveNode != null);
			playersChoose.AddLast(node);
		}

		public void OnListMoveLeft()
		{
			// Hides the current unit, steps with wrap-around, and shows the new unit only if the
			// old one was visible.
			bool backupActive = active;
			active = false;
			if(currentChoose.Previous == null)
				currentChoose = playersChoose.Last;
			else
				currentChoose = currentChoose.Previous;
			active = backupActive;
		}

		public void OnListMoveRight()
		{
			bool backupActive = active;
			active = false;
			if(currentChoose.Next == null)
				currentChoose = playersChoose.First;
			else
				currentChoose = currentChoose.Next;
			active = backupActive;
		}

	}
}
