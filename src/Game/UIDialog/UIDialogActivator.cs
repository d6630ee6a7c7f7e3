using System.Runtime.CompilerServices;
using UnityEngine;

namespace Calretro.Game.UIDialog
{
	public class UIDialogActivator : MonoBehaviour
	{
		public DialogText[] dialogs;

		public UIDialogActivator()
		{
		}

		public void OnEnable()
		{
			UIDialog.instance.OnWriteText(this.dialogs);
		}
	}
}
