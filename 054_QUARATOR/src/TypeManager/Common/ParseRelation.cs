/*
 * Comparison parser. Two-character operators (!=, <=, >=) are tried before single ones, because
 * "a<=b" would also match the second pattern with '=' as operator.
 */
using System.Text.RegularExpressions;

namespace QUARATOR.TypeManager.Common
{
    /// <summary>Сравнение числовых, строковых и других</summary>
    public class ParseRelation : ParseFunction
    {
        public ParseRelation()
        {
            RegexList.Add(new Regex(@"^\s*(" + _pattern + @")[\s]*(?!<=<)(?'fun'!=|<=|>=)[\s]*(" + _pattern + @")\s*$", RegexOptions.Compiled));
            RegexList.Add(new Regex(@"^\s*(" + _pattern + @")[\s]*(?!<=<)(?'fun'>|<|=)[\s]*(" + _pattern + @")\s*$", RegexOptions.Compiled));
        }
    }
}
