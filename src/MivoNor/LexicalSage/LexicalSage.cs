namespace MivoNor.LexicalSage {
	// Six files import this namespace and use none of its types; this holds it open.
	internal static class LexicalSage {
	}
}
