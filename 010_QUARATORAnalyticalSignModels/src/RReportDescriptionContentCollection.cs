/*
 * Collection of report form content rows read by GetReportFormContentList with F04RCID as the item
 * id, filtered by ReportFormID; RReportDescription.ContentList links that filter to the form's ID.
 */
namespace QUARATOR.AnalyticalSign.Models {
    using System.Collections.Generic;
    using System.Data;
    using QUARATOR.Common;

    [RReadCollection("ANALYTICAL_SIGN.GetReportFormContentList", ColID = "F04RCID", ThisOnly = true)]
    public class RReportDescriptionContentCollection : RObjectCollection<RReportDescriptionContent> {
        #region Constructors

        public RReportDescriptionContentCollection() {
        }

        /// <summary>
        /// Wraps an existing sequence; ReportFormID keeps its default of 0.
        /// </summary>
        public RReportDescriptionContentCollection(IEnumerable<RReportDescriptionContent> coll)
            : base(coll) { }
        #endregion Constructors

        #region Private Members

        private decimal m_ReportFormID;

        #endregion Private Members

        #region Public Properties

        /// <summary>
        /// Bound as an input-only numeric parameter; a value of 0 is passed as is.
        /// </summary>
        [RServiceProperty("p_nRFID", Direction = ParameterDirection.Input, OutDbType = DbParameterType.OracleNumber)]
        public decimal ReportFormID {
            get {
                return m_ReportFormID;
            }
            set {
                m_ReportFormID = value;
            }
        }

        #endregion Public Properties
    }
}
