/*
 * Parses string concatenation written with the '||' operator, using the inherited regex Parse.
 */
using System.Text.RegularExpressions;

namespace QUARATOR.TypeManager.Common
{
    /// <summary>Сложение строк</summary>
    public class ParseСoncatenation : ParseFunction
    {
        public ParseСoncatenation()
        {
            RegexList.Add(new Regex(@"^\s*(" + _pattern + @")[\s]*(?!<=<)(?'fun'\|\|)[\s]*(" + _pattern + @")\s*$", RegexOptions.Compiled));
        }
    }
}
