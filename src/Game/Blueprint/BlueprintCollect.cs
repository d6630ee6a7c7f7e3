/*
 * A collectable blueprint piece in a level. On Start it hides itself if its nameId is already
 * among the map manager's saved names or pending pickups. Each frame it checks for a player-layer
 * collider inside radius; on contact it adds itself to MapManager.currentCollectedBlueprints and
 * deactivates.
 */
using UnityEngine;
using Calretro.Game.Singleton;
using Calretro.Game.SaveDatas.Map;

namespace Calretro.Game.Blueprint
{
    /// <summary>
    /// Czesc schematu do zebrania w levelu
    /// </summary>
    public class BlueprintCollect : MonoBehaviour
    {
        /// <summary>
        /// The collected state is matched by this value, so pieces sharing a nameId are collected
        /// together.
        /// </summary>
        public string nameId;
        public SaveDatas.Map.Xml.Blueprint.Type type;
        public float radius = 1f;

        bool isGuyRange
        {
            get
            {
                // A non-null result means at least one player collider lies within radius.
                return Physics2D.OverlapCircle(transform.position, radius, LayersManager.LAYER_MASK_PLAYER) != null;
            }
        }

        // juz zebrana: zapisana albo zebrana przed save point-em
        bool isCollected
        {
            get
            {
                MapManager map = SingleDontDestroy<MapManager>.instance;
                // The pending list is matched by nameId, not by reference.
                return map.allCollectBlueprintNames.Contains(nameId)
                    || map.currentCollectedBlueprints.Exists(delegate(BlueprintCollect x) { return x.nameId == nameId; });
            }
        }

        public void OnDrawGizmosSelected()
        {
            Gizmos.color = Color.blue;
            Gizmos.DrawWireSphere(transform.position, radius);
        }

        public void Start()
        {
            if (isCollected)
                gameObject.SetActive(false);
        }

        public void Update()
        {
            if (isGuyRange)
            {
                SingleDontDestroy<MapManager>.instance.currentCollectedBlueprints.Add(this);
                // Deactivating stops Update, so each activation adds this piece only once.
                gameObject.SetActive(false);
            }
        }
    }
}
