/*
 * Returns error objects by code and formats their message text and description from templates read
 * from a data source. The manager keeps one static, case-insensitive cache, so each code gets a
 * single RTypicalError, created on its first request under a lock. Each error reads its fields
 * lazily, because every property getter calls CheckLoad first; the VirtLoad overrides fetch one
 * row through RLoadErrorDescriptionService. Templates mark parameters with '^', and the caller's
 * parameter string is split on '^' to fill those markers in order.
 */
using QUARATOR.Core;
using System;
using System.Collections.Generic;
using QUARATOR.Common;
using System.Data;
using System.Text;
using QUARATOR.TypeManager.Common.Internal.Service;

namespace QUARATOR.TypeManager.Common
{
	public class RTypicalErrorManager : MultiThreadCompatibleObject, ITypicalErrorManager
	{
        /// <summary>
        /// Static, so every manager instance shares it. Keys ignore case, so 'E1' and 'e1' share
        /// one entry, and this class never removes entries.
        /// </summary>
        private static Dictionary<string, RTypicalError> m_ErrorDescCache;

        static RTypicalErrorManager()
		{
            m_ErrorDescCache = new Dictionary<string, RTypicalError>(StringComparer.InvariantCultureIgnoreCase);
		}

        public ITypicalError GetTypicalError(string code)
        {
            if (string.IsNullOrEmpty(code))
            {
                throw new ArgumentNullException("code");
            }

            RTypicalError newError = null;

            // The lookup and the insert run under one lock, so two callers asking for the same new
            // code cannot both add it.
            lock (SyncObject)
            {
                if (!m_ErrorDescCache.TryGetValue(code, out newError))
                {
                    // The constructor only stores the code; the templates are read later, on the
                    // first property read.
                    newError = new RTypicalError(code);
                    m_ErrorDescCache.Add(code, newError);
                }
            }
            return newError;
        }

        public string GetText(string code, string parameters)
        {
            ITypicalError error = GetTypicalError(code);
            return error.GetText(parameters);
        }

        public string GetDescription(string code, string parameters)
        {
            ITypicalError error = GetTypicalError(code);
            return error.GetDescription(parameters);
        }
    }

    internal class RTypicalError : RBaseObject, ITypicalError
    {
        private string m_sCode;
        private string m_sTemplate;
        private string m_sDescriptionTemplate;
        private string m_sGroupName;

        public RTypicalError(string sErrorCode)
        {
            Code = sErrorCode;
        }

        public string Code
        {
            get
            {
                CheckLoad();
                return m_sCode;
            }
            private set
            {
                m_sCode = value;
            }
        }

        public string Template
        {
            get
            {
                CheckLoad();
                return m_sTemplate;
            }
            private set
            {
                m_sTemplate = value;
            }
        }

        public string DescriptionTemplate
        {
            get
            {
                CheckLoad();
                return m_sDescriptionTemplate;
            }
            private set
            {
                m_sDescriptionTemplate = value;
            }
        }

        public string GroupName
        {
            get
            {
                CheckLoad();
                return m_sGroupName;
            }
            private set
            {
                m_sGroupName = value;
            }
        }

        /// <summary>
        /// If the service returns no row, both templates become a single '^'. MakeTextOnPattern
        /// turns that into '{0}', so the text is just the first parameter, and GroupName stays
        /// null.
        /// </summary>
        protected override void VirtLoad(IRSaveProvider provider)
        {
            RLoadErrorDescriptionService service = new RLoadErrorDescriptionService(Code);
			using (var safeReader = service.GetDataReader(provider))
			{
                if (safeReader.Read())
                {
                    Load(safeReader);
                }
				else
				{
                    Template = "^";
                    DescriptionTemplate = "^";
				}
			}
        }

        protected override void VirtLoad(IDataRecord reader)
        {
            // Convert.ToString turns a DBNull column into an empty string, so a missing template
            // reads as empty rather than null.
            Code = Convert.ToString(reader["T99ECOD"]);
            Template = Convert.ToString(reader["T99EPAT"]);
            DescriptionTemplate = Convert.ToString(reader["T99ECOM"]);
            GroupName = Convert.ToString(reader["T99EGRD"]);
        }

        /// <summary>
        /// Turns a '^'-marked pattern into a composite format string and fills it. Example: the
        /// pattern 'Value ^ too big for {x} ^' with parameters 'A^B' becomes 'Value {0} too big for
        /// {{x}} {1}' and yields 'Value A too big for {x} B'. Extra parameters are ignored.
        /// </summary>
        private static string MakeTextOnPattern(string pattern, string parameters)
        {
            string resultText = string.Empty;
			
            if (!string.IsNullOrWhiteSpace(pattern))
            {
                string buffer = pattern.Replace("{", "{{").Replace("}", "}}");

                int count = 0;
                int index = buffer.IndexOf('^');
                while (index > -1)
                {
                    // Placeholders replace the markers one at a time from the left, so they are
                    // numbered in order of appearance. Braces already in the pattern were doubled
                    // above, so string.Format keeps them as literal text.
                    buffer = buffer.Substring(0, index) + 
                             "{" + count.ToString() + "}" +
                             (index >= buffer.Length ? "" : buffer.Substring(index + 1));

                    index = buffer.IndexOf('^');
                    count++;
                }

                int countParameters = count;
                
                // Every slot starts as the fixed placeholder text, so a marker with no matching
                // parameter still formats instead of making string.Format throw.
                string[] preparedParams = new string[countParameters];
                for (int i = 0; i < preparedParams.Length; i++)
                {
                    preparedParams[i] = "<Нет значения>";
                }

                // Callers never pass null here. An empty string splits into one empty entry, so
                // the first marker gets '' and any later markers get the placeholder text.
                var splitedParams = parameters.Split(new char[] { '^' });
                if (splitedParams.Length < countParameters)
                {
                    countParameters = splitedParams.Length;
                }

                for (int i = 0; i < countParameters; i++)
                {
                    preparedParams[i] = splitedParams[i];
                }

                resultText = string.Format(buffer, preparedParams);
            }

            return resultText;
        }

        /// <summary>
        /// An empty or whitespace description template gives an empty string rather than the code,
        /// unlike GetText.
        /// </summary>
        public string GetDescription(string parameters)
        {
            string resultText = string.Empty;
			
            if (!string.IsNullOrWhiteSpace(DescriptionTemplate))
            {
                resultText = MakeTextOnPattern(DescriptionTemplate, parameters ?? string.Empty);
            }

            return resultText;
        }

        /// <summary>
        /// Falls back in two steps. With no template, the text is the code, followed by ': ' and
        /// the parameters if there are any. A whitespace-only result is then replaced by the code.
        /// Example: code E5 with no template and parameters 'x^y' gives 'E5: x^y'.
        /// </summary>
        public string GetText(string parameters)
        {
            string resultText;
			
            if (!string.IsNullOrWhiteSpace(Template))
            {
                resultText = MakeTextOnPattern(Template, parameters ?? string.Empty);
            }
			else
			{
				StringBuilder sb = new StringBuilder(Code);
				if (!string.IsNullOrEmpty(parameters))
				{
                    sb.Append(':');
                    sb.Append(' ');
                    sb.Append(parameters);
				}

                resultText = sb.ToString();
			}

			// A template that formats to whitespace only, such as '^' with the parameter ' ',
			// falls back to the bare code.
			if (string.IsNullOrWhiteSpace(resultText))
			{
                resultText = Code;
			}
			
            return resultText;
        }
    }
}
