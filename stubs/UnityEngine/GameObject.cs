// Stand-in for UnityEngine.GameObject and Component (Unity engine, not rebuilt): components, activation with
// its Awake/OnEnable/OnDisable order, tags and layers, SendMessage by reflection and the searches by name/tag.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfValue = true;
        internal bool pending;   // built but not yet started: no Awake/OnEnable until Activate()
        internal bool keep;      // DontDestroyOnLoad
        Transform tr;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, Engine.building) { }
        public GameObject(string name, params Type[] components) : this(name)
        {
            foreach (var t in components) AddComponent(t);
        }
        internal GameObject(string name, bool pending)
        {
            this.name = name;
            this.pending = pending;
            tr = new Transform();
            tr.go = this;
            components.Add(tr);
            Engine.Objects.Add(this);
        }

        public Transform transform { get { return tr; } }
        public GameObject gameObject { get { return this; } }
        /// <summary>
        /// Any string is accepted as a tag here; Unity throws when a tag that is not defined in the
        /// tag list is assigned.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }
        public bool activeSelf { get { return activeSelfValue; } }
        public bool activeInHierarchy { get { return !destroyed && activeSelfValue && (tr.parent == null || tr.parent.gameObject.activeInHierarchy); } }
        public bool isStatic { get; set; }
        public bool CompareTag(string t) { return tag == t; }

        public void SetActive(bool value)
        {
            if (value == activeSelfValue) return;
            bool was = activeInHierarchy;
            activeSelfValue = value;
            if (pending || destroyed) return;
            if (!was && activeInHierarchy) Engine.Enable(this);
            else if (was && !activeInHierarchy) Engine.Disable(this);
        }

        internal void Activate()
        {
            foreach (var g in Engine.Hierarchy(this)) g.pending = false;
            if (activeInHierarchy) Engine.Enable(this);
        }

        internal Component AddComponentRaw(Type t)
        {
            if (typeof(Transform).IsAssignableFrom(t)) return t == tr.GetType() ? tr : ReplaceTransform(t);
            var c = (Component)Activator.CreateInstance(t);
            c.go = this;
            components.Add(c);
            Cloner.FillSerialized(c);
            return c;
        }

        // A RectTransform takes the place of the plain Transform, as in Unity.
        Transform ReplaceTransform(Type t)
        {
            var n = (Transform)Activator.CreateInstance(t);
            n.go = this;
            n.localPosition = tr.localPosition; n.localRotation = tr.localRotation; n.localScale = tr.localScale;
            var p = tr.parent;
            if (p != null) { p.children[p.children.IndexOf(tr)] = n; n.parentValue = p; }
            foreach (var c in tr.children) { c.parentValue = n; n.children.Add(c); }
            components[0] = n;
            tr.destroyed = true;
            return tr = n;
        }

        public Component AddComponent(Type t)
        {
            var c = AddComponentRaw(t);
            if (!pending && activeInHierarchy) Engine.EnableComponent(c);
            return c;
        }
        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public Component GetComponent(Type t) { return components.FirstOrDefault(c => !c.destroyed && t.IsInstanceOfType(c)); }
        public Component GetComponent(string type) { return components.FirstOrDefault(c => !c.destroyed && c.GetType().Name == type); }
        public T[] GetComponents<T>() { return components.Where(c => !c.destroyed).OfType<T>().ToArray(); }
        public T GetComponentInChildren<T>(bool includeInactive = false) { return GetComponentsInChildren<T>(includeInactive).FirstOrDefault(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            return Engine.Hierarchy(this).Where(g => includeInactive || g.activeInHierarchy).SelectMany(g => g.GetComponents<T>()).ToArray();
        }
        public T GetComponentInParent<T>()
        {
            // Parents are searched whether active or not, so a component on an inactive object can
            // be returned; Unity by default skips inactive objects.
            for (var t = tr; t != null; t = t.parent) { var c = t.gameObject.GetComponent<T>(); if (c != null) return c; }
            return default(T);
        }

        public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            if (!activeInHierarchy) return;
            bool got = Engine.Send(this, methodName, value, true);
            if (!got && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }
        public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            // The options argument is ignored in this method and in BroadcastMessage, so nothing
            // is logged when no object receives the message; Unity logs an error under
            // RequireReceiver.
            for (var t = tr; t != null; t = t.parent) t.gameObject.SendMessage(methodName, value, SendMessageOptions.DontRequireReceiver);
        }
        public void BroadcastMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            foreach (var g in Engine.Hierarchy(this).ToArray()) g.SendMessage(methodName, value, SendMessageOptions.DontRequireReceiver);
        }

        public static GameObject Find(string name)
        {
            if (name.Contains("/"))
            {
                var parts = name.TrimStart('/').Split(new[] { '/' }, 2);
                foreach (var r in Engine.Objects.Where(g => g.activeInHierarchy && g.tr.parent == null && g.name == parts[0]))
                {
                    var t = r.tr.Find(parts[1]);
                    if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
                }
                return null;
            }
            return Engine.Objects.FirstOrDefault(g => g.activeInHierarchy && g.name == name);
        }
        public static GameObject FindWithTag(string tag) { return FindGameObjectWithTag(tag); }
        /// <summary>
        /// Tags are not checked against a tag list: a tag that is not defined gives null here (an
        /// empty array from FindGameObjectsWithTag), where Unity throws.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag) { return Engine.Objects.FirstOrDefault(g => g.activeInHierarchy && g.tag == tag); }
        public static GameObject[] FindGameObjectsWithTag(string tag) { return Engine.Objects.Where(g => g.activeInHierarchy && g.tag == tag).ToArray(); }
    }

    public class Component : Object
    {
        internal GameObject go;
        public GameObject gameObject { get { return go; } }
        public Transform transform { get { return go.transform; } }
        public string tag { get { return go.tag; } set { go.tag = value; } }
        public override string name { get { return go.name; } set { go.name = value; } }
        public bool CompareTag(string t) { return go.tag == t; }

        public T GetComponent<T>() { return go.GetComponent<T>(); }
        public Component GetComponent(Type t) { return go.GetComponent(t); }
        public Component GetComponent(string t) { return go.GetComponent(t); }
        public T[] GetComponents<T>() { return go.GetComponents<T>(); }
        public T GetComponentInChildren<T>(bool includeInactive = false) { return go.GetComponentInChildren<T>(includeInactive); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return go.GetComponentsInChildren<T>(includeInactive); }
        public T GetComponentInParent<T>() { return go.GetComponentInParent<T>(); }
        public void SendMessage(string methodName) { go.SendMessage(methodName); }
        public void SendMessage(string methodName, object value) { go.SendMessage(methodName, value); }
        public void SendMessage(string methodName, SendMessageOptions options) { go.SendMessage(methodName, options); }
        public void SendMessage(string methodName, object value, SendMessageOptions options) { go.SendMessage(methodName, value, options); }
        public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) { go.SendMessageUpwards(methodName, value, options); }
        public void BroadcastMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) { go.BroadcastMessage(methodName, value, options); }
    }

    public class Behaviour : Component
    {
        internal bool enabledValue = true;
        internal bool awoken, started, enableCalled;
        public bool enabled
        {
            get { return enabledValue; }
            set
            {
                if (value == enabledValue) return;
                enabledValue = value;
                if (go == null || go.pending || !go.activeInHierarchy) return;
                if (value) Engine.EnableComponent(this); else Engine.DisableComponent(this);
            }
        }
        public bool isActiveAndEnabled { get { return enabledValue && go != null && go.activeInHierarchy && !destroyed; } }
    }
}
