using UnityEngine;

namespace Calretro.Game.ZoneLimit
{
    /// <summary>
    /// Dane o strefie przesunięcia obsługuje <see cref="Calretro.Game.ZoneLimit.ZoneLimitation"/>
    /// </summary>
    public class DisplacementZone
    {
        /// <summary>
        /// Konstruktor.
        /// </summary>
        /// <param name="pos">Środek strefy.</param>
        /// <param name="size">Rozmiar strefy.</param>
        /// <param name="displacement">Dodatkowe przesunięcie.</param>
        public DisplacementZone(Vector2 pos, Vector2 size,Vector2 displacement)
        {
            // The constructor is the only place these values are set, so a zone is fixed once
            // built.
            this.position = pos;
            this.size = size;
            this.displacement = displacement;
        }

        /// <summary>
        /// Środek strefy.
        /// </summary>
        public Vector2 position { get;private set; }
        /// <summary>
        /// Rozmiat strefy.
        /// </summary>
        public Vector2 size { get; private set; }
        /// <summary>
        /// Dodatkowe przesunięcie.
        /// </summary>
        public Vector2 displacement { get; private set; }

        /// <summary>
        /// Czy pozycja znajduje się w strefie.
        /// </summary>
        /// <param name="pos">Pozycja do sprawdzenia.</param>
        /// <returns></returns>
        public bool IsInside(Vector2 pos)
        {
            // The center and size become opposite corners. Center (0,0) with size (2,4) spans
            // (-1,-2) to (1,2), and displacement plays no part in the test.
            Vector2 half = size * 0.5f;
            return Utils.IsPointInRectangle(position - half, position + half, pos);
        }
    }
}
