/*
 * Renders an object as its DebuggerDisplay attribute describes, and falls back to ToString when
 * the type has no such attribute or its format is blank. Each {expression} becomes a numbered
 * placeholder and is resolved on the target through ObjectHelper.GetObjectSubItem. string.Format
 * then fills the placeholders, using empty text for nulls.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text.RegularExpressions;
using System.Globalization;

namespace DebuggerDisplayStrings
{
	public class DebuggerDisplayReader
	{
		public string Read(object target)
		{
			string debuggerDisplayFormat = GetDebuggerDisplayFormat(target);
			if (string.IsNullOrWhiteSpace(debuggerDisplayFormat))
			{
			    return target.ToString();
			}

			return EvaluateDebuggerDisplayFormat(debuggerDisplayFormat, target);
		}

        private static string GetDebuggerDisplayFormat(object target)
        {
            // Inherited attributes are ignored, and a null target throws here.
            var interestingAttributes = target.GetType().GetCustomAttributes(typeof(DebuggerDisplayAttribute), false);
            return interestingAttributes.Length > 0 ? ((DebuggerDisplayAttribute) interestingAttributes[0]).Value : null;
        }

		private string EvaluateDebuggerDisplayFormat(string format, object target)
		{
			DebuggerDisplayFormatInfo formatInfo = ExtractFormatInfoFromFormatString(format);

			List<object> formatReplacementValues = new List<object>(formatInfo.FormatReplacements.Length);
			foreach (string match in formatInfo.FormatReplacements)
			{
				object value = QUARATOR.Common.ObjectHelper.GetObjectSubItem(target, match);
				formatReplacementValues.Add(value != null ? value.ToString() : string.Empty);
			}

			return string.Format(formatInfo.FormatString, formatReplacementValues.ToArray());
		}

		private static DebuggerDisplayFormatInfo ExtractFormatInfoFromFormatString(string format)
		{
			DebuggerDisplayFormatInfo result = new DebuggerDisplayFormatInfo();

			Regex regex = new Regex(@"\{(.*?)\}");
			MatchCollection matches = regex.Matches(format);

			result.FormatReplacements = new string[matches.Count];

			// Going from the last match to the first keeps earlier Index values valid while later
			// text changes length. For example, "Id={ID} N={Name}" becomes "Id={0} N={1}" with
			// replacements ID and Name.
			for (int count = matches.Count - 1; count >= 0; count--)
			{
			    var match = matches[count];
			    result.FormatReplacements[count] = match.Groups[1].Value;
				format = format.Remove(match.Index + 1, match.Length - 2).Insert(match.Index + 1, count.ToString(CultureInfo.InvariantCulture));
			}

			result.FormatString = format;

			return result;
		}
	}
}
