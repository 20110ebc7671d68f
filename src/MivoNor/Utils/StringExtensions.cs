using System.Text.RegularExpressions;

namespace MivoNor.Utils
{
    public static class StringExtensions
    {
        private static readonly Regex wordBoundary = new Regex("(?<=[a-z0-9])(?=[A-Z])|(?<=[A-Z])(?=[A-Z][a-z])");

        /// <summary>
        /// "TimeTrial" gives "Time Trial"; a run of capitals stays together ("ABCWord" gives "ABC Word").
        /// </summary>
        public static string SplitCamelCase(this string text)
        {
            return string.IsNullOrEmpty(text) ? text : wordBoundary.Replace(text, " ");
        }
    }
}
