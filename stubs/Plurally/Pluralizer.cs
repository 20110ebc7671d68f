// Stand-in for the Plurally library's Pluralizer: hands the work on to the Pluralize.NET package (English rules, whatever the culture).
using System.Globalization;

namespace Plurally {
	public class Pluralizer {
		readonly Pluralize.NET.Pluralizer inner = new Pluralize.NET.Pluralizer();

		public Pluralizer(CultureInfo culture) {
		}

		public bool IsPlural(string word) {
			return !string.IsNullOrEmpty(word) && inner.IsPlural(word);
		}

		public string Singularize(string word) {
			return string.IsNullOrEmpty(word) ? word : inner.Singularize(word);
		}
	}
}
