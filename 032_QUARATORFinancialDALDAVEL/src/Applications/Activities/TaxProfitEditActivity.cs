/*
 * Activity that opens the taxable-income edit form. It supplies TaxProfitEditView as the view and
 * builds a TaxProfitEditViewModel around an RTaxProfitRecord. That record is either newly created
 * or loaded by id.
 */
using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Activity.Core;
using QUARATOR.BusinessFactory;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.Financial.DALDAVEL.Applications.Activities
{
	/// <summary>
	/// Описывает интерфейс взаимодействия с записью о налогооблагаемом доходе
	/// </summary>
	public class TaxProfitEditActivity : TaxBaseEditActivity
	{
		public TaxProfitEditActivity(IScriptState scriptState)
			: base(scriptState, RObjectStandardTypes.TaxProfit)
		{
		}

		protected override QUARATOR.View.Core.IView OnGetView()
		{
			return new QUARATOR.Financial.DALDAVEL.Presentation.TaxAccounting.TaxProfitEditView();

		}

		protected override IViewModel OnGetViewModel()
		{
            // A RecordId of 0 means there is no stored record yet, so a new one is built from the
            // base activity's client, operation, date, owner and Jpid values. Any other id is
            // loaded through the business object factory. The record is also kept in TaxProfit.
            TaxProfit = (RecordId == 0) ? new QUARATOR.Financial.TaxAccounting.RTaxProfitRecord(ClientId, OperId, OperDate, OperOwid, Jpid) : RBusinessObjectFactory.Current.GetObject<QUARATOR.Financial.TaxAccounting.RTaxProfitRecord>(RecordId);
            return new QUARATOR.Financial.DALDAVEL.Applications.ViewModels.TaxProfitEditViewModel(this, TaxProfit);
		}

        public QUARATOR.Financial.TaxAccounting.RTaxProfitRecord TaxProfit { get; set; }
	}
}
