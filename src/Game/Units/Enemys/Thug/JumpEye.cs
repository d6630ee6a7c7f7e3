using UnityEngine;

namespace Calretro.Game.Units.Enemys.Thug
{
    /// <summary>
    /// it is object in guy enemy what can jump, this check sector and return when it can or not its jump
    /// </summary>
    public class JumpEye : MonoBehaviour
    {
        public string[] jumpLayers;

        JumpEyeZone jumpZoneLeft;
        JumpEyeZone jumpZoneRight;
        EnemyThug thug;
        int layers;

        public bool isCanJump
        {
            get
            {
                // With no guy detected the thug never jumps.
                var dir = thug.DirGuyOnDetection;
                if (dir != null)
                    return (dir.Value.x <= 0f) ? jumpZoneLeft.isCanJump : jumpZoneRight.isCanJump;

                return false;
            }
        }

        public void Start()
        {
            // Needs children named "left" and "right" with JumpEyeZone, and a parent with
            // EnemyThug.
            jumpZoneLeft = transform.Find("left").GetComponent<JumpEyeZone>();
            jumpZoneRight = transform.Find("right").GetComponent<JumpEyeZone>();
            thug = transform.parent.GetComponent<EnemyThug>();

            layers = LayersManager.GetLayerMask(jumpLayers);
            jumpZoneLeft.layers = layers;
            jumpZoneRight.layers = layers;
        }

    }
}
