namespace MivoNor.Localization {
	// How TextLocalizer cases its text; None (the default) leaves it as written.
	public enum TextCase {
		None,
		Lower,
		Upper
	}
}
