using System;
using System.Collections.Generic;
using System.Globalization;

namespace MivoNor.Utils
{
    /// <summary>
    /// What the save says about itself. It is kept in the save under SaveManager.MetaDataKey.
    /// </summary>
    public class MetaData
    {
        private const string SaveTimeKey = "SaveTime";

        /// <summary>
        /// DateTime.MinValue until something has been saved.
        /// </summary>
        public DateTime SaveTime { get; set; } = DateTime.MinValue;

        /// <summary>
        /// The save time stored in a whole save, or DateTime.MinValue when it has none.
        /// </summary>
        public DateTime ExtractDateTime(Dictionary<string, Dictionary<string, string>> data)
        {
            Dictionary<string, string> meta;
            string text;
            DateTime time;
            if (data != null && data.TryGetValue(SaveManager.MetaDataKey, out meta) && meta != null
                && meta.TryGetValue(SaveTimeKey, out text)
                && DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out time))
            {
                return time;
            }
            return DateTime.MinValue;
        }

        internal Dictionary<string, string> ToDictionary()
        {
            return new Dictionary<string, string> { { SaveTimeKey, SaveTime.ToString("o", CultureInfo.InvariantCulture) } };
        }
    }
}
