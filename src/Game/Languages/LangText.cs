/*
 * Replaces the text of an attached UI Text or TextMesh with the translation of id for the device's
 * system language, keeping the existing text when no translation is found; the lookup needs
 * LanguageManager's Start to have loaded the table already.
 */
using UnityEngine;

using Calretro.Game.Singleton;

namespace Calretro.Game.Languages
{
	public class LangText : MonoBehaviour
	{
		public string id;
		
		private UnityEngine.UI.Text txtCanvas;
		private TextMesh txtMesh;


		public void Start()
		{
			txtCanvas = GetComponent<UnityEngine.UI.Text>();
			txtMesh = GetComponent<TextMesh>();

			string txt = LanguageManager.instance.FindText(id, Application.systemLanguage);
			if(txtCanvas != null)
			{
				txtCanvas.text = txt != null ? txt : txtCanvas.text;
			}
			if(txtMesh != null)
			{
				txtMesh.text = txt != null ? txt : txtMesh.text;
			}
		}
	}
}
