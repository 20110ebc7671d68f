using System.Collections.Generic;
using UnityEngine;

namespace MivoNor.Utils {
	/// Like SaveableSingleton but without the shared instance: Awake runs Init, then Load with the
	/// data saved under UUID (null when there is none), then registers with SaveManager.
	public abstract class SaveableBehaviour : MonoBehaviour, ISaveable {
		[SerializeField] private string uuid;

		// The key in the save; the type name unless set.
		public string UUID {
			get { return string.IsNullOrEmpty(uuid) ? GetType().Name : uuid; }
			set { uuid = value; }
		}

		protected virtual void Awake() {
			Init();
			Load(SaveManager.GetSavedData(UUID));
			SaveManager.Register(this);
		}

		protected virtual void Init() { }

		public abstract Dictionary<string, string> Save();

		public abstract void Load(Dictionary<string, string> data);
	}
}
