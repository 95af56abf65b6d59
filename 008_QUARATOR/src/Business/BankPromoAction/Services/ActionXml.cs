/*
 * Returns the XML text stored for an id by running a one-row query through GetObjectAsString and
 * reading its Content.
 */
using System.Linq;
using QUARATOR.Common;
using QUARATOR.TypeManager;

namespace QUARATOR.Business.BankPromoAction.Services
{
    static public class ActionXml
    {
        static private readonly string sSQL = @"Select XML from vt50_xml where ID=:ID";
        
        public static string ActionToXml(decimal id)
        {
            GetObjectAsString cmd = new GetObjectAsString(id, sSQL);

            return cmd.Content;
        }
    }
}
