/*
 * Converts between system-name strings and the AttributeSystemName enum. Names starting with "3"
 * gain a leading underscore because enum members cannot begin with a digit, and ToString strips it
 * again.
 */
using System;
using QUARATOR.Business.TypeManager;

namespace QUARATOR.TypeManager
{
    internal static class AttributeSystemNameUtility
    {
        public static AttributeSystemName FromString(string sysName)
        {
            AttributeSystemName result = AttributeSystemName.None;
            if (!string.IsNullOrWhiteSpace(sysName))
            {
                if (sysName.StartsWith("3", StringComparison.InvariantCultureIgnoreCase))
                {
                    sysName = "_" + sysName;
                }
                // The parse is case-sensitive; on failure TryParse sets result to the enum's zero
                // value.
                Enum.TryParse(sysName, out result);
            }
            return result;
        }

        public static string ToString(AttributeSystemName systemName)
        {
            string text = string.Empty;
            // The zero value yields an empty string.
            if (systemName != 0)
            {
                text = systemName.ToString();
                if (text.StartsWith("_3", StringComparison.InvariantCultureIgnoreCase))
                {
                    text = text.Substring(1);
                }
            }
            return text;
        }
    }
}
