namespace MivoNor.Utils {
	// How much Core's debugging shows; None (the default) turns it off.
	public enum DebugLevel {
		None,
		Errors,
		Warnings,
		Verbose
	}
}
