// Stand-in for UnityEngine.RectTransform, Canvas and CanvasGroup (Unity engine, not rebuilt): the UI layout data the
// scripts read. Adding a RectTransform puts it in the place of the object's Transform, as in Unity
// (Graphic.rectTransform adds one when missing).
namespace UnityEngine
{
    public enum RenderMode { ScreenSpaceOverlay = 0, ScreenSpaceCamera = 1, WorldSpace = 2 }

    public sealed class RectTransform : Transform
    {
        public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 anchoredPosition { get; set; }
        public Vector2 sizeDelta { get; set; } = new Vector2(100f, 100f);

        /// <summary>The RectTransform of the parent object, if it has one.</summary>
        internal RectTransform ParentRect
        {
            get
            {
                var p = gameObject.transform.parent;
                return p == null ? null : p as RectTransform ?? p.GetComponent<RectTransform>();
            }
        }

        /// <summary>Local rectangle around the pivot: the parent's size between the anchors, plus sizeDelta.</summary>
        public Rect rect
        {
            get
            {
                var pr = ParentRect;
                Vector2 parentSize = pr != null ? pr.rect.size : Vector2.zero;
                Vector2 size = Vector2.Scale(parentSize, anchorMax - anchorMin) + sizeDelta;
                return new Rect(-pivot.x * size.x, -pivot.y * size.y, size.x, size.y);
            }
        }

        public Vector2 offsetMin
        {
            get { return anchoredPosition - Vector2.Scale(sizeDelta, pivot); }
            set
            {
                Vector2 offset = value - offsetMin;
                sizeDelta -= offset;
                anchoredPosition += Vector2.Scale(offset, Vector2.one - pivot);
            }
        }

        public Vector2 offsetMax
        {
            get { return anchoredPosition + Vector2.Scale(sizeDelta, Vector2.one - pivot); }
            set
            {
                Vector2 offset = value - offsetMax;
                sizeDelta += offset;
                anchoredPosition += Vector2.Scale(offset, pivot);
            }
        }

        /// <summary>Corners in world space (bottom-left, top-left, top-right, bottom-right), from the object's transform.</summary>
        public void GetWorldCorners(Vector3[] fourCornersArray)
        {
            Rect r = rect;
            var t = gameObject.transform;
            fourCornersArray[0] = t.TransformPoint(new Vector3(r.xMin, r.yMin));
            fourCornersArray[1] = t.TransformPoint(new Vector3(r.xMin, r.yMax));
            fourCornersArray[2] = t.TransformPoint(new Vector3(r.xMax, r.yMax));
            fourCornersArray[3] = t.TransformPoint(new Vector3(r.xMax, r.yMin));
        }
    }

    public sealed class Canvas : Behaviour
    {
        public RenderMode renderMode { get; set; }
        public int sortingOrder { get; set; }
        public float scaleFactor { get; set; } = 1f;
    }

    public sealed class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
        public bool ignoreParentGroups { get; set; }

        // What the CanvasGroups from the object up allow (Unity applies them to Selectables and raycasts).
        internal static bool Allows(GameObject go, bool forRaycast)
        {
            for (var t = go.transform; t != null; t = t.parent)
                foreach (var g in t.GetComponents<CanvasGroup>())
                {
                    if (!g.isActiveAndEnabled) continue;
                    if (!(forRaycast ? g.blocksRaycasts : g.interactable)) return false;
                    if (g.ignoreParentGroups) return true;
                }
            return true;
        }
    }
}
