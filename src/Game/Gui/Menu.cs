/*
 * Wraps a menu panel's Animator. IsOpen reads and writes its IsOpen parameter, and Awake zeroes
 * the RectTransform offsets so the panel matches its anchors. Update lets the CanvasGroup take
 * raycasts and input only while layer 0 is in the Open state.
 */
using UnityEngine;

namespace Calretro.Game.Gui
{
	public class Menu : MonoBehaviour
	{
		private Animator animator;
		private CanvasGroup canvasGroup;

		public bool IsOpen
		{
			get 
			{
				return animator.GetBool("IsOpen");
			}
			set
			{
				animator.SetBool("IsOpen", value);
			}
		}
		
		public void Awake()
		{
			animator = GetComponent<Animator>();
			canvasGroup = GetComponent<CanvasGroup>();

			var rectTransform = GetComponent<RectTransform>();
			rectTransform.offsetMin = rectTransform.offsetMax = new Vector2 (0f, 0f);

		}
		
		public void Update()
		{
			if (!animator.GetCurrentAnimatorStateInfo(0).IsName("Open"))
			{
				canvasGroup.blocksRaycasts = canvasGroup.interactable = false;
			}
			else
			{
				canvasGroup.blocksRaycasts = canvasGroup.interactable = true;
			}
		}
	}
}
