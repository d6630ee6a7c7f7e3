// Stand-in for UnityEngine.UI.GraphicRaycaster (Unity engine, not rebuilt): finds the raycast-target graphics under its
// canvas whose rectangle holds the pointer. As for a screen-space overlay canvas, world units are screen pixels.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class GraphicRaycaster : BaseRaycaster
    {
        public bool ignoreReversedGraphics { get; set; } = true;

        public override int sortOrderPriority
        {
            get { var c = GetComponent<Canvas>(); return c != null && c.renderMode == RenderMode.ScreenSpaceOverlay ? c.sortingOrder : base.sortOrderPriority; }
        }

        public override void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
        {
            var canvas = GetComponent<Canvas>();
            var graphics = GetComponentsInChildren<Graphic>();   // hierarchy order: later ones are drawn on top
            var corners = new Vector3[4];
            for (int i = 0; i < graphics.Length; i++)
            {
                var g = graphics[i];
                if (!g.raycastTarget || !g.IsActive() || !CanvasGroup.Allows(g.gameObject, true)) continue;
                g.rectTransform.GetWorldCorners(corners);
                Vector2 lo = Vector2.Min(corners[0], corners[2]), hi = Vector2.Max(corners[0], corners[2]);
                Vector2 p = eventData.position;
                if (p.x < lo.x || p.x > hi.x || p.y < lo.y || p.y > hi.y) continue;
                resultAppendList.Add(new RaycastResult
                {
                    gameObject = g.gameObject, module = this, distance = 0f, index = resultAppendList.Count,
                    depth = i, sortingOrder = canvas != null ? canvas.sortingOrder : 0, screenPosition = p,
                });
            }
        }
    }
}
