using QUARATOR.Business.TypeManager;
using QUARATOR.TypeManager;
using System.Text.RegularExpressions;

namespace QUARATOR.Business.TypeManager.Service
{
    /// <summary>
    /// XML of a stored typical phase, as the phase export and the backup before a phase import
    /// write it
    /// </summary>
    public static class TypicalPhaseXml
    {
        /// <summary>
        /// XML of the phase.
        /// </summary>
        /// <param name="id">id of the typical phase</param>
        /// <param name="fromView">read the xml from the view instead of the package function</param>
        public static string PhaseToXml(decimal id, bool fromView = false)
        {
            return PhaseToXmlOb(id, fromView).Content;
        }

        /// <summary>
        /// XML of the phase with its name and its dynamic attributes (AddInfo).
        /// </summary>
        /// <param name="id">id of the typical phase</param>
        /// <param name="fromView">read the xml from the view instead of the package function</param>
        public static GetObjectAsString PhaseToXmlOb(decimal id, bool fromView = false)
        {
            // The pattern matches the XML shape that the chosen source returns.
            Regex name;
            string request;

            if (fromView)
            {
                // In the view's XML the name is a <Name> element.
                name = new Regex("<Name>(.*?)</Name>", RegexOptions.Compiled);
                request = "Select XML from vt12_xml where T12PHTP =:ID";
            }
            else
            {
                // The older form, which the phase package builds as the operation package builds
                // an operation's: the name is the Name attribute of the TypicalPhase element.
                name = new Regex("<TypicalPhase [^>]*\\bName=\"(.*?)\"", RegexOptions.Compiled);
                request = "select TYPICAL_PHASE.Get_TypicalPhase_XML(:ID).GetClobVal() from dual";
            }

            GetObjectAsString os = new GetObjectAsString(id, request, name);

            RTypicalPhase phase = RTypicalPhase.GetTypicalPhase((long)id);
            // The loaded phase's dynamic attributes are attached, whichever source the XML comes
            // from; RTypicalPhase.LoadFromXML reads them back from the AddInfo element.
            os.SetAddInfo(phase);

            return os;
        }
    }
}
