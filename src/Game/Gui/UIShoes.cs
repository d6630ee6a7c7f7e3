/*
 * Shoes HUD. UIShoes finds the boots object, drives its Animator "show" flag and hands the jump
 * display to JumpsCount, which toggles numbered point objects to match a clamped count.
 */
using System.Collections.Generic;
using UnityEngine;


namespace Calretro.Game.Gui
{
	internal class JumpsCount
	{
		private GameObject[] points;
		private int _count;

		public JumpsCount(Transform root)
		{
			Transform jumps = root.Find("_jumps");
			List<GameObject> list = new List<GameObject>();
			Transform t = null;
			for(int i=0, l=jumps.childCount; i<l; i++){

				// Points are looked up by the names 1 to childCount, so with children named 1, 2
				// and 4 only the first two are collected.
				t = jumps.Find((i+1).ToString());
				if(t!=null){

					list.Add(t.gameObject);
				}
			}
			points = list.ToArray();
		}

		public int count
		{
			get{
				return _count;
			}
			set{

				// With three points, setting 5 stores 3 and shows all three, while setting 1 shows
				// point 1 and hides points 2 and 3.
				value = Mathf.Clamp(value, 0, points.Length);

				for(int i=0, l=value; i<l; i++){
					
					points[i].SetActive(true);
				}

				for(int i=value, l=points.Length; i<l; i++){
					
					points[i].SetActive(false);
				}

				_count = value;
			}
		}

	}

	public class UIShoes
	{		

		//============================================= Fields =============================================//

		private const string UI_SHOES_NAME = "UI_Boots";

		private JumpsCount countValues;

		Animator anim;

		
		//============================================= Public =============================================//

		public bool show
		{
			// Reports the animator's current state, which can differ from the last value set until
			// the transition reaches Boots_visible.
			get
			{
				return anim.GetCurrentAnimatorStateInfo(0).IsName("Boots_visible");
			}
			set{
					anim.SetBool("show", value);
			}
		}

		public int jumpCount{
			get{
				return countValues.count;
			}
			set{

				countValues.count = value;
			}
		}

		public static UIShoes Build(Transform root, string name = null)
		{

			UIShoes u = null;

			Transform tShoes = root.Find(name==null ? UI_SHOES_NAME : name);

			if(tShoes!=null){
			
				u = new UIShoes();
				u.countValues = new JumpsCount(tShoes);
				u.anim = tShoes.GetComponent<Animator>();
			}

			return u;
		}

		
	}
}
