/*
 * Collection of report form groups read by GetReportFormGroups with F02RGID as the item id; it
 * declares no filter properties of its own.
 */
namespace QUARATOR.AnalyticalSign.Models {
    using QUARATOR.Business.BankTopology;
    using QUARATOR.BusinessFactory;
    using QUARATOR.Core;
    using QUARATOR.ViewModel.Core;
    using QUARATOR.Common;
    using QUARATOR.ABS.Interfaces;

    [RReadCollection("ANALYTICAL_SIGN.GetReportFormGroups", ColID = "F02RGID", ThisOnly = true)]
    public class RReportDescriptionGroupCollection : RObjectCollection<RReportDescriptionGroup> {
        #region Constructors

        public RReportDescriptionGroupCollection() {
        }

        #endregion Constructors

    }
}
