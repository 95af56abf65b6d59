/*
 * Supplies an editable phase view model with two report contexts for the current operation, both
 * built from the base class's script state. Each property creates its context on first read and
 * caches it in a private field, so the OPID parameter is fixed at that first read.
 */
using System;
using QUARATOR.Activity.Core;
using QUARATOR.Financial;
using QUARATOR.ReportGeneration;
using QUARATOR.ViewModel.Core;
namespace QUARATOR.Financial.DALDAVEL.Applications.ViewModels

{
	public class TreasureTurnConfirmViewModel : RBaseEditablePhaseViewModel
	{
		public RReportContext N29ReportContext
		{
			get
			{
				if (this.n29ReportContext == null)
				{
					this.n29ReportContext = new RReportContext();
					// The OPID is converted to an unsigned integer and formatted as a key-value
					// pair, so an OPID of 42 gives "OPID=42".
					this.n29ReportContext.ParametersString = "OPID=" + Convert.ToUInt64(base.ScriptState.OPID).ToString();
					this.n29ReportContext.ReportName = "UchdocAndStornoDocumentList";
					this.n29ReportContext.ScriptState = base.ScriptState;
				}
				return this.n29ReportContext;
			}
		}

		public RReportContext N08ReportContext
		{
			get
			{
				if (this.n08ReportContext == null)
				{
					this.n08ReportContext = new RReportContext();
					// This uses the same parameter string and script state as N29ReportContext;
					// only the report name differs.
					this.n08ReportContext.ParametersString = "OPID=" + Convert.ToUInt64(base.ScriptState.OPID).ToString();
					this.n08ReportContext.ReportName = "TreasureTurnList";
					this.n08ReportContext.ScriptState = base.ScriptState;
				}
				return this.n08ReportContext;
			}
		}
		public TreasureTurnConfirmViewModel(IActivity activity) : base(activity)
		{
		}
		private RReportContext n29ReportContext;

		private RReportContext n08ReportContext;


	}
}
