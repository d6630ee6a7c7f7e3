// Stand-in for UnityEngine.EventSystems' BaseInputModule and PointerInputModule (Unity engine, not rebuilt): the base
// the game's own input module derives from; its EventSystem picks the active module and calls Process() each frame.
namespace UnityEngine.EventSystems
{
    public abstract class BaseInputModule : UIBehaviour
    {
        EventSystem system;
        BaseEventData baseEventData;
        AxisEventData axisEventData;

        protected EventSystem eventSystem { get { return system; } }

        protected override void OnEnable()
        {
            base.OnEnable();
            system = GetComponent<EventSystem>();
            if (system != null) system.UpdateModules();
        }

        protected override void OnDisable()
        {
            if (system != null) system.UpdateModules();
            base.OnDisable();
        }

        public abstract void Process();
        public virtual void UpdateModule() { }
        public virtual bool IsModuleSupported() { return true; }
        public virtual bool ShouldActivateModule() { return enabled && gameObject.activeInHierarchy; }
        public virtual void ActivateModule() { }
        public virtual void DeactivateModule() { }

        protected virtual BaseEventData GetBaseEventData()
        {
            if (baseEventData == null) baseEventData = new BaseEventData(eventSystem);
            baseEventData.Reset();
            return baseEventData;
        }

        protected virtual AxisEventData GetAxisEventData(float x, float y, float moveDeadZone)
        {
            if (axisEventData == null) axisEventData = new AxisEventData(eventSystem);
            axisEventData.Reset();
            axisEventData.moveVector = new Vector2(x, y);
            axisEventData.moveDir = DetermineMoveDirection(x, y, moveDeadZone);
            return axisEventData;
        }

        protected static MoveDirection DetermineMoveDirection(float x, float y, float deadZone)
        {
            if (new Vector2(x, y).sqrMagnitude < deadZone * deadZone) return MoveDirection.None;
            if (Mathf.Abs(x) > Mathf.Abs(y)) return x > 0 ? MoveDirection.Right : MoveDirection.Left;
            return y > 0 ? MoveDirection.Up : MoveDirection.Down;
        }
    }

    public abstract class PointerInputModule : BaseInputModule
    {
        /// <summary>
        /// Only the selection is cleared here; Unity's version first sends pointer exit for every
        /// tracked pointer and empties its pointer data, then clears the selection.
        /// </summary>
        protected void ClearSelection()
        {
            var data = GetBaseEventData();
            eventSystem.SetSelectedGameObject(null, data);
        }
    }
}
