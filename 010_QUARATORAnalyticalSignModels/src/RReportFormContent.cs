/*
 * Report form content object with only a constructor; all its behaviour comes from RObject.
 */
namespace QUARATOR.AnalyticalSign.Models {
    using QUARATOR.BusinessFactory;
    using QUARATOR.Core;
    using QUARATOR.Common;

    public class RReportFormContent : RObject {

        #region Constructors

        public RReportFormContent() {
        }

        #endregion Constructors
    }
}
