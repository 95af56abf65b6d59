/*
 * Edit model for one RTaxPaymentRecord that shows the payment as an unsigned amount plus a chosen
 * direction, and stores it signed in the record. Index 0 of SelectedTaxPaymentSumTypeIndex means a
 * positive stored amount and index 1 a negative one. NeededTaxPayment queries a lazily built
 * adapter for the client, Jpid, year and tax code, then scales the result by the currency's CRCF.
 * Validation of PaymentSumAmount compares the signed entry with that figure plus the amount the
 * record held when the editor opened. Saving writes the record only when the editor is not
 * read-only.
 */
namespace QUARATOR.Financial.DALDAVEL.Applications.ViewModels
{
    using System;
    using System.Collections.Generic;
    using QUARATOR.Activity.Core;
    using QUARATOR.Business.Money;
    using QUARATOR.Common;
    using QUARATOR.Core;
    using QUARATOR.Core.Metadata.Reflection;
    using QUARATOR.Financial.TaxAccounting;
    using QUARATOR.Financial.TaxAccounting.Services;

    public class TaxPaymentEditViewModel : TaxBaseEditViewModel
    {
        /// <summary>
        /// Signed amount at construction, 0 when the record had none; validation adds it back so
        /// the record's own earlier payment is not counted against itself.
        /// </summary>
        private readonly decimal _startPayment;
        private TaxCodeCollection _taxcodelist;
        [RValidateProperty]
        public int? TaxPeriodDate
        {
            get
            {
                // Only the year survives: a stored date in any month reads back as its year, and
                // setting 2023 stores 1 January 2023.
                return TaxPayment.Apdt.HasValue ? TaxPayment.Apdt.Value.Year : (int?)null;
            }
            set
            {
                TaxPayment.Apdt = value.HasValue ? new DateTime(value.Value, 1, 1) : (DateTime?)null;
                RaisePropertyChanged(() => TaxPeriodDate);
            }
        }

        public TaxCodeCollection TaxCodeList
        {
            get
            {
                // Built once, on the first read where client, Jpid and year are all set; later
                // reads return the same instance.
                if (_taxcodelist == null && TaxPayment.Client != null && TaxPayment.Jpid != null && TaxPeriodDate != null)
                {
                    _taxcodelist = new TaxCodeCollection(TaxPayment.Client.ID, TaxPayment.Jpid.Value, TaxPeriodDate.Value);
                }
                return _taxcodelist;
            }
        }

        [RValidateProperty]
        public string TaxCode
        {
            get { return TaxPayment.TaxCode; }
            set
            {
                TaxPayment.TaxCode = value;
                RaisePropertyChanged(() => TaxCode);
                RaisePropertyChanged(() => AbsNeededTaxPayment);
            }
        }

        public bool TaxCodeIsEnbled
        {
            get
            {
                // Only a new record lets its tax code be edited.
                return IsEnabled && TaxPayment.New;
            }
        }

        [RValidateProperty]
        public decimal? PaymentSumAmount
        {
            get { return TaxPayment.PaymentSum.Amount.HasValue ? Math.Abs(TaxPayment.PaymentSum.Amount.Value) : (decimal?)null; }
            set
            {
                var sum = TaxPayment.PaymentSum;
                // Example: with index 1, entering 100 stores -100, and the getter shows 100 again.
                sum.Amount = value * (SelectedTaxPaymentSumTypeIndex == 0 ? 1 : -1);
                TaxPayment.PaymentSum = sum;
                RaisePropertyChanged(() => PaymentSumAmount);
            }
        }

        private List<string> _taxPaymentSumTypes;
        public List<string> TaxPaymentSumTypes
        {
            get { return _taxPaymentSumTypes ?? (_taxPaymentSumTypes = new List<string>() { "уплата налога", "возврат налога" }); }
        }

        public string TaxSumName
        {
            // Null or non-positive needed amounts both fall to the second label.
            get { return NeededTaxPayment > 0 && NeededTaxPayment != null ? "уплаты" : "возврата"; }
        }
        private int _selectedTaxPaymentSumTypeIndex;
        public int SelectedTaxPaymentSumTypeIndex
        {
            get { return _selectedTaxPaymentSumTypeIndex; }
            set
            {
                _selectedTaxPaymentSumTypeIndex = value;
                // Rewrites the current absolute amount so its stored sign follows the new index:
                // stored -100 becomes 100 when the index is set to 0.
                PaymentSumAmount = PaymentSumAmount;
                RaisePropertyChanged(() => SelectedTaxPaymentSumTypeIndex);
            }
        }

        public TaxPaymentEditViewModel(IActivity activity, RTaxPaymentRecord taxPayment) : base(activity, taxPayment)
        {
            // Must be set before the index, because the index setter reads and rewrites
            // TaxPayment.PaymentSum.
            TaxPayment = taxPayment;
            decimal paymSum = TaxPayment.PaymentSum.Amount ?? 0;
            SelectedTaxPaymentSumTypeIndex = paymSum >= 0 ? 0 : 1;
            _startPayment = paymSum;
        }

        public RTaxPaymentRecord TaxPayment { get; set; }

        private GetAvaivableTaxPaymentAdapter _ntp;
        public decimal? NeededTaxPayment
        {
            get
            {
                // Adapter parameters are captured once; missing Jpid or year become 0.
                if (_ntp == null)
                {
                    _ntp = new GetAvaivableTaxPaymentAdapter()
                    {
                        CLID = TaxPayment.Client.ID,
                        JPID = TaxPayment.Jpid ?? 0,
                        DNPD = TaxPeriodDate ?? 0,
                        TAXCODE = string.Empty
                    };
                }
                string oldCode = _ntp.TAXCODE;
                // An empty code yields null with no query.
                if (TaxCode != string.Empty)
                {
                    _ntp.TAXCODE = TaxCode;
                }
                else
                {
                    return null;
                }
                // The query runs only when the code differs from the previous read, so repeated
                // reads with the same code reuse the last Result.
                if (oldCode != _ntp.TAXCODE)
                {
                    _ntp.Execute();
                }
                return _ntp.Result * TaxPayment.PaymentSum.Currency.CRCF;
            }
        }

        public decimal? AbsNeededTaxPayment
        {
            get
            {
                // A null needed amount reads as 0.
                return NeededTaxPayment == null ? 0 : Math.Abs(NeededTaxPayment.Value);
            }
        }

        protected override IErrorCollection VirtCheckValue(string propName, object propValue)
        {
            IErrorCollection errors = base.VirtCheckValue(propName, propValue);

            if (propName == "PaymentSumAmount")
            {
                decimal? sum = (decimal?)propValue * (SelectedTaxPaymentSumTypeIndex == 0 ? 1 : -1);
                if (sum == null || sum == 0)
                {
                    errors.Add(new RError("TEXT", "Задайте сумму налогового платежа"));
                }
                // Example: needed 500, start 200, entry 800 gives 800 > 700 and a warning; when
                // NeededTaxPayment is null the lifted comparison is false and no warning is added.
                if (sum > 0 && sum > NeededTaxPayment + _startPayment)
                {
                    errors.Add(new RWarning("TEXT", "Сумма налоговых платежей превысит расчетную сумму налогов"));
                }
                // Mirror case for refunds: a negative entry below the needed amount plus the start
                // amount warns.
                if (sum < 0 && sum < NeededTaxPayment + _startPayment)
                {
                    errors.Add(new RWarning("TEXT", "Сумма налоговых платежей будет меньше расчетной суммы налогов"));
                }
            }
            if (propName == "TaxRate" && propValue == null)
            {
                errors.Add(new RError("TEXT", "Задайте ставку налога для уплаты"));
            }

            return errors;
        }

        protected override void VirtOnSave(IRSaveProvider provider, object commandParam)
        {
            // The base save still runs when read-only; only the record write is skipped.
            if (!IsReadOnly)
            {
                TaxPayment.Save(provider);
            }
            base.VirtOnSave(provider, commandParam);
        }
    }
}
