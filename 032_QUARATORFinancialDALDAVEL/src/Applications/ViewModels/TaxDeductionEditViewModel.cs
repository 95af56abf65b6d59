/*
 * Extends the tax base editor for a tax deduction record, exposing its code, amounts and
 * notification details as validated, bindable properties. The notification date, tax office and
 * number are not separate fields. They are packed into the record's Comment as semicolon-separated
 * label:value parts at positions 0, 1 and 2, read by GetSubStringValue and rewritten by
 * SetSubString. VirtCheckValue checks the used amount against the total amount, and for a linked
 * deduction against the profit left after deductions, using the used amount captured at creation.
 * VirtOnSave validates editable records and saves only when no errors are found.
 */
using System;
using System.Collections.Generic;
using QUARATOR.Activity.Core;
using QUARATOR.Business.Client;
using QUARATOR.Business.Money;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Core.Metadata.Reflection;
using QUARATOR.Financial.TaxAccounting;
using QUARATOR.View.Core;

namespace QUARATOR.Financial.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// ViewModel окна регистрации запись налогового вычета
    /// </summary>
    public class TaxDeductionEditViewModel : TaxBaseEditViewModel
    {
        private readonly decimal _startUsingSumAmount;

        public TaxDeductionEditViewModel(IActivity activity, RTaxDeductionRecord taxDeduction)
            : base(activity, taxDeduction)
        {
            TaxDeduction = taxDeduction;
            // The used amount at opening, with null taken as 0, is kept so that validation can
            // charge only the change made in this session against the linked profit.
            _startUsingSumAmount = TaxDeduction.UsingSum.Amount ?? 0;
        }
        public RTaxDeductionRecord TaxDeduction { get; set; }
        /// <summary>Код налогового вычета</summary>
        [RValidateProperty]
        public RTaxDeductionCode DeductionCode
        {
            get { return TaxDeduction.DeductionCode; }
            set
            {
                TaxDeduction.DeductionCode = value;
                // A null code triggers a warning, which also names the linked profit code when
                // there is one.
                if (value == null)
                {
                    MessageBox.Show("Использование вычета невозможно! Нет кодов вычетов" +
                        (IsLink ? " для связанного дохода " + TaxDeduction.LinkProfit.ProfitCode.Name : string.Empty));
                }
                // When Clst is 0 and the deduction is not linked, the code just assigned is
                // discarded again after the warning.
                if (TaxDeduction.Clst != null && TaxDeduction.Clst.Value == 0 && !IsLink)
                {
                    MessageBox.Show("Использование вычета невозможно! На дату регистрации вычета клиент - нерезидент");
                    TaxDeduction.DeductionCode = null;
                }
                // IsTransferable depends on the code, so its change is raised as well.
                RaisePropertyChanged(() => DeductionCode);
                RaisePropertyChanged(() => IsTransferable);
            }
        }
        /// <summary>Вычет является передаваемым</summary>
        public bool IsTransferable
        {
            get { return DeductionCode != null && DeductionCode.IsTransferable; }
        }
        /// <summary>Доход является связанным для начисления вычета</summary>
        public bool IsLink
        {
            // A deduction counts as linked when its linked profit has a profit code; several
            // properties switch their wording and filters on this.
            get { return TaxDeduction.LinkProfit.ProfitCode != null; }
        }
        /// <summary>Параметры выбора кода налогового резидента</summary>
        public RNamedNullableValueListBase SetTaxReferenceCodeTypicalOperationParameterList
        {
            get
            {
                // Built anew on each read so the filters follow the current link state. A linked
                // deduction gets deduction types "3,4" and a profit code pattern with the code
                // name between asterisks. An unlinked one gets "0,1,2" and an empty pattern.
                RNamedNullableValueList valueList = new RNamedNullableValueList();
                valueList.Add(new RNamedNullableValue("ТипКода", new NumberWrapper(933)));
                valueList.Add(new RNamedNullableValue("ПоказыватьФильтр", new NumberWrapper(0)));
                valueList.Add(new RNamedNullableValue("ВыбиратьОбъект", new NumberWrapper(1)));
                valueList.Add(new RNamedNullableValue("ТипВычета", new StringWrapper(IsLink ? "3,4" : "0,1,2")));
                valueList.Add(new RNamedNullableValue("КодДохода", new StringWrapper(IsLink ? "*" + TaxDeduction.LinkProfit.ProfitCode.Name + "*" : string.Empty)));
                return valueList;
            }
        }       
        /// <summary>Сумма вычета по НК</summary>
        [RValidateProperty]
        public decimal? DeductionSumAmount
        {
            get { return TaxDeduction.SourceSum.Amount; }
            set
            {
                // The sum is read, changed and assigned back, so the change goes through the
                // record's SourceSum setter.
                ISum sum = TaxDeduction.SourceSum;
                sum.Amount = value;
                TaxDeduction.SourceSum = sum;

                RaisePropertyChanged(() => DeductionSumAmount);
            }
        }
        /// <summary>Сумма вычета отложенная к использованию</summary>
        [RValidateProperty]
        public decimal? DeductionUsingSumAmount
        {
            get { return TaxDeduction.UsingSum.Amount; }
            set
            {
                ISum sum = TaxDeduction.UsingSum;
                sum.Amount = value;
                TaxDeduction.UsingSum = sum;
                // For a non-transferable code, the total amount is kept equal to the used amount
                // through the DeductionSumAmount setter, which raises its own change.
                if (!IsTransferable)
                {
                    DeductionSumAmount = value;
                }
                RaisePropertyChanged(() => DeductionUsingSumAmount);
            }
        }
        /// <summary>Дата выдачи уведомления об обраовании вычета</summary>
        [RValidateProperty]
        public DateTime? NotifyDate
        {
            get
            {
                DateTime? notifyDate;
                try
                {
                    // Part 0 of Comment is parsed as dd.MM.yyyy. Any failure, including an empty
                    // or absent part, gives null instead of an exception.
                    notifyDate = DateTime.ParseExact(GetSubStringValue(TaxDeduction.Comment, 0), "dd.MM.yyyy", null);
                }
                catch (Exception)
                {
                    notifyDate = null;
                }
                return notifyDate;
            }
            set
            {
                // A null value writes "Дата выдачи:;", which the getter then reads back as null.
                TaxDeduction.Comment = SetSubString(TaxDeduction.Comment, string.Format("Дата выдачи:{0:dd.MM.yyyy};", value), 0);
                RaisePropertyChanged(() => NotifyDate);
            }
        }
        /// <summary>ИФНС, выдавшей уведомление об использовании вычета</summary>
        [RValidateProperty]
        public string NotifyIfns
        {
            get
            {
                return GetSubStringValue(TaxDeduction.Comment, 1);
            }
            set
            {
                TaxDeduction.Comment = SetSubString(TaxDeduction.Comment, "ИФНС:" + value + ";", 1);
                RaisePropertyChanged(() => NotifyIfns);
            }
        }
        /// <summary>Номер уведомления об использовании вычета</summary>
        [RValidateProperty]
        public string NotifyNumber
        {
            get
            {
                return GetSubStringValue(TaxDeduction.Comment, 2);
            }
            set
            {
                TaxDeduction.Comment = SetSubString(TaxDeduction.Comment, "№:" + value + ";", 2);
                RaisePropertyChanged(() => NotifyNumber);
            }
        }
        protected string GetSubStringValue(string source, int indx)
        {
            string result = string.Empty;
            // Returns the text after the first colon of part indx; for example, "A:1;B:2" with
            // indx 1 gives "2". A part without a colon is returned whole, and an index past the
            // last part gives an empty string.
            string[] sourceElements = source.Split(';');
            if (indx < sourceElements.Length)
            {
                result = sourceElements[indx].Substring(sourceElements[indx].IndexOf(":", StringComparison.Ordinal) + 1);
            }
            return result;
        }
        protected string SetSubString(string source, string el, int indx)
        {
            string result = string.Empty;
            // Each part gets its semicolon back; part indx is then replaced by el, which carries
            // its own trailing semicolon.
            string[] sourceElements = source.Split(';');
            for (int i = 0; i < sourceElements.Length; i++)
            {
                sourceElements[i] = sourceElements[i] + ";";
            }
            if (indx < sourceElements.Length)
            {
                sourceElements[indx] = el;
            }
            else
            {
                // Parts missing before indx are padded with bare semicolons. For example, "A:1"
                // with indx 2 and el "№:5;" becomes "A:1;", ";", "№:5;".
                string[] newSources = new string[indx + 1];
                for (int i = 0; i < sourceElements.Length; i++)
                {
                    newSources[i] = sourceElements[i];
                }
                for (int i = sourceElements.Length; i <= indx; i++)
                {
                    if (i == indx)
                    {
                        newSources[i] = el;
                    }
                    else
                    {
                        newSources[i] = ";";
                    }
                }
                sourceElements = newSources;
            }
            foreach (string s in sourceElements)
            {
                result += s;
            }
            // The final character, the last semicolon, is dropped, so the example above ends as
            // "A:1;;№:5". An empty source with indx 1 and el "ИФНС:x;" gives ";ИФНС:x".
            result=result.Remove(result.Length - 1);
            return result;
        }
        #region Overrides
        protected override void VirtOnSave(IRSaveProvider provider, object commandParam)
        {
            // Read-only records are neither validated nor saved here, but base.VirtOnSave still
            // runs for them.
            if (IsReadOnly == false)
            {
                OnValidate();
                if (ErrorCollection.Count != 0)
                {
                    ShowErrors(ErrorCollection);
                    // Returning here skips both the record save and base.VirtOnSave.
                    return;
                }
                TaxDeduction.Save(provider);
            }
            base.VirtOnSave(provider, commandParam);
        }
        protected override IErrorCollection VirtCheckValue(string propName, object propValue)
        {
            IErrorCollection objErrors = base.VirtCheckValue(propName, propValue);
            if (propName == "DeductionUsingSumAmount")
            {
                // A null value is treated as 0, which is then reported as a missing amount.
                decimal currentUsingSumAmount = (decimal?)propValue ?? 0;
                if (currentUsingSumAmount == 0)
                {
                    objErrors.Add(new RError("TEXT", "Задайте сумму вычета"));
                }
                // Only the increase over the amount used at opening is charged against the linked
                // profit. For example, opening at 100 and entering 150 with 30 of profit left
                // after deductions gives 30 - 50 = -20, which is an error.
                decimal subtractUsingSumAmount = currentUsingSumAmount - _startUsingSumAmount;
                if (TaxDeduction.LinkProfit.ProfitCode != null)
                {
                    decimal? profitAmount = TaxDeduction.LinkProfit.TaxableProfitSumAfterDeduction.Amount - subtractUsingSumAmount;
                    if (profitAmount < 0 && profitAmount != null)
                    {
                        objErrors.Add(new RError("TEXT", "Сумма вычетов превышает сумму связанного дохода!"));
                    }
                }

                // A missing total, or a total below the used amount, is reported.
                if (DeductionSumAmount == null || DeductionSumAmount < currentUsingSumAmount)
                {
                    objErrors.Add(new RError("TEXT", "Предоставленная сумма вычета больше обшей суммы вычета по НК"));
                }
            }
            if (propName == "DeductionSumAmount")
            {
                decimal currentSumAmount = (decimal?)propValue ?? 0;
                // The reverse check runs when the total changes. A null used amount counts as 0,
                // so any total of 0 or more then passes.
                if (currentSumAmount < (DeductionUsingSumAmount ?? 0))
                {
                    objErrors.Add(new RError("TEXT", "Предоставленная сумма вычета больше обшей суммы вычета по НК"));
                }
            }
            // Mirrors the null-code warning in the DeductionCode setter as a validation error.
            if (propName == "DeductionCode" && propValue == null)
            {
                objErrors.Add(new RError("TEXT", "Задайте код вычета"));
            }
            return objErrors;
        }
        #endregion Overrides
    }
}
