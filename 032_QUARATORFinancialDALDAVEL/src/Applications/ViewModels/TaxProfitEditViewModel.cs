/*
 * View model for editing one taxable-income record. The record passed to the constructor is shared
 * with the base view model and held in TaxProfit. Bound properties read from and write straight
 * into that record. Setters raise change notifications. Properties marked RValidateProperty are
 * checked by VirtCheckValue, which adds income-code and amount rules to the base errors. On save,
 * the record is written through the same save provider before the base save runs, unless the view
 * model is read-only.
 */
using System.Transactions;
using System.Windows;

using QUARATOR.Activity.Core;
using QUARATOR.Business.Core;
using QUARATOR.Business.Financial;
using QUARATOR.Business.Money;
using QUARATOR.BusinessFactory;
using QUARATOR.Collection;
using QUARATOR.Collection.Builder;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Core.Metadata.Reflection;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Financial.TaxAccounting;
using QUARATOR.Telerik.Wpf.Controls.EntityDetailsCollection;
using QUARATOR.Unity.Core;
using QUARATOR.View.Core;
using QUARATOR.View.Interface;
using QUARATOR.ViewModel.Core;
using QUARATOR.ViewModel.Core.Helpers;
using QUARATOR.ViewModel.Core.Sequences;

namespace QUARATOR.Financial.DALDAVEL.Applications.ViewModels
{
	public class TaxProfitEditViewModel : TaxBaseEditViewModel
	{
		#region Свойства представления
        
		public RTaxProfitRecord TaxProfit { get; set; }
        #endregion
        
        #region Конструктор
		public TaxProfitEditViewModel(IActivity activity, RTaxProfitRecord taxprofit) : base(activity, taxprofit)
		{
            TaxProfit = taxprofit;
		}
        #endregion
        #region Свойства связанные с полями таблицы

        [RValidateProperty]
        public RTaxProfitCode ProfitCode
        {
            get
            {
                return TaxProfit.ProfitCode;
            }
            set
            {
                // Assigning the code to the record can throw RDBSavedException. In that case its
                // error text is shown in a message box and the code is reset to null. The change
                // notification is raised either way, so the view re-reads whichever value the
                // record ended up holding.
                try
                {
                    TaxProfit.ProfitCode = value;
                }
                catch (RDBSavedException ex)
                {
                    MessageBox.Show(ex.ErrorCollection.Text);
                    TaxProfit.ProfitCode = null;
                }
                RaisePropertyChanged(() => ProfitCode);
            }
        }

        /// <summary>
        /// Returns a new list of three fixed named values on every read. The values are passed
        /// unchanged to whatever consumes this property.
        /// </summary>
        public RNamedNullableValueListBase SetTaxReferenceCodeTypicalOperationParameterList
        {
            get
            {
                RNamedNullableValueList result = new QUARATOR.Core.RNamedNullableValueList();

                result.Add(new RNamedNullableValue("ТипКода", new NumberWrapper(932)));
                result.Add(new RNamedNullableValue("ПоказыватьФильтр", new NumberWrapper(0)));
                result.Add(new RNamedNullableValue("ВыбиратьОбъект", new NumberWrapper(1)));

                return result;
            }
        }

        private bool _doShowTaxCodePopup;
        public bool DoShowTaxCodePopup
        {
            get { return _doShowTaxCodePopup; }
            set { _doShowTaxCodePopup = value; RaisePropertyChanged(() => DoShowTaxCodePopup); }
        }

        /// <summary>
		/// Сумма
		/// </summary>
        [RValidateProperty]
		public decimal? TaxableProfitSumBeforeDeductionAmount
		{
			get { return TaxProfit.TaxableProfitSumBeforeDeduction.Amount; }
			set 
			{
                // The record exposes the amount through an ISum. The amount is changed on that
                // object and then assigned back, so the record's own setter runs.
                ISum s = TaxProfit.TaxableProfitSumBeforeDeduction;
				s.Amount = value;
                TaxProfit.TaxableProfitSumBeforeDeduction = s;
                RaisePropertyChanged(() => TaxableProfitSumBeforeDeductionAmount);
                // The after-deduction amount has no setter here and is read from the record.
                // Notifying it too makes the view refresh it whenever the before-deduction amount
                // changes.
                RaisePropertyChanged(() => TaxableProfitSumAfterDeductionAmount);
			}
		}
        
        public decimal? TaxableProfitSumAfterDeductionAmount
        {
            get { return TaxProfit.TaxableProfitSumAfterDeduction.Amount; }
        }

        [RValidateProperty]
        public decimal? PayedTaxSumAmount
        {
            get { return TaxProfit.PayedTaxSum.Amount; }
            set
            {
                ISum s = TaxProfit.PayedTaxSum;
                s.Amount = value;
                TaxProfit.PayedTaxSum = s;
                RaisePropertyChanged(() => PayedTaxSumAmount);
            }
        }
        
        /// <summary>
        /// The record is saved first and then the base save runs, both on the same provider. In
        /// read-only mode only the base save runs.
        /// </summary>
        protected override void VirtOnSave(IRSaveProvider provider, object commandParam)
        {
            if (!IsReadOnly)
                TaxProfit.Save(provider);

            base.VirtOnSave(provider, commandParam);
        }
        #endregion
        protected override IErrorCollection VirtCheckValue(string propName, object propValue)
        {
            IErrorCollection errorCollection = base.VirtCheckValue(propName, propValue);

            // Income-amount rules. A null or zero value is rejected. A value below the gap between
            // the record's stored before- and after-deduction amounts is also rejected.
            if (propName == "TaxableProfitSumBeforeDeductionAmount")
            {
                decimal? input = (decimal?)propValue;

                if (input == null || input == 0)
                    errorCollection.Add(new RError("TEXT", "Задайте сумму дохода"));


                // Missing stored amounts count as 0. For example, before 1000 and after 700 give a
                // gap of 300. An entered 200 is then below 300 and gets the second error.
                decimal dif = (TaxProfit.TaxableProfitSumBeforeDeduction.Amount ?? 0) - (TaxProfit.TaxableProfitSumAfterDeduction.Amount ?? 0);
                // With a null input this lifted comparison is false, so null produces only the
                // "set the amount" error.
                if (input < dif)
                {
                    errorCollection.Add(new RError("TEXT", "Сумма дохода превышает сумму связанных вычетов"));
                }
            }

            if (propName == "PayedTaxSumAmount")
            {
                // Reads the paid tax and total income stored in the record, not propValue,
                // treating nulls as 0.
                decimal checkPayedTaxSumAmount = (decimal?)TaxProfit.PayedTaxSum.Amount == null ? 0 : (decimal)TaxProfit.PayedTaxSum.Amount;
                decimal checkTotalProfitSum = (decimal?)TaxProfit.TotalProfitSum.Amount == null ? 0 : (decimal)TaxProfit.TotalProfitSum.Amount;

                // Paid tax may be at most half of the total income. For example, a total of 1000
                // allows up to 500, so 600 adds the error and 500 does not.
                if (checkPayedTaxSumAmount > checkTotalProfitSum/2)
                    errorCollection.Add(new RError("TEXT", "Сумма уплаты превышает половину дохода"));
            }
            
            // The income code is required. Only a null value is reported.
            if (propName == "ProfitCode" && propValue == null)
                errorCollection.Add(new RError("TEXT", "Задайте код дохода"));

            return errorCollection;
        }

	}
}
