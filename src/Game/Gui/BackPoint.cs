using UnityEngine;
using UnityEngine.EventSystems;

namespace Calretro.Game.Gui
{
	/// <summary>
	/// One step of the menu path: a menu and the button selected in it, to come back to.
	/// </summary>
	public class BackPoint
	{
		private readonly Menu menu;
		private GameObject selected;

		public BackPoint(Menu menu)
		{
			this.menu = menu;
			// Constructing a point opens its menu right away.
			Show();
		}

		public void Show()
		{
			menu.IsOpen = true;
			if (selected != null && EventSystem.current != null)
				EventSystem.current.SetSelectedGameObject(selected);
		}

		public void Hide()
		{
			// Keep the old button when nothing is selected, so Show can still restore a selection.
			if (EventSystem.current != null && EventSystem.current.currentSelectedGameObject != null)
				selected = EventSystem.current.currentSelectedGameObject;
			menu.IsOpen = false;
		}

		public void SelectButton(GameObject button)
		{
			selected = button;
			if (EventSystem.current != null)
				EventSystem.current.SetSelectedGameObject(button);
		}
	}
}
