using System.Collections.Generic;
using UnityEngine;

namespace MivoNor.Utils {
	/// A singleton whose state is kept in the save under UUID. Awake sets Instance, runs Init, then
	/// Load with the saved data (null when there is none), and only then registers with SaveManager,
	/// so Save never comes before Load.
	public abstract class SaveableSingleton<T> : MonoBehaviour, ISaveable where T : SaveableSingleton<T> {
		static T instance;

		[SerializeField] private string uuid;

		public static T Instance { get { return instance == null ? null : instance; } }

		// The key in the save; the type name unless set, so it is the same on every run.
		public string UUID {
			get { return string.IsNullOrEmpty(uuid) ? typeof(T).Name : uuid; }
			set { uuid = value; }
		}

		protected virtual void Awake() {
			instance = (T)this;
			Init();
			Load(SaveManager.GetSavedData(UUID));
			SaveManager.Register(this);
		}

		protected virtual void Init() { }

		public abstract Dictionary<string, string> Save();

		public abstract void Load(Dictionary<string, string> data);
	}
}
