/*
 * Grants an achievement when a living player stands in a box placed relative to this object. The
 * box is shown as a red wire gizmo. Once the manager reports the achievement as held, the whole
 * object deactivates itself.
 */
using UnityEngine;
using Calretro.Game.Units.Player;
using Calretro.Game.SteamAchievements;

namespace Calretro.Game.AchievementsUse
{
    public class AchieveUserInArea : MonoBehaviour
    {
        /// <summary>
        /// position is an offset from the object's position, and size is the full width and height
        /// of the box.
        /// </summary>
        [System.Serializable]
        public class Area
        {
            public Vector2 position;
            public Vector2 size;
        }

        public Area area;
        public SteamAchieveManager.AchieveNames achievement;

        private bool isTryAchieve = false;

        public virtual void OnDrawGizmos()
        {
            if (area != null)
            {
                Gizmos.color = Color.red;
                Gizmos.DrawWireCube((Vector2)transform.position + area.position, area.size);
            }
        }

        public void Update()
        {
            // Deactivating the object stops Update, so an earned achievement costs nothing on
            // later frames.
            if (SteamAchieveManager.instance
                && SteamAchieveManager.instance.IsAchieve(achievement))
            {
                gameObject.SetActive(false);
                return;
            }

            // The flag is set only after a grant call, so each instance grants at most once while
            // it stays alive.
            if (isTryAchieve)
                return;

            Vector2 pos = (Vector2)transform.position + area.position;
            Vector2 ex = area.size * 0.5f;
            // The box is centered on pos, so a size of (4,2) spans pos±(2,1). OverlapArea returns
            // only one collider on the player mask. If that collider has no living Guy, nothing is
            // granted on that frame, even when another player overlaps.
            Collider2D colli2d = Physics2D.OverlapArea(pos - ex, pos + ex, LayersManager.LAYER_MASK_PLAYER);
            if (colli2d != null)
            {
                Guy guy = colli2d.GetComponent<Guy>();
                if (guy != null
                    && guy.isDie == false)
                {
                    if (SteamAchieveManager.instance)
                    {
                        SteamAchieveManager.instance.OnAchieve(achievement);
                        isTryAchieve = true;
                    }
                }
            }
        }
    }
}
