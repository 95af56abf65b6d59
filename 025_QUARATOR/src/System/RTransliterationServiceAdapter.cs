using System.Data;
using QUARATOR.Common;

namespace System
{
    /// <summary>
    /// Wraps the stored function that transliterates a string; its return value is the result.
    /// The function name is the server's contract and is not named by any other file.
    /// </summary>
    [RServiceName("UTILS.Transliterate", AutoAddErrorParam = false)]
    internal class RTransliterationServiceAdapter : RExecServiceAdapter
    {
        public RTransliterationServiceAdapter(string source)
        {
            Source = source;
        }

        [RServiceProperty("p_sSource")]
        public string Source { get; private set; }

        [RServiceProperty(Direction = ParameterDirection.ReturnValue, OutDbType = DbParameterType.Varchar2, Size = 4000)]
        public string Result { get; private set; }
    }
}
