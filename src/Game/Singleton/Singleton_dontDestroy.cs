/*
 * Uses the same first-one-wins rule as SingleTemp, but the winning instance survives scene loads
 * through DontDestroyOnLoad. Copies that appear when a scene reloads destroy themselves in Awake.
 * DestroySingleton clears instance so that a later Awake can claim it again.
 */
using UnityEngine;

namespace Calretro.Game.Singleton
{
    public class SingleDontDestroy<T> : MonoBehaviour where T : MonoBehaviour
    {
        public static T instance { get; protected set; }

        public virtual void Awake()
        {
            T self = this as T;
            if (instance == null && self != null)
            {
                instance = self;
                DontDestroyOnLoad(gameObject);
            }
            else if (instance != self)
            {
                Destroy(gameObject);
            }
        }

        public void DestroySingleton()
        {
            Destroy(gameObject);
            // Unity defers Destroy to the end of the frame, but instance is cleared at once, so a
            // new object that wakes in the meantime can take over.
            instance = null;
        }
    }
}
