namespace Calretro.Game.UIDialog
{
	/// <summary>
	/// Identyfikatory tekstow w dialogs.xml
	/// </summary>
	public enum DialogIDs
	{
		/// <summary>
		/// Names must match the id values in dialogs.xml, because XmlSerializer reads enums by
		/// member name.
		/// </summary>
		empty
	}
}
