/*
 * Back button handler that pops the MenuManager menu stack.
 */
using UnityEngine;
using Calretro.Game.Singleton;

namespace Calretro.Game.Gui.MobileGUI.MainMenu.Options
{
	public class Options : MonoBehaviour
	{
		public void OnButtonBack()
		{
			SingleTemp<MenuManager>.instance.Back();
		}
	}
}
