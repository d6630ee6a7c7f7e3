/*
 * Allows a catch only when no collider on the configured layers overlaps a circle around this
 * object, shifted vertically by the owning character's y velocity. Start must run before
 * isCanCatch is read, because it caches the transform, the owner and the layer mask.
 */
using UnityEngine;

namespace Calretro.Game.Units.Player.Climb
{
    public class SafeClimbJump : MonoBehaviour
    {

        public string[] colliLayers;
        public float colliRay = 1f;

        private int layers;
        private Transform tform;
        private Guy guy;

        public bool isCanCatch
        {
            get
            {
                var col = Physics2D.OverlapCircle(tform.position + new Vector3(0, Calretro.Game.Unit.UnitBase.ConvertVelocityToTransformOffset(guy.body.velocity.y)), colliRay, layers);
                return col == null;
            }
        }

        public void OnDrawGizmos()
        {
            Gizmos.color = Color.green;
            Gizmos.DrawWireSphere(transform.position, colliRay);
        }

        public void Start()
        {
            tform = transform;
            // Expects the owning Guy on the grandparent transform.
            guy = tform.parent.parent.GetComponent<Guy>();
            layers = LayersManager.GetLayerMask(colliLayers);
        }
    }
}
