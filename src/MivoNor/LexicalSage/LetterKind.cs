namespace MivoNor.LexicalSage {
	// Sorts letters into vowels and consonants.
	internal static class LetterKind {
		internal static bool IsVowel(char c) {
			return "aeiou".IndexOf(char.ToLowerInvariant(c)) >= 0;
		}

		internal static bool IsConsonant(char c) {
			return char.IsLetter(c) && !IsVowel(c);
		}
	}
}
