// Stand-in for UnityEngine.EventSystems' EventSystem, UIBehaviour and BaseRaycaster (Unity engine, not rebuilt): the
// selection, the choice of the input module that gets Process() each frame, and raycasts against the UI graphics.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake() { }
        protected virtual void OnEnable() { }
        protected virtual void Start() { }
        protected virtual void OnDisable() { }
        protected virtual void OnDestroy() { }
        public virtual bool IsActive() { return isActiveAndEnabled; }
    }

    public abstract class BaseRaycaster : UIBehaviour
    {
        public abstract void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList);
        public virtual int sortOrderPriority { get { return int.MinValue; } }
    }

    public class EventSystem : UIBehaviour
    {
        static readonly List<EventSystem> systems = new List<EventSystem>();
        static EventSystem() { Engine.ResetHooks += () => systems.Clear(); }

        readonly List<BaseInputModule> modules = new List<BaseInputModule>();
        BaseInputModule currentModule;
        GameObject selected;
        BaseEventData dummyData;

        /// <summary>The first enabled EventSystem (setting it moves that one first), as in Unity.</summary>
        public static EventSystem current
        {
            get { return systems.Count > 0 ? systems[0] : null; }
            set { if (value == null || !systems.Remove(value)) return; systems.Insert(0, value); }
        }

        public GameObject firstSelectedGameObject { get; set; }
        public GameObject currentSelectedGameObject { get { return selected; } }
        public BaseInputModule currentInputModule { get { return currentModule; } }
        public bool alreadySelecting { get; private set; }

        BaseEventData BaseEventDataCache { get { return dummyData ?? (dummyData = new BaseEventData(this)); } }

        protected override void OnEnable() { base.OnEnable(); systems.Add(this); UpdateModules(); }
        protected override void OnDisable()
        {
            if (currentModule != null) { currentModule.DeactivateModule(); currentModule = null; }
            systems.Remove(this);
            base.OnDisable();
        }

        public void UpdateModules()
        {
            modules.Clear();
            modules.AddRange(GetComponents<BaseInputModule>().Where(m => m.IsActive()));
        }

        public void SetSelectedGameObject(GameObject selected) { SetSelectedGameObject(selected, BaseEventDataCache); }
        public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
        {
            if (alreadySelecting) { Debug.LogError("Attempting to select " + selected + "while already selecting an object."); return; }
            alreadySelecting = true;
            if (selected != this.selected)
            {
                ExecuteEvents.Execute(this.selected, pointer, ExecuteEvents.deselectHandler);
                this.selected = selected;
                ExecuteEvents.Execute(selected, pointer, ExecuteEvents.selectHandler);
            }
            alreadySelecting = false;
        }

        /// <summary>Every enabled raycaster's hits at eventData.position, topmost first.</summary>
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
            foreach (var r in FindObjectsOfType<BaseRaycaster>().Where(r => r.IsActive()))
                r.Raycast(eventData, raycastResults);
            // The hits are ordered only by module priority, then sorting order, then depth, then
            // distance. Unity's comparer also weighs camera depth, render order priority, sorting
            // layer and hit index.
            var sorted = raycastResults.OrderByDescending(r => r.module != null ? r.module.sortOrderPriority : 0)
                .ThenByDescending(r => r.sortingOrder).ThenByDescending(r => r.depth).ThenBy(r => r.distance).ToList();
            raycastResults.Clear();
            raycastResults.AddRange(sorted);
        }

        // Unity's order: the first supported module that wants to activate takes over; else the first supported one.
        protected virtual void Update()
        {
            if (current != this) return;
            foreach (var m in modules.ToArray()) if (m) m.UpdateModule();
            if (currentModule != null && !currentModule.IsActive()) ChangeEventModule(null);
            bool changed = false;
            foreach (var m in modules.ToArray())
            {
                if (!m || !m.IsModuleSupported() || !m.ShouldActivateModule()) continue;
                if (currentModule != m) { ChangeEventModule(m); changed = true; }
                break;
            }
            if (currentModule == null)
            {
                var m = modules.FirstOrDefault(x => x && x.IsModuleSupported());
                if (m != null) { ChangeEventModule(m); changed = true; }
            }
            if (!changed && currentModule != null) currentModule.Process();
        }

        void ChangeEventModule(BaseInputModule module)
        {
            if (currentModule == module) return;
            if (currentModule != null) currentModule.DeactivateModule();
            if (module != null) module.ActivateModule();
            currentModule = module;
        }
    }
}
