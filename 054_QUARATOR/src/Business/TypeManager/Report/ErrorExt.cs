/*
 * Extension helpers that read an RErrorCollection. One finds the first entry by code, one reports
 * whether any entry is an error and whether any is a warning, and one joins every entry's text
 * into one newline-separated string. Each walks the whole collection once and keeps no state
 * between calls.
 */
using QUARATOR.Common;
using System.Text;

namespace QUARATOR.Business.TypeManager.Report
{
    public static class ErrorExt
    {
        public static RError GetErrorByCode(this RErrorCollection errorCollection, string code)
        {
            foreach (RError item in errorCollection)
            {
                // A null, empty or whitespace code matches the first entry whose Code is "TEXT".
                // Any other code needs an exact match, the first match wins, and null entries are
                // skipped.
                if (item != null && (item.Code == code || item.Code == "TEXT" && string.IsNullOrWhiteSpace(code)))
                {
                    return item;
                }
            }
            return null;
        }
        public static bool HasError(this RErrorCollection errorCollection, out bool warning)
        {
            warning = false;
            var hasError = false;
            // The loop never stops early, so warning is still set when a warning comes after the
            // first error.
            foreach (RError item in errorCollection)
            {
                if (item != null && item.IsError)
                {
                    hasError = true;
                }
                if (item != null && item.IsWarning)
                    warning = true;
            }
            return hasError;
        }

        public static string GetErrorText(this RErrorCollection errorCollection)
        {
            var strBuilder = new StringBuilder();
            foreach (RError item in errorCollection)
            {
                // The cast makes the RErrorData Text property be read, which prefixes the property
                // name, instead of the base Text.
                if (item is RErrorData)
                {
                    var errData = (item as RErrorData);
                    strBuilder.AppendLine(errData.Text);
                }
                else
                    strBuilder.AppendLine(item.Text);
            }
            return strBuilder.ToString();
        }
    }
}
