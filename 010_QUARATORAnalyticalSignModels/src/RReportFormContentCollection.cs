/*
 * Collection of RReportFormContent with no read attribute or filter properties; only a
 * parameterless constructor is declared.
 */
namespace QUARATOR.AnalyticalSign.Models {
    using QUARATOR.BusinessFactory;
    using QUARATOR.Core;
    using QUARATOR.Common;

    public class RReportFormContentCollection : RObjectCollection<RReportFormContent> {
        #region Constructors

        public RReportFormContentCollection() {
        }

        #endregion Constructors
    }
}
