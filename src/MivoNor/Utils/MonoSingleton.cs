using UnityEngine;

namespace MivoNor.Utils
{
    /// <summary>
    /// One shared instance per type, known from its Awake on. It creates nothing: Instance stays null
    /// until an object of the type has woken up.
    /// </summary>
    public abstract class MonoSingleton<T> : MonoBehaviour where T : MonoSingleton<T>
    {
        private static T instance;
        private bool isInitialized;

        /// <summary>
        /// A destroyed instance reads as null.
        /// </summary>
        public static T Instance { get { return instance == null ? null : instance; } }

        protected virtual void Awake()
        {
            instance = (T)this;
            if (!isInitialized)
            {
                isInitialized = true;
                Init();
            }
        }

        protected virtual void Init() { }
    }
}
