/*
 * Queues its dialog entries on the dialog singleton every time it is enabled.
 */
using UnityEngine;

namespace Calretro.Game.UIDialog
{
	public class UIDialogActivator : MonoBehaviour
	{
		public DialogText[] dialogs;

		public void OnEnable()
		{
			UIDialog.instance.OnWriteText(this.dialogs);
		}
	}
}
