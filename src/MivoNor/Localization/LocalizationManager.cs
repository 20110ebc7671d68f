/*
 * Loads a CSV table of translations from Resources when the singleton initializes, finds each
 * Language's column in a header row, and looks up text by key in the current language's column.
 * The chosen language is kept under the PlayerPrefs key "Language" and restored at start, and
 * changing it raises the static OnLanguageChanged event. Static helpers turn CSV text into a
 * string grid and back, and read rows or cells from a grid.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using MivoNor.Utils;

namespace MivoNor.Localization
{
    public class LocalizationManager : MonoSingleton<LocalizationManager>
    {
        public delegate void LanguageChangedDelegate(Language currentLang);
        public static event LanguageChangedDelegate OnLanguageChanged;

        private const string UNKNOWN_KEY = "???";

        [SpaceAttribute(10)]
        [SerializeField]
        private string dictionaryPath = "Language/Dict";
        /// <summary>
        /// languageKeyRow is the header row holding language names and languageKeyColumn the column
        /// holding text keys; the language search starts at that column and the key search at that
        /// row.
        /// </summary>
        [Header("Parsing Settings")]
        [SerializeField]
        private int languageKeyRow;
        [SerializeField]
        private int languageKeyColumn;

        private const Char ROW_SEPARATOR = '\n';
        private const char COL_SEPARATOR = ',';

        private string[,] dictionary;
        private Language currentLanguage;
        /// <summary>
        /// Maps each Language to its column in dictionary, or -1 when its name is not found in the
        /// header row.
        /// </summary>
        private Dictionary<Language, int> colMap = new Dictionary<Language, int>();

        [Serializable]
        public enum Language
        {
            en,
            fr,
            it,
            jp
        }

        public Language CurrentLanguage
        {
            get
            {
                return currentLanguage;
            }
        }

        /// <summary>
        /// A new CultureInfo is built on every call. en, fr and jp map to region cultures (jp is no
        /// culture name); other languages pass the enum name as the culture name.
        /// </summary>
        public CultureInfo CurrentCulture
        {
            get
            {
                switch (currentLanguage)
                {
                    case Language.en:
                        return new CultureInfo("en-AU");
                    case Language.fr:
                        return new CultureInfo("fr-FR");
                    case Language.jp:
                        return new CultureInfo("ja-JP");
                    default:
                        return new CultureInfo(currentLanguage.ToString());
                }
            }
        }

        /// <summary>
        /// GetText needs Init to have filled colMap, or its lookup throws KeyNotFoundException.
        /// With no stored language, 0 (en) is saved first; the stored number is then cast straight
        /// to Language.
        /// </summary>
        protected override void Init()
        {
            dictionary = CsvToMultiArray(dictionaryPath);

            foreach (Language lang in Enum.GetValues(typeof(Language)))
            {
                var langString = lang.ToString();

                // find language that matches the key in column i
                int langCol = -1;
                // Header cells are compared with the enum name exactly, e.g. a cell "fr" in column
                // 3 gives colMap[fr] = 3.
                for (int i = languageKeyColumn; i < dictionary.GetLength(1); ++i)
                {
                    if (string.Equals(langString, dictionary[languageKeyRow, i]))
                    {
                        langCol = i;
                        break;
                    }
                }

                colMap.Add(lang, langCol);
            }

            if(!HasLanguage())
            {
                PlayerPrefs.SetInt("Language", 0);
            }

            currentLanguage = (Language)PlayerPrefs.GetInt("Language");
        }

        public bool HasLanguage()
        {
            return PlayerPrefs.HasKey("Language");
        }

        /// <summary>
        /// Returns an empty string when the language column is 0 or -1 or the key is not found; the
        /// key search starts at the header row, takes the first match, and only a row above 0 is
        /// used.
        /// </summary>
        public string GetText(string textKey)
        {
            string text = string.Empty;
            int langCol = colMap[currentLanguage];
            if (langCol > 0)
            {
                // find key in the key column
                int keyRow = -1;
                for (int i = languageKeyRow; i < dictionary.GetLength(0); ++i)
                {
                    if (string.Equals(textKey, dictionary[i, languageKeyColumn]))
                    {
                        keyRow = i;
                        break;
                    }
                }

                if (keyRow > 0)
                {
                    text = dictionary[keyRow, langCol];
                }
            }

            return text;
        }

        /// <summary>
        /// Choosing the current language again does nothing and raises no event; otherwise the
        /// choice is saved to PlayerPrefs before listeners are told.
        /// </summary>
        public void ChangeLanguageTo(Language inLanguage)
        {
            if (currentLanguage == inLanguage)
            {
                return;
            }

            currentLanguage = inLanguage;

            PlayerPrefs.SetInt("Language", (int)inLanguage);

            if (OnLanguageChanged != null)
            {
                OnLanguageChanged(inLanguage);
            }
        }

        public static string[,] CsvToMultiArray(string filePath)
        {
            TextAsset textAsset = Resources.Load(filePath) as TextAsset;
            return CsvStringToMultiArray(textAsset.text);
        }

        /// <summary>
        /// Rows are split on newline and trimmed, which also drops a trailing carriage return. The
        /// grid width comes from the first row split on every comma, quotes ignored; each row is
        /// then split quote-aware by SplitCSV, extra cells are dropped and short rows leave null
        /// cells. Each cell loses one outer quote at each end, has a literal \n turned into a
        /// newline and doubled quotes turned into one, so the quoted cell "say ""hi""" becomes say
        /// "hi".
        /// </summary>
        public static string[,] CsvStringToMultiArray(string inString)
        {
            string[] rows = inString.Split(ROW_SEPARATOR);
            string[] firstRow = rows[0].Trim().Split(COL_SEPARATOR);
            int numRows = rows.Length;
			int numCols = firstRow.Length;

            string[,] output = new string[numRows, numCols];

            for (int iRow = 0; iRow < rows.Length; ++iRow)
            {
                string[] cols = System.Linq.Enumerable.ToArray(rows[iRow].Trim().SplitCSV());
                
                for (int iCol = 0; iCol < Mathf.Min(numCols, cols.Length); ++iCol)
                {
                    var col = cols[iCol];
                    col = System.Text.RegularExpressions.Regex.Replace(col, "^\"|\"$", string.Empty);
                    col = col.Replace("\\n", "\n");
                    col = col.Replace("\"\"", "\"");

                    output[iRow, iCol] = col;
                }
            }

            return output;
        }

        public static string MultiArrayToCsvString(string [,] inArray)
        {
            // Cells are joined with commas and rows with newlines, with no trailing newline. A cell is
            // written as CsvStringToMultiArray reads it: a newline as \n, and a cell holding a comma or
            // a quote in quotes, its quotes doubled.
            string output = string.Empty;
            int numRows = inArray.GetLength(0);
            int numCols = inArray.GetLength(1);

            for (int iRow = 0; iRow < numRows; ++iRow)
            {
                for (int iCol = 0; iCol < numCols; ++iCol)
                {
                    // Null cells, as CsvStringToMultiArray leaves for short rows, are written as
                    // empty.
                    var cell = (inArray[iRow, iCol] ?? string.Empty).Replace("\n", "\\n");
                    if (cell.IndexOfAny(new[] { COL_SEPARATOR, '"' }) >= 0) { cell = "\"" + cell.Replace("\"", "\"\"") + "\""; }
                    output += cell;
                    if (iCol == numCols - 1) 
                    {
                        if(iRow == numRows - 1)
                        {
                            output += string.Empty;
                        }
                        else
                        {
                            output += ROW_SEPARATOR;
                        }
                    }
                    else
                    {
                        output += COL_SEPARATOR;
                    }
                }
            }

            return output;
        }

        /// <summary>
        /// Copies one row of the grid into a new array as wide as the grid; a row outside the grid
        /// throws IndexOutOfRangeException.
        /// </summary>
        public static string[] GetRowFromMultiArray(int inRow, string[,] inMultiArray)
        {
            int width = inMultiArray.GetLength(1);
            string[] row = new string[width];

            for (int iCol = 0; iCol < width; ++iCol)
            {
                row[iCol] = inMultiArray[inRow, iCol];
            }

            return row;
        } 

        /// <summary>
        /// Finds the first row whose column 0 equals inRow and the first column whose row 0 equals
        /// inCol. No match, or a match in row 0, returns an empty string; a missing column leaves
        /// foundCol at 0, so the result is that row's column-0 cell, which is inRow itself.
        /// </summary>
        public static string GetStringFromMultiArray(string inRow, string inCol, string[,] inMultiArray)
        {
            string rowCol = string.Empty;
            int foundRow = 0;
            int foundCol = 0;

            for (int i = 0; i < inMultiArray.GetLength(0); ++i)
            {
                if (string.Equals(inRow, inMultiArray[i, 0]))
                {
                    foundRow = i;
                    break;
                }
            }

            if(foundRow > 0)
            {
                for(int i = 0; i < inMultiArray.GetLength(1); ++i)
                {
                    if(string.Equals(inCol, inMultiArray[0, i]))
                    {
                        foundCol = i;
                        break;
                    }
                }

                rowCol = inMultiArray[foundRow, foundCol];
            }

            return rowCol;
        }
    }

    public static class StringHelper
    {
        /// <summary>
        /// Each match starts at the input start or at a comma and takes either a quoted field,
        /// doubled quotes allowed, or a run of non-commas; the leading comma is then trimmed.
        /// "a,,b" gives a, an empty string and b, while x,"1,2" gives x and "1,2" with its quotes
        /// kept.
        /// </summary>
        public static IEnumerable<string> SplitCSV(this string input)
        {
            System.Text.RegularExpressions.Regex csvSplit = new System.Text.RegularExpressions.Regex("(?:^|,)(\"(?:[^\"]+|\"\")*\"|[^,]*)");
            foreach (System.Text.RegularExpressions.Match match in csvSplit.Matches(input))
            {
                yield return match.Value.TrimStart(',');
            }
        }
    }
}
