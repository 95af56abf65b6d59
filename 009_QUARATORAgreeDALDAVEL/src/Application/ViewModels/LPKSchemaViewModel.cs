/*
 * View model for editing an LPK date schema (RLPKSchema). It maps the schema's stored codes to
 * picker values and back, validates the picked values, and on save either deletes the schema or
 * saves and links it. The start-day rule is kept as one three-character string,
 * AlgorithmDetermStartDay. Its characters are read back separately into the date type, period type
 * and start period selections, and VirtOnSave rebuilds the string from them. Datum and
 * MethodCorrectionDate are numeric codes that property pairs turn into enum values. A new schema
 * bound to an agreement becomes the agreement's grace period scheme, and the link is recorded in
 * history, all through one save provider.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using QUARATOR.Activity.Core;
using QUARATOR.Agree.Agree;
using QUARATOR.BankProduct.Product;
using QUARATOR.Collection;
using QUARATOR.Core;
using QUARATOR.Common;
using QUARATOR.Core.Metadata.Reflection;
using QUARATOR.ViewModel.Core;
using RController_ImportType_DocDocType = System.Object;
using RController_ClassLocationType_ClassSubContentType = System.Object;
using System.Windows;
using QUARATOR.Financial;
using QUARATOR.BankOperation.Doc;
using QUARATOR.Business.TypeManager;
using QUARATOR.Business.Core;

namespace QUARATOR.Agree.DALDAVEL.Application.ViewModels
{
	internal class LPKSchemaViewModel : RBaseEditablePhaseViewModel
    {
        /// <summary>
        /// The schema being edited; nearly every property below reads or writes it, so it must be
        /// set before the view reads them.
        /// </summary>
        private RLPKSchema objLPKSchema;

        private RStandardCollection typeSchema;
        private RStandardCollection dateTypes;
        private RStandardCollection periodTypes;
        private RStandardCollectionItem selectedDateType;
        private RStandardCollectionItem selectedPeriodType;
        /// <summary>
        /// Nullable so that null means nothing decoded or chosen yet, apart from any real enum
        /// value.
        /// </summary>
        private RDateStartPeriod? selectedDateStartPeriod;
        private Visibility isVisibileAgreeTab = Visibility.Collapsed;

        private IDictionary<RAccrualStartTypes, string> objAccrualInterestStartTypeList;
        private IDictionary<RDateCorrectionMethods, string> objInterestDateCorrectionMethodList;
        private int selectedTab;

        public LPKSchemaViewModel(IActivity activity)
            : base(activity)
        {
            this.UseStandardUserConfirmFramework = true;
            this.ConfirmQuestionOnOk = false;
        }

        public string RegulationPeriodSchemeDest
        {
            get
            {
                // Reads the description of the schema's metadata object, which must implement
                // IDomain or the cast throws.
                return ((IDomain)this.LPKSchema.MetadataObject).Description;
            }
        }
        
        public RLPKSchema LPKSchema
        {
            get
            {
                return this.objLPKSchema;
            }
            set
            {
                // Setting a new schema does not clear the cached date type, period type or start
                // period selections, so values decoded earlier are kept.
                this.objLPKSchema = value;
                RaisePropertyChanged("LPKSchema");
            }
        }

        public RStandardCollection TypeSchema
        {
            get
            {
                // Fetched once per view model from the standard-collection source and reused on
                // later reads, like DateTypes and PeriodTypes below.
                if (this.typeSchema == null)
                {
                    this.typeSchema = RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.ScheduleType);
                }
                return this.typeSchema;
            }
        }

        public RStandardCollection DateTypes
        {
            get
            {
                if (this.dateTypes == null)
                {
                    this.dateTypes = RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.DayType);
                }
                return this.dateTypes;
            }
        }

        public RStandardCollection PeriodTypes
        {
            get
            {
                if (this.periodTypes == null)
                {
                    this.periodTypes = RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.PeriodTypes);
                }
                return this.periodTypes;
            }
        }

        public IDictionary<RDateStartPeriod, string> DateStartPeriodList
        {
            get
            {
                // Builds a new dictionary from the enum on every read, unlike the cached option
                // lists below.
                return EnumUtility.GetDictionary<RDateStartPeriod>();
            }
        }

        [RValidateProperty]
        public RStandardCollectionItem SelectedDateType
        {
            get
            {
                int val;
                // The first character of the code is parsed as the integer ID of the day type, so
                // the code "131" yields ID 1. If it is not a digit, nothing is selected and
                // validation reports the missing day type.
                if (this.selectedDateType == null && !string.IsNullOrEmpty(this.LPKSchema.AlgorithmDetermStartDay)
                    && int.TryParse(this.LPKSchema.AlgorithmDetermStartDay.Substring(0, 1), out val))
                {
                    // The stored code is read only while nothing is selected, so a value set
                    // through the setter is kept until VirtOnSave rebuilds the code from it.
                    this.selectedDateType = this.DateTypes.FindByID(val);
                }
                return this.selectedDateType;
            }
            set
            {
                this.selectedDateType = value;
                RaisePropertyChanged("SelectedDateType");
            }
        }

        [RValidateProperty]
        public RStandardCollectionItem SelectedPeriodType
        {
            get
            {
                if (this.selectedPeriodType == null && !string.IsNullOrEmpty(this.LPKSchema.AlgorithmDetermStartDay))
                {
                    // The second character is looked up as a string ID among the period types, so
                    // the code "131" selects the item with ID "3".
                    this.selectedPeriodType = this.PeriodTypes.FindByID(this.LPKSchema.AlgorithmDetermStartDay.Substring(1, 1));
                }
                return this.selectedPeriodType;
            }
            set
            {
                this.selectedPeriodType = value;
                RaisePropertyChanged("SelectedPeriodType");
            }
        }

        public RDateStartPeriod SelectedDateStartPeriod
        {
            get
            {
                if (this.selectedDateStartPeriod == null && !string.IsNullOrEmpty(this.LPKSchema.AlgorithmDetermStartDay))
                {
                    // Position 2 holds the "0" or "1" that VirtOnSave writes there: "0" is the
                    // current period, and any other character is read as following.
                    this.selectedDateStartPeriod = this.LPKSchema.AlgorithmDetermStartDay.Substring(2, 1) == "0" ? RDateStartPeriod.current : RDateStartPeriod.next;
                }
                // With no stored code and nothing chosen, this returns the enum's default value
                // without caching it.
                return this.selectedDateStartPeriod.GetValueOrDefault();
            }
            set
            {
                this.selectedDateStartPeriod = value;
                RaisePropertyChanged("SelectedDateStartPeriod");
            }
        }

        public IDictionary<RAccrualStartTypes, string> AccrualInterestStartTypeList
        {
            get
            {
                if (this.objAccrualInterestStartTypeList == null)
                {
                    this.objAccrualInterestStartTypeList = EnumUtility.GetDictionary<RAccrualStartTypes>();
                    // The None entry is removed so the picker offers only real choices. None still
                    // means an unset Datum and fails validation.
                    this.objAccrualInterestStartTypeList.Remove(RAccrualStartTypes.None);
                }
                return this.objAccrualInterestStartTypeList;
            }
        }

        public IDictionary<RDateCorrectionMethods, string> InterestDateCorrectionMethodList
        {
            get
            {
                if (this.objInterestDateCorrectionMethodList == null)
                {
                    this.objInterestDateCorrectionMethodList = EnumUtility.GetDictionary<RDateCorrectionMethods>();
                    // None is not offered, because the setter would store it the same way as
                    // WithoutCorrection.
                    this.objInterestDateCorrectionMethodList.Remove(RDateCorrectionMethods.None);
                }
                return this.objInterestDateCorrectionMethodList;
            }
        }

        [RValidateProperty]
        public RAccrualStartTypes FixingPeriodStartType
        {
            get
            {
                // Datum mapping: null is None, 0 is FirstDayOfPeriod and any other value is
                // LastDayOfPeriod. The setter writes only null, 0 or 1.
                if (!this.LPKSchema.Datum.HasValue)
                    return RAccrualStartTypes.None;

                if (this.LPKSchema.Datum == 0 && LPKSchema.Datum != null)
                    return RAccrualStartTypes.FirstDayOfPeriod;

                return RAccrualStartTypes.LastDayOfPeriod;                
            }
            set
            {
                if (value == RAccrualStartTypes.None )
                {                    
                    this.LPKSchema.Datum = null;                 
                }
                else if (value == RAccrualStartTypes.FirstDayOfPeriod)
                {
                    this.LPKSchema.Datum = 0;
                }
                else if (value == RAccrualStartTypes.LastDayOfPeriod)
                {
                    this.LPKSchema.Datum = 1;
                }
                else
                {
                    // Only the three named members are accepted; any other value, such as an
                    // integer cast to the enum, throws and leaves Datum unchanged.
                    throw new ArgumentNullException("Не допустимое значение для свойства FixingTariffPeriodStartType");
                }        

                this.RaisePropertyChanged(() => this.FixingPeriodStartType);
            }
        }

        public RDateCorrectionMethods DateCorrectionMethod
        {
            get
            {
                // MethodCorrectionDate codes: 0 is WithoutCorrection, 1 is NextWorkDay, 2 is LastWorkDay. Null or any
                // other value reads as None.
                if (this.LPKSchema.MethodCorrectionDate == 0 && this.LPKSchema.MethodCorrectionDate != null)
                    return RDateCorrectionMethods.WithoutCorrection;
                if (this.LPKSchema.MethodCorrectionDate == 1 && this.LPKSchema.MethodCorrectionDate != null)
                    return RDateCorrectionMethods.NextWorkDay;
                if (this.LPKSchema.MethodCorrectionDate == 2 && this.LPKSchema.MethodCorrectionDate != null)
                    return RDateCorrectionMethods.LastWorkDay;

                return RDateCorrectionMethods.None;
            }
            set
            {
                if (value == RDateCorrectionMethods.WithoutCorrection)                
                {
                    // Cancel and the fallback branch both clear DurationLimit and store 0, so
                    // None is saved as WithoutCorrection.
                    this.LPKSchema.DurationLimit = null;
                    this.LPKSchema.MethodCorrectionDate = 0;
                }
                else if (value == RDateCorrectionMethods.NextWorkDay)
                {
                    // Unlike WithoutCorrection, the two work-day shifts leave DurationLimit as it
                    // is.
                    this.LPKSchema.MethodCorrectionDate = 1;
                }
                else if (value == RDateCorrectionMethods.LastWorkDay)
                {
                    this.LPKSchema.MethodCorrectionDate = 2;
                }
                else
                {
                    this.LPKSchema.DurationLimit = null;
                    this.LPKSchema.MethodCorrectionDate = 0;
                }

                this.NotifyPropertyChanged(() => this.DateCorrectionMethod);
            }
        }

        public string CancelButtonText
        {
            get
            {
                // Read-only mode shows Close instead of Cancel on the same button.
                if (IsReadOnlyMode)
                {
                    return "Закрыть";
                }

                return "Отменить";
            }
        }

        public RRegulationPeriodSchemeDestination RegulationPeriodSchemeDestination
        {
            get
            {
                // Destination is stored as a decimal and read as flags of the enum; VirtOnSave
                // sets Bit4 through this property for new schemas.
                return (RRegulationPeriodSchemeDestination)LPKSchema.Destination;
            }
            set
            {
                LPKSchema.Destination = (decimal)value;
            }
        }

        public IDictionary<RBindRegulationPeriodBenchmark, string> BindRegulationPeriodBenchmarkList
        {
            get
            {
                return EnumUtility.GetDictionary<RBindRegulationPeriodBenchmark>();
            }
        }

        public RBindRegulationPeriodBenchmark BindRegulationPeriodBenchmar
        {
            get
            {
                // Without an addition schema the benchmark reads as plan; the setter has no such
                // fallback and needs AdditionSchema to be present.
                if (this.LPKSchema.AdditionSchema != null) 

                    return (RBindRegulationPeriodBenchmark)this.LPKSchema.AdditionSchema.StartDay;

                return RBindRegulationPeriodBenchmark.plan;
            }
            set
            {
                this.LPKSchema.AdditionSchema.StartDay = (decimal) value;
                RaisePropertyChanged("BindRegulationPeriodBenchmar");
            }
        }

        [RValidateProperty]
        public decimal? DayDiff
        {
            get
            {
                return this.LPKSchema.DayDiff;
            }
            set
            {
                this.LPKSchema.DayDiff = value;
                RaisePropertyChanged(() => DayDiff);
            }
        }

        [RValidateProperty]
        public string UnitOfTimeMeasureVal
        {
            get
            {
                return this.LPKSchema.UnitOfTimeMeasureVal;
            }
            set
            {
                this.LPKSchema.UnitOfTimeMeasureVal = value;
                // Changing the unit clears the offset through the DayDiff property, so its change
                // notice fires and an offset valid only for the old unit is dropped. For example,
                // 20 days passes under M (limit 27) but not under W (limit 6).
                DayDiff = null;
                RaisePropertyChanged(() => UnitOfTimeMeasureVal);
            }
        }

        public bool IsEnabledAdditionSchema
        {
            get
            {
                return true;
            }
        }


        public int SelectedTab
        {
            get
            {
                return this.selectedTab;
            }
            set
            {
                this.selectedTab = value;
                RaisePropertyChanged(() => SelectedTab);
            }
        }

        public Visibility IsVisibileAgreeTab
        {
            get
            {
                return isVisibileAgreeTab;
            }
            set
            {
                isVisibileAgreeTab = value;
                RaisePropertyChanged(() => IsVisibileAgreeTab);
            }
        }

        public string AgreeInfo
        {
            get
            {
                // The agreement texts are null for a schema with no agreement (AgreementID 0 or
                // less). Otherwise each read goes through LPKSchema.Agreement for the name, owner
                // or product.
                if (LPKSchema.AgreementID <= 0)
                    return null;

                return "Договор: " + this.LPKSchema.Agreement.Name + " с привязкой индивидуальной схемы расчёта дат ЛПК";
            }
        }

        public string AgreeClient
        {
            get
            {
                if (LPKSchema.AgreementID <= 0)
                    return null;

                return "Клиент: " + this.LPKSchema.Agreement.Owner.Name;
            }
        }

        public string AgreeProduct
        {
            get
            {
                if (LPKSchema.AgreementID <= 0)
                    return null;

                return "Продукт: " + this.LPKSchema.Agreement.BankProduct.Name;
            }
        }


        protected override void OnOkCommand()
        {
            bool isOk = true;
            // Only an existing schema with unsaved changes is confirmed; new or unchanged schemas
            // go straight to the base handler. No, which is also the default button, skips
            // base.OnOkCommand entirely.
            if (this.IsEditObject && LPKSchema.NeedToSave)
            {
                MessageBoxResult result = MessageBox.Show("Сохранить изменения?", "Подтверждение операции", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No);

                if (result == MessageBoxResult.No)
                {
                    isOk = false;
                }
            }

            if (isOk) 
                base.OnOkCommand(); 
        }

        protected override void VirtOnSave(IRSaveProvider provider, object okCommandParam)
        {
            // Delete mode acts only on a schema already stored (ID above 0). Declining the prompt
            // deletes nothing, and base.VirtOnSave still runs below.
            if (this.IsDeleteObject && this.LPKSchema != null && LPKSchema.ID > 0)
            {
                MessageBoxResult result = MessageBox.Show("Удалить схему?", "Подтверждение операции", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No);

                if (result == MessageBoxResult.Yes)
                {
                    this.LPKSchema.Delete(provider);
                }
            }
            else
            {
                // Rebuilds the start-day code from the selections, which must both be set, as
                // validation requires: day type ID, period type ID, then 0 for current or 1 for
                // next. For example, IDs "1" and "3" with the next period give "131".
                string period = this.SelectedDateType.StringID.ToString() + this.SelectedPeriodType.StringID.ToString() + (SelectedDateStartPeriod == RDateStartPeriod.current ? "0" : "1");
                // Assigned only when the code differs, so an unchanged selection does not write
                // the property.
                if (this.LPKSchema.AlgorithmDetermStartDay != period)
                    this.LPKSchema.AlgorithmDetermStartDay = period;

                // Bit4 is set on the destination flags before the save below, so a new schema is
                // stored with it.
                if (this.IsNewObject)
                    RegulationPeriodSchemeDestination = BitUtility.SetFlag(RegulationPeriodSchemeDestination, RRegulationPeriodSchemeDestination.Bit4, true);

                // Nothing is saved in read-only mode or when the schema reports no pending
                // changes.
                if(this.IsCanEditObject && LPKSchema.NeedToSave)
                {
                    // Saving comes first so that the schema has its ID when the agreement is
                    // pointed at it. The link step runs only for a new schema bound to an
                    // agreement, and its cast requires an RCreditAgreeBase.
                    this.LPKSchema.Save(provider);

                    // Необходимо внести в параметры договора НГП схему корректирования
                    if (this.LPKSchema.AgreementID > 0 && this.IsNewObject)
                    {
                        ((QUARATOR.Business.Agree.RCreditAgreeBase)this.LPKSchema.Agreement).GracePeriodSchemeID = this.LPKSchema.ID;
                        // The agreement is saved through the same provider as the schema, after
                        // its GracePeriodSchemeID was set to the new schema's ID.
                        this.LPKSchema.Agreement.Save(provider);

                        // Внести в историю связывание схемы для коректировки сроков платежей по договору
                        CorrectHistoryLinkSchemaToAgreeAdarter adapter = new CorrectHistoryLinkSchemaToAgreeAdarter(this.LPKSchema.ID, this.LPKSchema.AgreementID, ScriptState.ODDT);
                        // Records the link in history with the schema ID, the agreement ID and
                        // ScriptState.ODDT.
                        adapter.Execute(provider);
                    }
                }
            }

            // The base save runs in every branch, including a declined delete.
            base.VirtOnSave(provider, okCommandParam);
        } 

		protected override IErrorCollection VirtCheckValue(string propName, object propValue)
		{
            // Получаем ошибки непосредственно нашего объекта
            RErrorCollection errorCollection = new RErrorCollection();
            // Starts from the errors the base class finds for the property, and the checks below
            // add to them.
            errorCollection = base.VirtCheckValue(propName, propValue) as RErrorCollection;

            // Checks are keyed by property name, and each case re-reads the property, so the
            // decoded or mapped value is what gets validated.
            switch (propName)
            {
                case "SelectedDateType":
                    if (SelectedDateType == null)
                        errorCollection.Add(new RError("TEXT", "Не указан день начала отсчёта периодов!"));
                    break;
                case "SelectedPeriodType":
                    if (SelectedPeriodType == null)
                        errorCollection.Add(new RError("TEXT", "Не указан интервал для корректировки!"));
                    break;
                case "FixingPeriodStartType":
                    if (FixingPeriodStartType == RAccrualStartTypes.None)
                        errorCollection.Add(new RError("TEXT", "Не указан день в периоде!"));
                    break;
                case "UnitOfTimeMeasureVal":
                    if (string.IsNullOrEmpty(UnitOfTimeMeasureVal))
                        errorCollection.Add(new RError("TEXT", "Неверно указан единица измерения периода!"));
                    break;
                // The offset limit depends on the unit code: W 6, T 9, H 14, M 27, Q 89, Y 99. An
                // empty or unknown unit leaves dayMax at 0, and then no limit is checked.
                case "DayDiff":
                    int dayMax = 0;
                    switch (this.LPKSchema.UnitOfTimeMeasureVal)
                    {
                        case "W":
                            dayMax = 6;
                            break;
                        case "T":
                            dayMax = 9;
                            break;
                        case "H":
                            dayMax = 14;
                            break;
                        case "M":
                            dayMax = 27;
                            break;
                        case "Q":
                            dayMax = 89;
                            break;
                        case "Y":
                            dayMax = 99;
                            break;
                        default:
                            break;
                    }
                    // A null DayDiff compares false, so it never fails this check. For example,
                    // unit Q with DayDiff 90 adds the error with limit 89.
                    if (dayMax > 0 && DayDiff > dayMax)
                    {
                        errorCollection.Add(new RError("TEXT", "Cмещение в днях должно быть не более " + dayMax));
                    }
                    break;
            }

            return errorCollection;
		}
    }
}
