using UnityEngine;

namespace Calretro.Game.Singleton
{
    public class SingleDontDestroy<T> : MonoBehaviour where T : MonoBehaviour
    {
        public static T instance { get; protected set; }

        public virtual void Awake()
        {
            T e = this as T;
            if (instance == null && e != null)
            {
                instance = e;
                DontDestroyOnLoad(gameObject);
            }
            else if (instance != e)
            {
                Destroy(gameObject);
            }
        }

        public void DestroySingleton()
        {
            Destroy(gameObject);
            instance = null;
        }
    }
}
