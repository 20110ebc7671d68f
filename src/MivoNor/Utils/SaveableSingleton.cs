using UnityEngine;

namespace MivoNor.Utils {
	/// A SaveableBehaviour with one shared instance: Awake sets Instance before Init and Load.
	public abstract class SaveableSingleton<T> : SaveableBehaviour where T : SaveableSingleton<T> {
		static T instance;

		public static T Instance { get { return instance == null ? null : instance; } }

		protected override void Awake() {
			instance = (T)this;
			base.Awake();
		}
	}
}
