/*
 * Keeps a stack of opened menus as a linked list of BackPoint entries. ShowMenu hides the top
 * entry and pushes a new one, and Back hides and pops the top entry and shows the one beneath it.
 * SelectedButton forwards a selection to the top entry. LoadScene starts a fade, ends level music,
 * polls until the fade finishes and then hands the scene name to the loader.
 */
using Calretro.Game.Fx;
using Calretro.Game.Music;
using Calretro.Game.Singleton;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Calretro.Game.Gui
{
	public class MenuManager : SingleTemp<MenuManager>
	{
		public Menu currentMenu;
		public GameObject firstSelected;
		LinkedList<BackPoint> backPath = new LinkedList<BackPoint>();
		GameObject fadeOut;
		bool lockLoadScene;

		/// <summary>
		/// Zablokuj powrót do poprzedniego menu ( funkcje przycisku do menu )
		/// </summary>
		public bool lockBack { get; set; }

		public override void Awake()
		{
			base.Awake();
			fadeOut = transform.Find ("FADE_IN_menu").gameObject;
			lockLoadScene = false;
		}


		public void Start()
		{
			// Pushes the starting menu first so the stack has a root before firstSelected is
			// forwarded to it.
			ShowMenu(currentMenu);
			SelectedButton(firstSelected);
		}

		public void Back()
		{
			// The root menu is never popped. With one entry or fewer, or with lockBack set,
			// nothing happens.
			if (lockBack || backPath.Count <= 1)
				return;

			var curPoint = backPath.Last;
			if(curPoint != null) curPoint.Value.Hide();

			backPath.RemoveLast();

			curPoint = backPath.Last;
			if(curPoint != null) curPoint.Value.Show();

		}

		public void Exit()
		{
			Application.Quit();
		}

		public void LoadScene(string sceneName)
		{
			// While a fade is running, further requests are ignored.
			if(!lockLoadScene)
				StartCoroutine(GotoSelectedLevel(sceneName));
		}

		IEnumerator GotoSelectedLevel(string sceneName)
		{
			lockLoadScene = true;
			Animator anim = fadeOut.GetComponent<Animator>();
			anim.SetBool ("start", true);

			if(SingleDontDestroy<MusicManager>.instance != null)
				SingleDontDestroy<MusicManager>.instance.OnLevelMusicEnd();

			while(true)
			{
				// Polls every half second, so the load can start up to 0.5 s after the fade
				// reaches fade_in_menu_on.
				yield return new WaitForSeconds(.5f);
				if(anim.GetCurrentAnimatorStateInfo(0).IsName("fade_in_menu_on"))
				{
					break;
				}
			}
			lockLoadScene = false;

			FxLoaderView.LoadScene(sceneName);
		}

		public void ShowMenu(Menu menu)
		{
			if(backPath.Last != null) backPath.Last.Value.Hide();
			backPath.AddLast(new BackPoint(menu));
		}

		public void SelectedButton(GameObject gObject)
		{
			if(backPath.Last != null) backPath.Last.Value.SelectButton(gObject);
		}
	}
}
