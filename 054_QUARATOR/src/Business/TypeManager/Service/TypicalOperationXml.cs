using QUARATOR.Business.TypeManager;
using QUARATOR.TypeManager;
using System.Text.RegularExpressions;

namespace QUARATOR.Business.TypeManager.Service
{
    /// <summary>
    /// Definitions des methodes pour acceder à l'objet xml
    /// </summary>
    public static class TypicalOperationXml
    {

        /// <summary>
        /// loader of xml.
        /// </summary>
        /// <param name="id">id of typicalOperation</param>
        public static string OperationToXml(decimal id)
        {

            // This calls the package-function path, because fromView keeps its default of false.
            return OperationToXmlOb(id).Content;
        }

        /// <summary>
        /// loader of xml.
        /// </summary>
        /// <param name="id">id of typicalOperation</param>
        /// <param name="fromView">read the xml from the view instead of the package function</param>
        public static GetObjectAsString OperationToXmlOb(decimal id, bool fromView = false)
        {
            // The pattern must match the XML shape that the chosen source returns, so the pattern
            // and the query are always picked together.
            Regex name;
            string request;

            if (fromView)
            {
                // In the view's XML the name is a <Name> element; the lazy group stops at the
                // first closing tag.
                name = new Regex("<Name>(.*?)</Name>", RegexOptions.Compiled);
                request = "Select XML from vt11_xml where T11OPTP =:ID";
            }
            else
            {
                // In the package function's XML the name is the Name attribute of the
                // TypicalOperation element; \s is the whitespace before it, so an attribute
                // such as ConstantName does not match.
                name = new Regex("<TypicalOperation [^>]*\\" + "sName=\"(.*?)\"", RegexOptions.Compiled);
                request = "select TYPICAL_OPERATION.Get_TypicalOperation_XML(:ID).GetClobVal() from dual";
            }

            GetObjectAsString os = new GetObjectAsString(id, request, name);

            // The cast to long drops any fractional part of the ID. GetOperation must succeed
            // before the object is returned.
            RTypicalOperation to = RTypicalOperation.GetOperation((long)id);
            // The loaded operation is attached to the result, whichever source the XML comes from.
            os.SetAddInfo(to);

            return os;
        }
    }
}
