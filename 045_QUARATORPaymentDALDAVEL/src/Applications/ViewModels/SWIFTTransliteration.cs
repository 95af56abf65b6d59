using System.Collections.Generic;
using System.Text;

namespace QUARATOR.Payment.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// Writes a Russian text in the Latin letters a SWIFT message allows: each Cyrillic letter becomes its
    /// Latin counterpart, in upper or lower case as it stands; any other character is kept
    /// </summary>
    public static class SWIFTTransliteration
    {
        private static readonly Dictionary<char, string> letters = new Dictionary<char, string>
        {
            { 'А', "A" }, { 'Б', "B" }, { 'В', "V" }, { 'Г', "G" }, { 'Д', "D" }, { 'Е', "E" }, { 'Ё', "E" },
            { 'Ж', "ZH" }, { 'З', "Z" }, { 'И', "I" }, { 'Й', "I" }, { 'К', "K" }, { 'Л', "L" }, { 'М', "M" },
            { 'Н', "N" }, { 'О', "O" }, { 'П', "P" }, { 'Р', "R" }, { 'С', "S" }, { 'Т', "T" }, { 'У', "U" },
            { 'Ф', "F" }, { 'Х', "KH" }, { 'Ц', "TS" }, { 'Ч', "CH" }, { 'Ш', "SH" }, { 'Щ', "SHCH" },
            { 'Ъ', "" }, { 'Ы', "Y" }, { 'Ь', "" }, { 'Э', "E" }, { 'Ю', "IU" }, { 'Я', "IA" }
        };

        /// <summary>
        /// The text in Latin letters; null stays null
        /// </summary>
        public static string Convert(string text)
        {
            if (text == null)
            {
                return null;
            }
            StringBuilder result = new StringBuilder(text.Length);
            foreach (char c in text)
            {
                string latin;
                if (letters.TryGetValue(char.ToUpperInvariant(c), out latin))
                {
                    result.Append(char.IsLower(c) ? latin.ToLowerInvariant() : latin);
                }
                else
                {
                    result.Append(c);
                }
            }
            return result.ToString();
        }
    }
}
