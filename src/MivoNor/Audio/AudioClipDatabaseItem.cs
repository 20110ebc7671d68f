using System;

namespace MivoNor.Audio {
	// An entry of an AudioClipDatabase.
	[Serializable]
	public class AudioClipDatabaseItem {
	}
}
