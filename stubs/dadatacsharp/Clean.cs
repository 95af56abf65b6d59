// Stand-in for the dadata data-cleaning web service client (namespace dadatacsharp). The service
// can't be reached from here: a request answers with no records.
using System.Collections.Generic;

namespace dadatacsharp
{
    public class CleanClient
    {
        public CleanClient(string token, string secret, string host, string protocol)
        {
        }

        /// <summary>Cleans each input as a record of type T.</summary>
        public IList<T> Clean<T>(IEnumerable<string> inputs)
        {
            return new List<T>();
        }
    }

    public class PhoneData { }
    public class PassportData { }
    public class EmailData { }
}
