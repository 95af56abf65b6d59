using System;
using System.Collections.Generic;
using System.Linq;
using QUARATOR.Activity.Core;
using QUARATOR.Agree.Agree;
using QUARATOR.Agree.DALDAVEL.Activities;
using QUARATOR.Business.Agree;
using QUARATOR.Business.Money;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.Agree.DALDAVEL.ViewModels
{
    /// <summary>
    /// Card of an interest accrual scheme: its main parameters, its rates and the tariff types it is
    /// bound to. The work mode of the activity (view, new, edit, new version) is the edit mode.
    /// </summary>
    internal class SchemaAccrualsPercentViewModel : RBaseEditablePhaseViewModel
    {
        private RExtendedSchema _schema;
        private ListRatePercentExt _listRates;

        public SchemaAccrualsPercentViewModel(IActivity activity)
            : base(activity)
        {
            this.UseStandardUserConfirmFramework = true;
            this.ConfirmQuestionOnOk = false;
            this.IsSelectedMainTab = true;
            this.Title = "Схема начисления процентов";
        }

        #region Схема

        /// <summary>
        /// Редактируемая схема
        /// </summary>
        public virtual RExtendedSchema Schema
        {
            get { return _schema; }
            set
            {
                _schema = value;
                Init();
                NotifyPropertyChanged(() => Schema);
            }
        }

        /// <summary>
        /// Ставки схемы в редактируемом виде; в схему возвращаются перед сохранением
        /// </summary>
        public ListRatePercentExt ListRates
        {
            get { return _listRates; }
            set
            {
                _listRates = value;
                NotifyPropertyChanged(() => ListRates);
            }
        }

        /// <summary>
        /// Типы тарифов схемы
        /// </summary>
        public ExtraListTariffsSchema ListTariffs
        {
            get { return Schema != null ? Schema.ListTariffs : null; }
        }

        /// <summary>
        /// Метод начисления процентов схемы
        /// </summary>
        public IMethodPercent Method
        {
            get { return Schema != null ? Schema.Method : null; }
            set
            {
                if (Schema != null)
                    Schema.Method = value;
                NotifyPropertyChanged(() => Method);
            }
        }

        /// <summary>
        /// Категория банковского продукта, с которой открыта схема
        /// </summary>
        public RCategoryBankProduct BACTOriginal { get; set; }

        /// <summary>
        /// Части диапазона агрегируемых сумм: тип суммы, единица измерения периода, число единиц
        /// </summary>
        public string[] IRSS { get; private set; }

        #endregion

        #region Признаки формы

        public bool IsSelectedMainTab { get; set; }

        public bool IsSelectedAccountsTab { get; set; }

        public bool IsSelectedBonusTab { get; set; }

        /// <summary>
        /// Схема индивидуальная (принадлежит договору)
        /// </summary>
        public bool IsIndividualSchema { get; set; }

        /// <summary>
        /// Схема бонусной программы/промоакции
        /// </summary>
        public bool IsBonusSchema { get; set; }

        public virtual string MessageAccountTabs
        {
            get { return "Для привязки схемы к счетам задайте основные параметры схемы и хотя бы одну ставку."; }
        }

        public virtual bool IsEnabledTabs
        {
            get { return Schema != null; }
        }

        public virtual bool IsCanEditName
        {
            get { return IsCanEditObject; }
        }

        public virtual bool IsCanEditCurrency
        {
            get { return IsNewObject || EditMode == ViewModelEditMode.CreateNewAsCopy; }
        }

        public virtual bool IsTypeTariffEnabled
        {
            get { return IsCanEditObject; }
        }

        public virtual bool NameSchemaVisibility
        {
            get { return true; }
        }

        #endregion

        #region Пользовательская функция порога

        private bool _isUserFunctionEqualThreshold;
        private bool _isUserFunctionSumThreshold;

        /// <summary>
        /// Порог задается пользовательской функцией
        /// </summary>
        public bool IsUserFunction
        {
            get { return IsUserFunctionEqualThreshold || IsUserFunctionSumThreshold; }
        }

        /// <summary>
        /// Функция дает пороговое значение
        /// </summary>
        public bool IsUserFunctionEqualThreshold
        {
            get { return _isUserFunctionEqualThreshold; }
            set
            {
                _isUserFunctionEqualThreshold = value;
                if (value && Schema != null)
                    Schema.PurposeUserFunction = false;
                NotifyPropertyChanged(() => IsUserFunctionEqualThreshold);
            }
        }

        /// <summary>
        /// Функция дает сумму для сравнения с порогом
        /// </summary>
        public bool IsUserFunctionSumThreshold
        {
            get { return _isUserFunctionSumThreshold; }
            set
            {
                _isUserFunctionSumThreshold = value;
                if (value && Schema != null)
                    Schema.PurposeUserFunction = true;
                NotifyPropertyChanged(() => IsUserFunctionSumThreshold);
            }
        }

        /// <summary>
        /// Снять пользовательскую функцию со схемы
        /// </summary>
        protected void ClearUserFunction()
        {
            if (Schema == null)
                return;
            Schema.ThresholdFunction = null;
            Schema.PurposeUserFunction = false;
            Schema.OneTimeCalcUserFunction = false;
        }

        #endregion

        #region Инициализация

        protected override void OnInitialize()
        {
            base.OnInitialize();

            // A derived card that lists its own schemes, or loads one itself, needs no scheme here.
            if (IsBonusSchema || _schema != null)
                return;

            SchemaAccrualsPercentActivity activity = Activity as SchemaAccrualsPercentActivity;
            if (activity == null)
                return;

            ViewModelEditMode mode = (activity.WorkMode != null && !activity.WorkMode.IsNull)
                ? (ViewModelEditMode)(int)activity.WorkMode.Value.Value
                : ViewModelEditMode.NewObject;
            decimal id = (activity.IdSchema != null && !activity.IdSchema.IsNull) ? activity.IdSchema.Value.Value : 0;

            if (mode != ViewModelEditMode.NewObject && id <= 0)
            {
                ScriptState.AddError("TEXT", "Не задан идентификатор схемы!");
                Activity.Terminate();
                return;
            }

            SetEditMode(mode);
            Schema = LoadSchema(mode, id);
        }

        /// <summary>
        /// A new scheme is empty; a new version starts from the loaded scheme's values and is saved
        /// as a scheme of its own.
        /// </summary>
        private static RExtendedSchema LoadSchema(ViewModelEditMode mode, decimal id)
        {
            if (mode == ViewModelEditMode.NewObject)
                return new RExtendedSchema(0, true);

            RExtendedSchema schema = new RExtendedSchema(id, false);
            schema.Load();
            if (mode == ViewModelEditMode.CreateNewAsCopy)
            {
                // Rates and tariff types are read before the scheme turns new, so the copy keeps
                // them; a new scheme saves every rate and every checked tariff type.
                schema.ListRates.Count();
                schema.ListTariffs.Count();
                schema.ID = 0;
                schema.New = true;
            }
            return schema;
        }

        /// <summary>
        /// Fills the form's lists and flags from the current scheme.
        /// </summary>
        protected void Init()
        {
            if (_schema == null)
            {
                ListRates = new ListRatePercentExt();
                IRSS = new string[3];
                return;
            }

            ListRatePercentExt rates = new ListRatePercentExt(_schema.ID);
            foreach (IRatePercent rate in _schema.ListRates)
            {
                rates.Add(_schema.New ? new RRatePercentExt(rate, true) : new RRatePercentExt(rate, false, IsCanEditObject));
            }
            ListRates = rates;

            IRSS = new string[3];
            if (!string.IsNullOrEmpty(_schema.InterestRateSelectionSum))
            {
                string[] parts = _schema.InterestRateSelectionSum.Split("^".ToCharArray(), 3);
                Array.Copy(parts, IRSS, parts.Length);
            }

            _isUserFunctionEqualThreshold = !string.IsNullOrEmpty(_schema.ThresholdFunction) && !_schema.PurposeUserFunction;
            _isUserFunctionSumThreshold = !string.IsNullOrEmpty(_schema.ThresholdFunction) && _schema.PurposeUserFunction;
            IsIndividualSchema = _schema.IsIndividualSchema;
            BACTOriginal = _schema.BankingAccomodationCategoryListObj;
        }

        #endregion

        #region Сохранение

        /// <summary>
        /// Writes the range of aggregated sums back to the scheme as "type^unit^count"; with no part
        /// set the scheme has no range.
        /// </summary>
        protected void ConcatIRSS(string[] irss)
        {
            if (Schema == null)
                return;
            if (irss == null || irss.All(string.IsNullOrEmpty))
                Schema.InterestRateSelectionSum = null;
            else
                Schema.InterestRateSelectionSum = string.Join("^", irss.Select(p => p ?? string.Empty));
        }

        /// <summary>
        /// Returns the edited rates to the scheme when any of them changed.
        /// </summary>
        protected virtual void ReturnRatesInSchema(ListRatePercentExt listRate)
        {
            if (Schema == null || listRate == null || !listRate.Any(r => r.IsObjectNeedToSave))
                return;
            ListRatePercent newListRates = new ListRatePercent(Schema.ID);
            foreach (RRatePercentExt r in listRate)
            {
                newListRates.Add(r);
            }
            Schema.ListRates = newListRates;
        }

        protected override void OnValidate()
        {
            base.OnValidate();
            if (Schema == null || !IsCanEditObject)
                return;
            ConcatIRSS(IRSS);
            ReturnRatesInSchema(ListRates);
            ErrorCollection.AddRange(Schema.Validate());
        }

        protected override void VirtOnSave(IRSaveProvider provider, object okCommandParam)
        {
            if (Schema != null)
            {
                if (IsDeleteObject && Schema.ID > 0)
                {
                    // A scheme that an agreement or a product uses is not deleted.
                    RExistSchema agreeUse = new RExistSchema(Schema.ID);
                    agreeUse.Execute(provider);
                    RExistProductSchema productUse = new RExistProductSchema(Schema.ID);
                    productUse.Execute(provider);
                    if (agreeUse.Exist > 0 || productUse.Exist > 0)
                        throw new RGeneralException("Схема " + Schema.ID + " используется и не может быть удалена");
                    Schema.Delete(provider);
                }
                else if (IsCanEditObject && IsUserFunction && string.IsNullOrEmpty(Schema.ThresholdFunction))
                {
                    ClearUserFunction();
                    Schema.Save(provider);
                }
                else if (IsCanEditObject)
                {
                    Schema.Save(provider);
                }
            }
            base.VirtOnSave(provider, okCommandParam);
        }

        #endregion
    }
}
