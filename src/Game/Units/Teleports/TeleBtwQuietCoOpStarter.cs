using Calretro.Game.Singleton;

namespace Calretro.Game.Units.Teleports
{
	/// <summary>
	/// Starter co-op trzymany miedzy levelami; usuwany przy przejsciu do nastepnego levelu
	/// </summary>
	public class TeleBtwQuietCoOpStarter : SingleDontDestroy<TeleBtwQuietCoOpStarter>
	{
		/// <summary>
		/// Does nothing when no starter exists.
		/// </summary>
		public static void OnDestroyStarter()
		{
			if(instance != null)
				instance.DestroySingleton();
		}
	}
}
