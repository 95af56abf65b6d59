/*
 * Collection of report forms read by GetReportFormList with F03RFID as the item id, filtered by
 * the group id held in GroupID.
 */
namespace QUARATOR.AnalyticalSign.Models {
    using System.Data;
    using QUARATOR.BusinessFactory;
    using QUARATOR.Core;
    using QUARATOR.Common;

    [RReadCollection("ANALYTICAL_SIGN.GetReportFormList", ColID = "F03RFID", ThisOnly = true)]
    public class RReportDescriptionCollection : RObjectCollection<RReportDescription> {
        #region Private Members

        private decimal m_GroupID;

        #endregion Private Members

        #region Constructors

        public RReportDescriptionCollection() {

        }

        #endregion Constructors

        #region Public Properties

        /// <summary>
        /// Input-only numeric parameter; the report form group's ReportDescriptionList links this
        /// property to the group's ID.
        /// </summary>
        [RServiceProperty("p_nRGID", Direction = ParameterDirection.Input, OutDbType = DbParameterType.OracleNumber)]
        public decimal GroupID {
            get {
                return m_GroupID;
            }
            set {
                m_GroupID = value;
            }
        }

        #endregion

    }

}
