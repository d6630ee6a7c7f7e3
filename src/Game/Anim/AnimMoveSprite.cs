using UnityEngine;

namespace Calretro.Game.Anim
{
    /// <summary>
    /// The sprite player that also moves its object by each cell's posx/posy (gun holder, jetpack and other
    /// parts that follow the body's bobbing): the offset of the reached cell replaces the previous one.
    /// </summary>
    public class AnimMoveSprite : AnimSprite
    {
        private Vector2 appliedOffset;

        protected override void ShowCell(AnimCell cell)
        {
            base.ShowCell(cell);
            var offset = new Vector2(cell.posx, cell.posy);
            // Only the change from the last applied offset is added, so the object's own movement
            // is kept. For example, offsets (0,1) then (0,3) move it up by 2.
            transform.localPosition += (Vector3)(offset - this.appliedOffset);
            this.appliedOffset = offset;
        }
    }
}
