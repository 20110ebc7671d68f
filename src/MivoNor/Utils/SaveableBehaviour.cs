using System.Collections.Generic;
using UnityEngine;

namespace MivoNor.Utils
{
    /// <summary>
    /// An object whose state is kept in the save under UUID. Awake runs Init, then Load with the
    /// data saved under UUID (null when there is none), and only then registers with SaveManager,
    /// so Save never comes before Load.
    /// </summary>
    public abstract class SaveableBehaviour : MonoBehaviour
    {
        /// <summary>
        /// The key in the save: the type name, so it is the same on every run.
        /// </summary>
        public string UUID
        {
            get { return GetType().Name; }
        }

        protected virtual void Awake()
        {
            Init();
            Load(SaveManager.GetSavedData(UUID));
            SaveManager.Register(this);
        }

        protected virtual void Init() { }

        public abstract Dictionary<string, string> Save();

        public abstract void Load(Dictionary<string, string> data);
    }
}
