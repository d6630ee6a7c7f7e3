/*
 * Main-menu button handlers. Campaign and options push the given menu onto MenuManager's stack,
 * and campaign also has the menu's Panel select its current zone. The storehouse button loads a
 * named scene through MenuManager, and exit quits the application.
 */
using Calretro.Game.Singleton;
using UnityEngine;

namespace Calretro.Game.Gui.MobileGUI.MainMenu.CentralOptions
{
	public class CentralOptions : MonoBehaviour
	{
		public void OnButtonStartCampain(Menu m)
		{
			SingleTemp<MenuManager>.instance.ShowMenu(m);
			m.transform.Find("Panel").GetComponent<Calretro.Game.Gui.MobileGUI.MainMenu.StateSelected.StateSelected>().OnCurrentZoneSelect();
		}
		
		public void OnButtonStoreHouse(string levelName)
		{
			SingleTemp<MenuManager>.instance.LoadScene (levelName);
		}
		
		public void OnButtonOptions(Menu m)
		{
			SingleTemp<MenuManager>.instance.ShowMenu(m);
		}
		
		public void OnButtonExit()
		{
			
			Application.Quit();
		}
	}
}
