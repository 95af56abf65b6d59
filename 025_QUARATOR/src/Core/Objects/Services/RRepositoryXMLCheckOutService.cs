/*
 * Wraps the XMLREPOSIT.CheckOut and XMLREPOSIT.CheckIn service calls for a repository XML
 * document. The document's ID goes out as OBID and the user name as USERN, and the ERR and ERRDESC
 * outputs come back in Errors and ErrorPatameters.
 */
using System.Data;
using QUARATOR.Common;

namespace QUARATOR.Core.Objects.Services
{
    /// <summary>
    /// AutoAddErrorParam is false, and the ERR and ERRDESC parameters are declared explicitly
    /// below, each sized 32000.
    /// </summary>
    [RServiceName("XMLREPOSIT.CheckOut", AutoAddErrorParam = false)]
    internal class RRepositoryXMLCheckOutService : RExecServiceAdapter
    {
        public RRepositoryXMLCheckOutService(RRepositoryXMLDocument document, string checkOutUser)
        {
            Document = document;
            CheckOutUser = checkOutUser;
        }
        /// <summary>
        /// Document is excluded from the service parameters; only its ID is sent, through OBID.
        /// </summary>
        [RNonServiceProperty]
        public RRepositoryXMLDocument Document { get; set; }

        /// <summary>
        /// Reads Document.ID on every access, so Document must be non-null whenever OBID is read;
        /// the constructor sets it.
        /// </summary>
        [RServiceProperty("OBID")]
        decimal OBID { get { return Document.ID; } }

        [RServiceProperty("USERN")]
        public string CheckOutUser { get; set; }

        [RServiceProperty("ERR", Direction = ParameterDirection.Output, OutDbType = DbParameterType.OutString, Size = 32000)]
        public string Errors { get; set; }

        [RServiceProperty("ERRDESC", Direction = ParameterDirection.Output, OutDbType = DbParameterType.OutString, Size = 32000)]
        public string ErrorPatameters { get; set; }

    }

    /// <summary>
    /// Check-in counterpart with the same parameter set as the check-out service.
    /// </summary>
    [RServiceName("XMLREPOSIT.CheckIn", AutoAddErrorParam= false)]
    class RRepositoryXMLCheckInService : RExecServiceAdapter
    {
        public RRepositoryXMLCheckInService(RRepositoryXMLDocument document, string checkInUser)
        {
            Document = document;
            CheckInUser = checkInUser;
        }

        [RNonServiceProperty]
        public RRepositoryXMLDocument Document { get; set; }

        [RServiceProperty("OBID")]
        decimal OBID { get { return Document.ID; } }

        [RServiceProperty("USERN")]
        public string CheckInUser { get; set; }

        [RServiceProperty("ERR", Direction = ParameterDirection.Output, OutDbType = DbParameterType.OutString, Size = 32000)]
        public string Errors { get; set; }

        [RServiceProperty("ERRDESC", Direction = ParameterDirection.Output, OutDbType = DbParameterType.OutString, Size = 32000)]
        public string ErrorPatameters { get; set; }
    }
}
