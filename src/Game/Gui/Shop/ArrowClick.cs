using UnityEngine;

namespace Calretro.Game.Gui.Shop
{
    /// <summary>
    /// Параметры отклика стрелки при нажатии.
    /// </summary>
    [System.Serializable]
    public class ArrowClick
    {
        public AudioSource sound;
        public float time = 0.15f;
        /// <summary>
        /// Serializable so these values can be set in the inspector.
        /// </summary>
        public Color color = Color.white;
        public float scale = 1.25f;
    }
}
