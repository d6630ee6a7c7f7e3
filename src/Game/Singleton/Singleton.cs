/*
 * Base class for a per-scene singleton. The first component of type T to run Awake becomes
 * instance, and any later one destroys its own GameObject. Subclasses that override Awake must
 * call base.Awake to take part.
 */
using UnityEngine;

namespace Calretro.Game.Singleton
{
    public class SingleTemp<T> : MonoBehaviour where T : MonoBehaviour
    {
        public static T instance { get; private set; }

        public virtual void Awake()
        {
            T self = this as T;
            if (instance == null && self != null)
            {
                instance = self;
            }
            else if (instance != self)
            {
                Destroy(gameObject);
            }
        }
    }
}
