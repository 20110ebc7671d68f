using UnityEngine;

namespace MivoNor.Utils
{
    /// <summary>
    /// A SaveableBehaviour with one shared instance: Awake sets Instance before Init and Load.
    /// </summary>
    public abstract class SaveableSingleton<T> : SaveableBehaviour where T : SaveableSingleton<T>
    {
        private static T instance;

        public static T Instance { get { return instance == null ? null : instance; } }

        protected override void Awake()
        {
            instance = (T)this;
            base.Awake();
        }
    }
}
