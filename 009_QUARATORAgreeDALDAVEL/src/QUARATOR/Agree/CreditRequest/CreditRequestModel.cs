using QUARATOR.Activity.Core;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.Agree.CreditRequest
{
    /// <summary>
    /// View model of the credit request phase: the report that chooses the product, the parameter string that
    /// report is run with, the client the request is made for, and whether the user's own validation and the
    /// additional information tab are used.
    /// </summary>
    public class CreditRequestModel : RBasePhaseViewModel
    {
        public CreditRequestModel(IActivity activity, string selectAgreeTypeReport, string reportParameters)
            : base(activity)
        {
            SelectAgreeTypeReport = selectAgreeTypeReport;
            ReportParameters = reportParameters;
        }

        /// <summary>Name of the report that chooses the product; empty when the step names none.</summary>
        public string SelectAgreeTypeReport { get; private set; }

        /// <summary>The report's parameters, ';'-separated "name = value" pairs.</summary>
        public string ReportParameters { get; private set; }

        public bool UsingUserValidate { get; set; }

        public bool IsViewDopInfo { get; set; }

        public decimal ClientId { get; set; }
    }
}
