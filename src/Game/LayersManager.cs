/*
 * Holds the project's layers in three parallel forms, as bit masks, as layer indices and as layer
 * names, plus a few precombined masks. GetLayerMask turns a list of layer names into one mask.
 * Each single-layer mask is 1 shifted left by the matching index; for example Ground is 256 = 1 <<
 * 8 and ScreenOffsetBullet is 1048576 = 1 << 20.
 */
using UnityEngine;

namespace Calretro.Game
{
    public class LayersManager
    {
        /// <summary>
        /// Bit 0; this layer has no index constant, and GetLayerMask matches its name by substring.
        /// </summary>
        public static readonly int LAYER_MASK_DEFAULT = 1;

        public static readonly int LAYER_MASK_GROUND = 256;

        public static readonly int LAYER_MASK_UNITS = 512;

        public static readonly int LAYER_MASK_PLAYER = 1024;

        public static readonly int LAYER_MASK_ITEMS = 2048;

        public static readonly int LAYER_MASK_BACKGROUND = 4096;

        public static readonly int LAYER_MASK_ENEMY = 8192;

        public static readonly int LAYER_MASK_WALK_DRIVER = 16384;

        public static readonly int LAYER_MASK_ENEMY_NO_BULLETS = 32768;

        public static readonly int LAYER_MASK_IGNORE_EXPLOFORCE = 65536;

        public static readonly int LAYER_MASK_IGNORE_PLAYER = 131072;

        public static readonly int LAYER_MASK_GROUND_NO_EDGE = 262144;

        public static readonly int LAYER_MASK_BOOM = 524288;

        public static readonly int LAYER_MASK_SCREEN_OFFSET_BULLET = 1048576;

        /// <summary>
        /// Precombined masks stored as raw values rather than built from the single-layer
        /// constants, so changing a single-layer value does not update them.
        /// </summary>
        public static readonly int LAYER_MASK_PLAYER_FRIENDLY = 16776191;

        public static readonly int LAYER_MASK_NO_PLAYER_FRIENDLY = 16777215;

        public static readonly int LAYER_MASK_NO_PLAYER_UNIT_ITEMS_ENEMY = 268364031;

        /// <summary>
        /// These are indices, not masks: use them where a layer number is expected, such as a
        /// GameObject's layer, and shift 1 by them to get a mask.
        /// </summary>
        public static readonly int LAYER_INDEX_GROUND = 8;

        public static readonly int LAYER_INDEX_UNITS = 9;

        public static readonly int LAYER_INDEX_PLAYER = 10;

        public static readonly int LAYER_INDEX_ITEMS = 11;

        public static readonly int LAYER_INDEX_BACKGROUND = 12;

        public static readonly int LAYER_INDEX_ENEMY = 13;

        public static readonly int LAYER_INDEX_WALK_DRIVER = 14;

        public static readonly int LAYER_INDEX_ENEMY_NO_BULLETS = 15;

        public static readonly int LAYER_INDEX_IGNORE_EXPLOFORCE = 16;

        public static readonly int LAYER_INDEX_IGNORE_PLAYER = 17;

        public static readonly int LAYER_INDEX_GROUND_NO_EDGE = 18;

        public static readonly int LAYER_INDEX_BOOM = 19;

        public static readonly int LAYER_INDEX_SCREEN_OFFSET_BULLET = 20;

        /// <summary>
        /// Cam_Zone has an index and a name but no mask constant; GetLayerMask derives its mask as
        /// 1 &lt;&lt; 26 = 67108864.
        /// </summary>
        public static readonly int LAYER_INDEX_CAM_ZONE = 26;

        /// <summary>
        /// GetLayerMask compares these names by exact string equality, except Default, which it
        /// matches by substring.
        /// </summary>
        public static readonly string LAYER_NAME_DEFAULT = "Default";

        public static readonly string LAYER_NAME_GROUND = "Ground";

        public static readonly string LAYER_NAME_UNITS = "Units";

        public static readonly string LAYER_NAME_PLAYER = "Player";

        public static readonly string LAYER_NAME_ITEMS = "Items";

        public static readonly string LAYER_NAME_BACKGROUND = "Background";

        public static readonly string LAYER_NAME_ENEMY = "Enemy";

        public static readonly string LAYER_NAME_WALK_DRIVER = "WalkDriver";

        public static readonly string LAYER_NAME_ENEMY_NO_BULLETS = "EnemyNoBullets";

        public static readonly string LAYER_NAME_IGNORE_EXPLOFORCE = "IgnoreExploforce";

        public static readonly string LAYER_NAME_IGNORE_PLAYER = "IgnorePlayer";

        public static readonly string LAYER_NAME_GROUND_NO_EDGE = "GroundNoEdge";

        public static readonly string LAYER_NAME_BOOM = "Boom";

        public static readonly string LAYER_NAME_SCREEN_OFFSET_BULLET = "ScreenOffsetBullet";

        public static readonly string LAYER_NAME_CAM_ZONE = "Cam_Zone";

        /// <summary>
        /// ORs together the mask of every recognised name, so order and repeats do not matter and
        /// an empty array gives 0; for example, {"Ground", "Player"} gives 256 | 1024 = 1280.
        /// </summary>
        public static int GetLayerMask(string[] args)
        {
            int mask = 0;
            for (int i = 0; i < args.Length; i++)
            {
                // Each name takes at most one branch of this chain, and every exact match is tried
                // before the Contains test at the end.
                if (args[i] == LayersManager.LAYER_NAME_GROUND)
                {
                    mask |= LayersManager.LAYER_MASK_GROUND;
                }
                else if (args[i] == LayersManager.LAYER_NAME_UNITS)
                {
                    mask |= LayersManager.LAYER_MASK_UNITS;
                }
                else if (args[i] == LayersManager.LAYER_NAME_PLAYER)
                {
                    mask |= LayersManager.LAYER_MASK_PLAYER;
                }
                else if (args[i] == LayersManager.LAYER_NAME_ITEMS)
                {
                    mask |= LayersManager.LAYER_MASK_ITEMS;
                }
                else if (args[i] == LayersManager.LAYER_NAME_BACKGROUND)
                {
                    mask |= LayersManager.LAYER_MASK_BACKGROUND;
                }
                else if (args[i] == LayersManager.LAYER_NAME_ENEMY)
                {
                    mask |= LayersManager.LAYER_MASK_ENEMY;
                }
                else if (args[i] == LayersManager.LAYER_NAME_WALK_DRIVER)
                {
                    mask |= LayersManager.LAYER_MASK_WALK_DRIVER;
                }
                else if (args[i] == LayersManager.LAYER_NAME_ENEMY_NO_BULLETS)
                {
                    mask |= LayersManager.LAYER_MASK_ENEMY_NO_BULLETS;
                }
                else if (args[i] == LayersManager.LAYER_NAME_IGNORE_EXPLOFORCE)
                {
                    mask |= LayersManager.LAYER_MASK_IGNORE_EXPLOFORCE;
                }
                else if (args[i] == LayersManager.LAYER_NAME_IGNORE_PLAYER)
                {
                    mask |= LayersManager.LAYER_MASK_IGNORE_PLAYER;
                }
                else if (args[i] == LayersManager.LAYER_NAME_GROUND_NO_EDGE)
                {
                    mask |= LayersManager.LAYER_MASK_GROUND_NO_EDGE;
                }
                else if (args[i] == LayersManager.LAYER_NAME_BOOM)
                {
                    mask |= LayersManager.LAYER_MASK_BOOM;
                }
                else if (args[i] == LayersManager.LAYER_NAME_SCREEN_OFFSET_BULLET)
                {
                    mask |= LayersManager.LAYER_MASK_SCREEN_OFFSET_BULLET;
                }
                else if (args[i] == LayersManager.LAYER_NAME_CAM_ZONE)
                {
                    // Computed from the index because no mask constant exists for this layer.
                    mask |= 1 << LayersManager.LAYER_INDEX_CAM_ZONE;
                }
                else if (args[i].Contains(LayersManager.LAYER_NAME_DEFAULT))
                {
                    mask |= LayersManager.LAYER_MASK_DEFAULT;
                }
                else
                {
                    // An unknown name is logged and adds nothing; the other names still build the
                    // mask.
                    Debug.LogError(string.Format("layer name [{0}] does not exist", args[i]));
                }
            }
            return mask;
        }
    }
}
