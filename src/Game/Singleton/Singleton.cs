using UnityEngine;

namespace Calretro.Game.Singleton
{
    public class SingleTemp<T> : MonoBehaviour where T : MonoBehaviour
    {
        public static T instance { get; private set; }

        public virtual void Awake()
        {
            T e = this as T;
            if (instance == null && e != null)
            {
                instance = e;
            }
            else if (instance != e)
            {
                Destroy(gameObject);
            }
        }
    }
}
