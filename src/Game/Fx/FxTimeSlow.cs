using UnityEngine;

namespace Calretro.Game.Fx
{
    /// <summary>
    /// Spowolnienie czasu; instance nie jest null dopoki dziala (pauza wtedy nie wchodzi)
    /// </summary>
    public class FxTimeSlow : MonoBehaviour
    {
        /// <summary>
        /// Last enabled instance. It is cleared only when that same instance disables, so an older
        /// disable never clears a newer one.
        /// </summary>
        public static FxTimeSlow instance { get; private set; }

        public void OnEnable()
        {
            instance = this;
        }

        public void OnDisable()
        {
            if (instance == this)
                instance = null;
        }
    }
}
