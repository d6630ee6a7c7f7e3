/*
 * Reuses deactivated objects. Pull hands out a pooled object for a prefab or instantiates a new
 * one. Push deactivates an object and files it under the prefab it came from, or under itself when
 * it never came from Pull. prefabOf and pool are the shared state that links instances to their
 * prefab stacks. Instance is set in Awake, so the scene object must have woken before callers use
 * it.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Calretro.Game
{
    /// <summary>
    /// Keeps pushed objects and gives them back on pull instead of making new ones; runs the effect
    /// coroutines that outlive the unit that started them.
    /// </summary>
    public class PoolManager : MonoBehaviour
    {
        public static PoolManager Instance { get; private set; }

        private readonly Dictionary<GameObject, GameObject> prefabOf = new Dictionary<GameObject, GameObject>();
        private readonly Dictionary<GameObject, Stack<GameObject>> pool = new Dictionary<GameObject, Stack<GameObject>>();

        public void Awake()
        {
            Instance = this;
        }

        public GameObject Pull(GameObject prefab, Vector3 position, Quaternion rotation)
        {
            if (prefab == null)
                return null;

            Stack<GameObject> free;
            GameObject go = null;
            // Destroyed objects compare equal to null in Unity, so stale entries are popped and
            // dropped until a live one turns up or the stack is empty.
            if (pool.TryGetValue(prefab, out free))
                while (go == null && free.Count > 0)
                    go = free.Pop();

            if (go == null)
            {
                go = Instantiate(prefab, position, rotation);
                go.name = prefab.name;
                // Recording the prefab lets a later Push file the object under the same stack this
                // method reads from.
                prefabOf[go] = prefab;
                go.SetActive(true);
                return go;
            }

            go.transform.position = position;
            go.transform.rotation = rotation;
            go.SetActive(true);
            return go;
        }

        [Tooltip("prefabs pulled by their tag (the thrown guns)")]
        public GameObject[] prefabs = new GameObject[0];

        /// <summary>
        /// Pull of the prefab with this tag (one pushed before, or one of the prefabs).
        /// </summary>
        public GameObject Pull(string tag, Vector3 position, Quaternion rotation)
        {
            // Pool keys come before the prefabs array, so a prefab that already has a stack is
            // preferred; the first tag match is pulled, and null is returned when none matches.
            foreach (var prefab in new List<GameObject>(pool.Keys).Concat(prefabs))
                if (prefab != null && prefab.tag == tag)
                    return Pull(prefab, position, rotation);
            return null;
        }

        public void Push(GameObject go)
        {
            if (go == null)
                return;

            go.SetActive(false);
            GameObject prefab;
            // Example: an object never made by Pull becomes its own key, so a later Pull with that
            // object as prefab returns it.
            if (!prefabOf.TryGetValue(go, out prefab))
                prefabOf[go] = prefab = go;

            Stack<GameObject> free;
            if (!pool.TryGetValue(prefab, out free))
                pool[prefab] = free = new Stack<GameObject>();
            // The Contains check stops a double Push from handing the same object out twice.
            if (!free.Contains(go))
                free.Push(go);
        }
    }
}
