/*
 * StateSelected shows one Zone at a time and hides the left or right arrow at either end of the
 * array. After a short delay it selects the zone's chosen level button or an arrow. Each Zone
 * builds its button list from its buttons child, ordered by the digits in the child names. It
 * reports the last interactable button as its selection.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Calretro.Game.Singleton;
using UnityEngine;
using UnityEngine.UI;

namespace Calretro.Game.Gui.MobileGUI.MainMenu.StateSelected
{
	public class StateSelected : MonoBehaviour
	{	
		public Zone[] zones;
		public Button buttonLeft, buttonRight;
		int _currentZone;

		int currentZone
		{
			get{ return _currentZone; }
			set
			{
				// Hides the old zone, clamps the index and shows the new one. With 3 zones,
				// incrementing from 2 clamps back to 2 and shows the same zone again.
				zones[_currentZone].gameObject.SetActive(false);
				_currentZone = Mathf.Clamp(value, 0, zones.Length - 1);
				zones[_currentZone].gameObject.SetActive(true);
				
				CheckActiveButtons();
			}
		}

		public IEnumerator Start()
		{
			yield return new WaitForSeconds(.25f);
			CheckActiveButtons();
		}

		public void OnButtonBack()
		{
			SingleTemp<MenuManager>.instance.Back();
		}

		public void OnButtonZoneLeft()
		{
			currentZone --;
			StartCoroutine(ZoneButtonSelected(buttonLeft, buttonRight, zones[currentZone].selected));
		}
		public void OnButtonZoneRight()
		{
			currentZone ++;
			StartCoroutine(ZoneButtonSelected(buttonRight, buttonLeft, zones[currentZone].selected));
		}

		public void OnCurrentZoneSelect()
		{
			StartCoroutine(ZoneButtonSelected(buttonRight, buttonLeft, zones[currentZone].selected));
		}

		IEnumerator ZoneButtonSelected(Button dir, Button secondDir, Button b)
		{
			// Waits 0.1 s, then prefers the zone's button. Failing that it takes the pressed-side
			// arrow if active, else the other arrow.
			yield return new WaitForSeconds(.1f);
			if(b != null)
			{
				b.Select();
			}
			else if(dir.gameObject.activeSelf)
			{
				dir.Select();
			}
			else
			{
				secondDir.Select();
			}
		}

		void CheckActiveButtons()
		{
			buttonLeft.gameObject.SetActive(currentZone > 0);
			buttonRight.gameObject.SetActive(currentZone < zones.Length - 1);
		}
	}

	public class Zone : MonoBehaviour
	{
		List<Button> buttons = new List<Button>();
		StateSelected parent;

		public Button selected
		{
			get 
			{
				Button b = null;
				foreach(var item in buttons)
				{
					// Later interactable buttons overwrite earlier ones, so the highest-numbered
					// one wins. Returns null when none is interactable.
					if(item.interactable) b = item;
				}
				return b;
			}
		}

		public void OnButtonLevel(string levelName)
		{
			SingleTemp<MenuManager>.instance.LoadScene (levelName);
		}

		public void OnEnable()
		{
			// The list is built only on the first enable.
			if(buttons.Count < 1)
			{
				Dictionary<int, Button> buttonsDic = new Dictionary<int, Button>();

				Transform buttonsRoot = transform.Find("buttons");
				foreach(Transform t in buttonsRoot)
				{
					// Keeps only the digits of each child name, so Level_12 becomes 12. A name
					// without digits makes int.Parse throw, and a repeated number makes Add throw.
					buttonsDic.Add(
						int.Parse(Regex.Replace (t.name, "[^0-9]+", String.Empty)),
						t.GetComponent<Button>()
					);
				}

				var sorted = buttonsDic.OrderBy(k => k.Key).ToList();

				foreach(var item in sorted)
				{
					buttons.Add(item.Value);
				}
			}
		}

		public void Awake()
		{
			parent = transform.parent.GetComponent<StateSelected>();
		}
	}
}
