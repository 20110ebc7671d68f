namespace MivoNor.Utils {
	// Core's debugging level; None (the default) turns it off.
	public enum DebugLevel {
		None
	}
}
