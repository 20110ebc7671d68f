// Stand-in for the Porter2Stemmer library: the English (Porter2) Snowball stemming algorithm, written from its published description.
using System;
using System.Linq;
using System.Text;

namespace Porter2Stemmer {
	/// <summary>
	/// Unlike the library's StemmedWord, this one has no Unstemmed property: only the stem is kept.
	/// </summary>
	public class StemmedWord {
		public string Value { get; private set; }

		public StemmedWord(string value) {
			Value = value;
		}
	}

	public class EnglishPorter2Stemmer {
		static readonly string[] Doubles = { "bb", "dd", "ff", "gg", "mm", "nn", "pp", "rr", "tt" };
		static readonly string[] Exceptions2 = { "inning", "outing", "canning", "herring", "earring", "proceed", "exceed", "succeed" };
		static readonly string[] Invariants = { "sky", "news", "howe", "atlas", "cosmos", "bias", "andes" };
		static readonly (string, string)[] Exceptions1 = {
			("skis", "ski"), ("skies", "sky"), ("dying", "die"), ("lying", "lie"), ("tying", "tie"), ("idly", "idl"),
			("gently", "gentl"), ("ugly", "ugli"), ("early", "earli"), ("only", "onli"), ("singly", "singl")
		};
		static readonly (string, string)[] Step2 = {
			("ational", "ate"), ("tional", "tion"), ("enci", "ence"), ("anci", "ance"), ("abli", "able"), ("entli", "ent"),
			("izer", "ize"), ("ization", "ize"), ("ation", "ate"), ("ator", "ate"), ("alism", "al"), ("aliti", "al"), ("alli", "al"),
			("fulness", "ful"), ("ousli", "ous"), ("ousness", "ous"), ("iveness", "ive"), ("iviti", "ive"), ("biliti", "ble"),
			("bli", "ble"), ("ogi", "og"), ("fulli", "ful"), ("lessli", "less"), ("li", "")
		};
		static readonly (string, string)[] Step3 = {
			("ational", "ate"), ("tional", "tion"), ("alize", "al"), ("icate", "ic"), ("iciti", "ic"), ("ical", "ic"),
			("ful", ""), ("ness", ""), ("ative", "")
		};
		static readonly string[] Step4 = {
			"al", "ance", "ence", "er", "ic", "able", "ible", "ant", "ement", "ment", "ent", "ism", "ate", "iti", "ous", "ive", "ize", "ion"
		};

		StringBuilder w;
		int r1, r2;

		public StemmedWord Stem(string word) {
			string s = (word ?? string.Empty).ToLowerInvariant();
			foreach (var e in Exceptions1)
				if (s == e.Item1) return new StemmedWord(e.Item2);
			if (s.Length <= 2 || Invariants.Contains(s)) return new StemmedWord(s);
			w = new StringBuilder(s.StartsWith("'") ? s.Substring(1) : s);
			if (w.Length == 0) return new StemmedWord(s);
			for (int i = 0; i < w.Length; i++)
				if (w[i] == 'y' && (i == 0 || IsVowel(w[i - 1]))) w[i] = 'Y';
			r1 = Region(0);
			foreach (string p in new[] { "gener", "commun", "arsen" })
				if (w.ToString().StartsWith(p, StringComparison.Ordinal)) r1 = p.Length;
			r2 = Region(r1);
			Step0();
			Step1a();
			if (!Exceptions2.Contains(w.ToString())) {
				Step1b();
				Step1c();
				Step2Rule();
				Step3Rule();
				Step4Rule();
				Step5();
			}
			return new StemmedWord(w.ToString().Replace('Y', 'y'));
		}

		static bool IsVowel(char c) {
			return c == 'a' || c == 'e' || c == 'i' || c == 'o' || c == 'u' || c == 'y';
		}

		// The position after the first non-vowel that follows a vowel, from start on, or the word's end.
		int Region(int start) {
			for (int i = start + 1; i < w.Length; i++)
				if (!IsVowel(w[i]) && IsVowel(w[i - 1])) return i + 1;
			return w.Length;
		}

		bool EndsWith(string s) {
			if (s.Length > w.Length) return false;
			for (int i = 0; i < s.Length; i++)
				if (w[w.Length - s.Length + i] != s[i]) return false;
			return true;
		}

		void Replace(int suffixLength, string with) {
			w.Length -= suffixLength;
			w.Append(with);
		}

		bool HasVowel(int from, int to) {
			for (int i = from; i < to; i++)
				if (IsVowel(w[i])) return true;
			return false;
		}

		// A short syllable ending at position end (exclusive).
		bool ShortSyllableEndingAt(int end) {
			if (end == 2) return IsVowel(w[0]) && !IsVowel(w[1]);
			if (end < 3) return false;
			char a = w[end - 3], b = w[end - 2], c = w[end - 1];
			return !IsVowel(a) && IsVowel(b) && !IsVowel(c) && c != 'w' && c != 'x' && c != 'Y';
		}

		bool IsShort() {
			return r1 >= w.Length && ShortSyllableEndingAt(w.Length);
		}

		string Longest(params string[] suffixes) {
			return suffixes.Where(EndsWith).OrderByDescending(x => x.Length).FirstOrDefault();
		}

		void Step0() {
			string s = Longest("'s'", "'s", "'");
			if (s != null) Replace(s.Length, "");
		}

		void Step1a() {
			string s = Longest("sses", "ied", "ies", "us", "ss", "s");
			if (s == "sses") Replace(4, "ss");
			else if (s == "ied" || s == "ies") Replace(3, w.Length > 4 ? "i" : "ie");
			else if (s == "s" && HasVowel(0, w.Length - 2)) Replace(1, "");
		}

		void Step1b() {
			string s = Longest("eed", "eedly", "ed", "edly", "ing", "ingly");
			if (s == null) return;
			if (s == "eed" || s == "eedly") {
				if (w.Length - s.Length >= r1) Replace(s.Length, "ee");
				return;
			}
			if (!HasVowel(0, w.Length - s.Length)) return;
			Replace(s.Length, "");
			if (EndsWith("at") || EndsWith("bl") || EndsWith("iz")) w.Append('e');
			else if (Doubles.Any(EndsWith)) w.Length--;
			else if (IsShort()) w.Append('e');
		}

		void Step1c() {
			int n = w.Length;
			if (n > 2 && (w[n - 1] == 'y' || w[n - 1] == 'Y') && !IsVowel(w[n - 2])) w[n - 1] = 'i';
		}

		void Step2Rule() {
			var m = Step2.Where(p => EndsWith(p.Item1)).OrderByDescending(p => p.Item1.Length).FirstOrDefault();
			if (m.Item1 == null || w.Length - m.Item1.Length < r1) return;
			int before = w.Length - m.Item1.Length;
			if (m.Item1 == "ogi" && (before == 0 || w[before - 1] != 'l')) return;
			if (m.Item1 == "li" && (before == 0 || "cdeghkmnrt".IndexOf(w[before - 1]) < 0)) return;
			Replace(m.Item1.Length, m.Item2);
		}

		void Step3Rule() {
			var m = Step3.Where(p => EndsWith(p.Item1)).OrderByDescending(p => p.Item1.Length).FirstOrDefault();
			if (m.Item1 == null || w.Length - m.Item1.Length < r1) return;
			if (m.Item1 == "ative" && w.Length - m.Item1.Length < r2) return;
			Replace(m.Item1.Length, m.Item2);
		}

		void Step4Rule() {
			string s = Longest(Step4);
			if (s == null || w.Length - s.Length < r2) return;
			int before = w.Length - s.Length;
			if (s == "ion" && (before == 0 || (w[before - 1] != 's' && w[before - 1] != 't'))) return;
			Replace(s.Length, "");
		}

		void Step5() {
			int n = w.Length;
			if (n == 0) return;
			if (w[n - 1] == 'e') {
				if (n - 1 >= r2 || (n - 1 >= r1 && !ShortSyllableEndingAt(n - 1))) w.Length--;
			}
			else if (w[n - 1] == 'l' && n - 1 >= r2 && n > 1 && w[n - 2] == 'l') {
				w.Length--;
			}
		}
	}
}
