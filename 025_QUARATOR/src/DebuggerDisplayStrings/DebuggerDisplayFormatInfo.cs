/*
 * Holds a DebuggerDisplay format rewritten to numbered placeholders, plus the expressions those
 * placeholders replace.
 */
namespace DebuggerDisplayStrings
{
	internal class DebuggerDisplayFormatInfo
	{
		public string FormatString { get; set; }
		public string[] FormatReplacements { get; set; }
	}
}
