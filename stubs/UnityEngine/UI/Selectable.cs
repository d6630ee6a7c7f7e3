// Stand-in for UnityEngine.UI's Selectable, Navigation, Button, Toggle and Slider (Unity engine, not rebuilt): selection,
// navigation between selectables (explicit, or the nearest one in the direction, as Unity's automatic mode), submit and
// values with their events. No visual transitions.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public struct Navigation
    {
        [Flags] public enum Mode { None = 0, Horizontal = 1, Vertical = 2, Automatic = 3, Explicit = 4 }
        public Mode mode;
        public Selectable selectOnUp, selectOnDown, selectOnLeft, selectOnRight;
        public static Navigation defaultNavigation { get { return new Navigation { mode = Mode.Automatic }; } }
    }

    /// <summary>
    /// Unlike Unity's Selectable, this stub implements only IMoveHandler; it handles no pointer
    /// enter, exit, down or up events and no select or deselect events.
    /// </summary>
    public class Selectable : UIBehaviour, IMoveHandler
    {
        bool interactableValue = true;
        public Navigation navigation { get; set; } = Navigation.defaultNavigation;

        /// <summary>As Unity: turning it off while this object is selected clears the selection.</summary>
        public bool interactable
        {
            get { return interactableValue; }
            set
            {
                if (interactableValue == value) return;
                interactableValue = value;
                var es = EventSystem.current;
                if (!value && es != null && es.currentSelectedGameObject == gameObject) es.SetSelectedGameObject(null);
            }
        }

        /// <summary>Interactable, and no enclosing CanvasGroup forbids it.</summary>
        public virtual bool IsInteractable() { return interactableValue && CanvasGroup.Allows(gameObject, false); }

        public virtual void Select()
        {
            var es = EventSystem.current;
            if (es == null || es.alreadySelecting) return;
            es.SetSelectedGameObject(gameObject);
        }

        // Unity's automatic navigation: among the other enabled, interactable selectables, the best scored by
        // distance along dir divided by squared distance, measured from this one's rect edge to the other's rect centre.
        public Selectable FindSelectable(Vector3 dir)
        {
            dir = dir.normalized;
            Vector3 localDir = Quaternion.Inverse(transform.rotation) * dir;
            Vector3 pos = transform.TransformPoint(PointOnRectEdge(GetComponent<RectTransform>(), localDir));
            float best = float.NegativeInfinity;
            Selectable pick = null;
            foreach (var sel in FindObjectsOfType<Selectable>())
            {
                if (sel == this || !sel.IsActive() || !sel.IsInteractable() || sel.navigation.mode == Navigation.Mode.None) continue;
                var rt = sel.GetComponent<RectTransform>();
                Vector3 centre = rt != null ? (Vector3)rt.rect.center : Vector3.zero;
                Vector3 v = sel.transform.TransformPoint(centre) - pos;
                float dot = Vector3.Dot(dir, v);
                if (dot <= 0) continue;
                float score = dot / v.sqrMagnitude;
                if (score > best) { best = score; pick = sel; }
            }
            return pick;
        }

        static Vector3 PointOnRectEdge(RectTransform rt, Vector2 dir)
        {
            if (rt == null) return Vector3.zero;
            if (dir != Vector2.zero) dir /= Mathf.Max(Mathf.Abs(dir.x), Mathf.Abs(dir.y));
            Rect r = rt.rect;
            return r.center + Vector2.Scale(r.size, dir * 0.5f);
        }

        Selectable Find(Selectable explicitPick, Navigation.Mode axis, Vector3 dir)
        {
            var nav = navigation;
            if (nav.mode == Navigation.Mode.Explicit) return explicitPick;
            return (nav.mode & axis) != 0 ? FindSelectable(transform.rotation * dir) : null;
        }
        public virtual Selectable FindSelectableOnLeft() { return Find(navigation.selectOnLeft, Navigation.Mode.Horizontal, Vector3.left); }
        public virtual Selectable FindSelectableOnRight() { return Find(navigation.selectOnRight, Navigation.Mode.Horizontal, Vector3.right); }
        public virtual Selectable FindSelectableOnUp() { return Find(navigation.selectOnUp, Navigation.Mode.Vertical, Vector3.up); }
        public virtual Selectable FindSelectableOnDown() { return Find(navigation.selectOnDown, Navigation.Mode.Vertical, Vector3.down); }

        public virtual void OnMove(AxisEventData eventData)
        {
            Selectable next = null;
            switch (eventData.moveDir)
            {
                case MoveDirection.Left: next = FindSelectableOnLeft(); break;
                case MoveDirection.Right: next = FindSelectableOnRight(); break;
                case MoveDirection.Up: next = FindSelectableOnUp(); break;
                case MoveDirection.Down: next = FindSelectableOnDown(); break;
            }
            if (next != null && next.IsActive()) eventData.selectedObject = next.gameObject;
        }

        // An Instantiate'd copy shares the original's event objects (the copier copies references): give it its own,
        // holding the same listeners, as Unity copies the listeners set in the Inspector.
        internal T OwnEvent<T>(T ev, ref int owner) where T : UnityEventBase, new()
        {
            if (owner == GetInstanceID()) return ev;
            owner = GetInstanceID();
            return ev.CopyTo(new T());
        }
    }

    /// <summary>
    /// Unity's Button also implements IPointerClickHandler and invokes onClick on a click; in this
    /// stub only OnSubmit invokes it.
    /// </summary>
    public class Button : Selectable, ISubmitHandler
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }
        ButtonClickedEvent click = new ButtonClickedEvent();
        int clickOwner;
        public ButtonClickedEvent onClick { get { return click = OwnEvent(click, ref clickOwner); } set { click = value; clickOwner = GetInstanceID(); } }

        public virtual void OnSubmit(BaseEventData eventData)
        {
            if (!IsActive() || !IsInteractable()) return;
            onClick.Invoke();
        }
    }

    /// <summary>
    /// Unlike Unity's Toggle, this stub has no toggle group and no pointer-click handler, so only
    /// submit or setting isOn changes the value.
    /// </summary>
    public class Toggle : Selectable, ISubmitHandler
    {
        [Serializable] public class ToggleEvent : UnityEvent<bool> { }
        ToggleEvent changed = new ToggleEvent();
        int changedOwner;
        bool on;
        public ToggleEvent onValueChanged { get { return changed = OwnEvent(changed, ref changedOwner); } set { changed = value; changedOwner = GetInstanceID(); } }

        public bool isOn
        {
            get { return on; }
            set { if (on == value) return; on = value; onValueChanged.Invoke(on); }
        }

        public virtual void OnSubmit(BaseEventData eventData)
        {
            if (!IsActive() || !IsInteractable()) return;
            isOn = !isOn;
        }
    }

    /// <summary>
    /// Unlike Unity's Slider, this stub takes no drag or pointer input and has no fill or handle
    /// rects; its value changes only through code or move events.
    /// </summary>
    public class Slider : Selectable
    {
        public enum Direction { LeftToRight, RightToLeft, BottomToTop, TopToBottom }
        [Serializable] public class SliderEvent : UnityEvent<float> { }
        SliderEvent changed = new SliderEvent();
        int changedOwner;
        float current, min, max = 1f;
        bool whole;

        public SliderEvent onValueChanged { get { return changed = OwnEvent(changed, ref changedOwner); } set { changed = value; changedOwner = GetInstanceID(); } }
        public Direction direction { get; set; }
        public float minValue { get { return min; } set { min = value; Set(current, true); } }
        public float maxValue { get { return max; } set { max = value; Set(current, true); } }
        public bool wholeNumbers { get { return whole; } set { whole = value; Set(current, true); } }
        public float value { get { return whole ? Mathf.Round(current) : current; } set { Set(value, true); } }
        public float normalizedValue
        {
            get { return Mathf.Approximately(min, max) ? 0f : Mathf.InverseLerp(min, max, value); }
            set { this.value = Mathf.Lerp(min, max, value); }
        }

        void Set(float input, bool sendCallback)
        {
            float v = Mathf.Clamp(input, min, max);
            if (whole) v = Mathf.Round(v);
            if (current == v) return;
            current = v;
            if (sendCallback) onValueChanged.Invoke(v);
        }

        bool Horizontal { get { return direction == Direction.LeftToRight || direction == Direction.RightToLeft; } }
        bool Reversed { get { return direction == Direction.RightToLeft || direction == Direction.TopToBottom; } }
        float Step { get { return whole ? 1f : (max - min) * 0.1f; } }

        // As Unity: with automatic navigation, moves along the slider's axis change its value instead of the selection.
        public override void OnMove(AxisEventData eventData)
        {
            if (!IsActive() || !IsInteractable()) { base.OnMove(eventData); return; }
            switch (eventData.moveDir)
            {
                case MoveDirection.Left: if (Horizontal && FindSelectableOnLeft() == null) Set(Reversed ? value + Step : value - Step, true); else base.OnMove(eventData); break;
                case MoveDirection.Right: if (Horizontal && FindSelectableOnRight() == null) Set(Reversed ? value - Step : value + Step, true); else base.OnMove(eventData); break;
                case MoveDirection.Up: if (!Horizontal && FindSelectableOnUp() == null) Set(Reversed ? value - Step : value + Step, true); else base.OnMove(eventData); break;
                case MoveDirection.Down: if (!Horizontal && FindSelectableOnDown() == null) Set(Reversed ? value + Step : value - Step, true); else base.OnMove(eventData); break;
            }
        }
        bool AxisAutomatic(bool horizontal) { return navigation.mode == Navigation.Mode.Automatic && Horizontal == horizontal; }
        public override Selectable FindSelectableOnLeft() { return AxisAutomatic(true) ? null : base.FindSelectableOnLeft(); }
        public override Selectable FindSelectableOnRight() { return AxisAutomatic(true) ? null : base.FindSelectableOnRight(); }
        public override Selectable FindSelectableOnUp() { return AxisAutomatic(false) ? null : base.FindSelectableOnUp(); }
        public override Selectable FindSelectableOnDown() { return AxisAutomatic(false) ? null : base.FindSelectableOnDown(); }
    }
}
