/*
 * Models a typical bank promo action as an errand whose settings live in coded errand parameters,
 * read and written through the private GetNumber, SetNumber, GetDate, SetDate, GetString and
 * SetString helpers. Category, stored in IDTP, decides which parts are active: the execution
 * condition trees, the agree parameter groups, the rate schemes, or the object type, card group
 * and add info settings used by GroupChangeObjectParameters. Many properties build cached objects
 * lazily from parameters, and NeedToSaveBase writes those caches back and clears whatever the
 * current category does not use. Loading derives the perpetual and inclusion flags, saving runs
 * VirtBeforeSaveBase, then VirtSaveBase with a closing check service, and deleting runs a check
 * service before any dependent data is removed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Xml;

using QUARATOR.BusinessFactory;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Business.Card;
using QUARATOR.Business.Errand;
using QUARATOR.Business.Errand.Services;
using QUARATOR.Business.BankPromoAction.Services;
using QUARATOR.Agree.Agree;
using QUARATOR.Financial.OperationFee;
using QUARATOR.Business.TypeManager;
using QUARATOR.TypeManager;

namespace QUARATOR.Business.BankPromoAction
{
    /// <summary>
    /// RTypicalBankPromoAction
    /// </summary>
    [RSavedProcedureAttribute("IQ_BASE.T50_Save", CallLoad = false, ThisOnly = true)]
    [RSavedClassPropertyAttribute("T50OBTP", "p_nOBTP", "TypeID")]
    [RSavedClassPropertyAttribute("T50SCDE", "p_nSCDE", "ApplicationStateID")]
    [RSavedClassPropertyAttribute("T50NAME", "p_sNAME", "Name")]
    [RSavedClassPropertyAttribute("p_nRDID", "p_nRDID", "ID", LoadOraType = DbParameterType.Number, LoadDirection = ParameterDirection.Input, SavedOraType = DbParameterType.Number, SavedDirection = ParameterDirection.InputOutput)]
    [RSavedClassPropertyAttribute("", "p_nNew", "New")]
    [RLoadProcedureAttribute("IQ_BASE.T50_GetCRS", AutoAddErrorParam = false, ThisOnly = true)]
    [RDeleteProcedureAttribute("IQ_BASE.T50_Delete", AutoAddErrorParam = true)]
    public class RTypicalBankPromoAction : RBaseTypicalErrand, ITypicalBankPromoAction
    {
        /// <summary>
        /// Parameterless constructor that leaves all setup to the base class.
        /// </summary>
        public RTypicalBankPromoAction()
        {
        }

        /// <summary>
        /// Creates an action with the standard TypicalBankPromoAction type ID; isNew is passed on
        /// to the base class.
        /// </summary>
        public RTypicalBankPromoAction(Boolean isNew)
            : base((Int64)RObjectStandardTypes.TypicalBankPromoAction, isNew)
        {
        }

        /// <summary>
        /// Binds the action to an existing stored ID, which is passed on to the base class.
        /// </summary>
        public RTypicalBankPromoAction(Decimal iD)
            : base(iD)
        {
        }

        /// <summary>
        /// Тип тривиальной акции по бонусной программе
        /// </summary>
        public RTypicalBankPromoActionCategories Category
        {
            // IDTP null gives UnKnown; otherwise the decimal is cast through Int32 to the enum, so
            // a stored 3 maps to the enum member numbered 3.
            get
            {
                CheckLoad();
                return (IDTP == null) ? RTypicalBankPromoActionCategories.UnKnown : (RTypicalBankPromoActionCategories)(Int32)IDTP.Value;
            }
            set
            {
                // A copy of the current parameters is taken before IDTP changes, so the values
                // entered so far can be written back once the category has switched.
                RErrandParameterCollection oldParameters = new RErrandParameterCollection(Parameters);

                IDTP = (Decimal)value;
                RaisePropertyChanged(() => Category);
                RaisePropertyChanged(() => TypicalSpecialParameters);
                // An old value is written back only if its code is still among TypicalParameters
                // after the change; codes the new category does not define are dropped.
                // Expression, number and date are all copied, since a parameter may hold any of
                // them.
                foreach (RErrandParameter parameter in oldParameters)
                {
                    RTypicalErrandParameter typicalParameter = TypicalParameters[parameter.Code];
                    if (typicalParameter != null)
                    {
                        this.Parameters[parameter.Code].Expression = parameter.Expression;
                        this.Parameters[parameter.Code].ExpressionNumber = parameter.ExpressionNumber;
                        this.Parameters[parameter.Code].ExpressionDate = parameter.ExpressionDate;
                    }
                }
                // The inclusion tree is always dropped and rebuilt on next read. Category already
                // returns the new value here, so only the tree or group list of the new category
                // is dropped below; caches of other categories are left as they were.
                treeToIncludeAgrees = null;
                RaisePropertyChanged(() => TreeToIncludeAgrees);
                if (Category == RTypicalBankPromoActionCategories.ReturnOperationAmount)
                {
                    treeToReturnOperationAmount = null;
                    RaisePropertyChanged(() => TreeToReturnOperationAmount);
                }
                else
                    if (Category == RTypicalBankPromoActionCategories.OnEvent)
                    {
                        treeToOnEvent = null;
                        RaisePropertyChanged(() => TreeToOnEvent);
                    }
                    else
                        if (Category == RTypicalBankPromoActionCategories.DecreaseOperationFee)
                        {
                            treeToDecreaseOperationFee = null;
                            RaisePropertyChanged(() => TreeToDecreaseOperationFee);
                        }
                        else
                            if (Category == RTypicalBankPromoActionCategories.ChangeAgreeParameters)
                            {
                                // Dropping the list lets AgreeParameters rebuild both groups from
                                // the restored parameter values on next read.
                                agreeParameters = null;
                                RaisePropertyChanged(() => AgreeParameters);
                            }

            }
        }

        #region ITypicalBankPromoAction Members

        /// <summary>
        /// Exposes the same Parameters collection through the interface element type.
        /// </summary>
        IEnumerable<IRErrandParameter> ITypicalBankPromoAction.Parameters
        {
            get { return this.Parameters; }
        }

        #endregion

        #region ITypicalBankPromoAction Members

        /// <summary>
        /// Maps straight to OPTP; setting it does not reset the cached executionTypicalOperation,
        /// which the public getter refills only while that field is null.
        /// </summary>
        Decimal? ITypicalBankPromoAction.ExecutionTypicalOperationID
        {
            get
            {
                return this.OPTP;
            }
            set
            {
                this.OPTP = value;
            }
        }

        #endregion

        #region ITypicalBankPromoAction Members

        ITypicalOperation ITypicalBankPromoAction.ExecutionTypicalOperation
        {
            get
            {
                return this.ExecutionTypicalOperation as ITypicalOperation;
            }
            set
            {
                // A value that is not an RTypicalOperation becomes null through the as cast, which
                // in turn clears OPTP.
                this.ExecutionTypicalOperation = value as QUARATOR.Business.TypeManager.RTypicalOperation;
            }
        }

        /// <summary>
        /// Cache for ExecutionTypicalOperation, filled from OPTP on first read and replaced by the
        /// setter.
        /// </summary>
        private QUARATOR.Business.TypeManager.RTypicalOperation executionTypicalOperation = null;
        /// <summary>
        /// Типовая операция исполнения акции
        /// </summary>
        public QUARATOR.Business.TypeManager.RTypicalOperation ExecutionTypicalOperation
        {
            get
            {
                CheckLoad();
                // Loaded through the business object factory only when nothing is cached and OPTP
                // has a value; with OPTP null the result stays null.
                if (executionTypicalOperation == null)
                    if (OPTP.HasValue)
                        executionTypicalOperation = RBusinessObjectFactory.Current.GetObject(OPTP, typeof(QUARATOR.Business.TypeManager.RTypicalOperation)) as QUARATOR.Business.TypeManager.RTypicalOperation;
                return executionTypicalOperation;
            }
            set
            {
                executionTypicalOperation = value;
                // Keeps OPTP in step with the object: null clears it, otherwise it takes the
                // operation's ID.
                OPTP = (executionTypicalOperation == null) ? null : (Decimal?)executionTypicalOperation.ID;
                RaisePropertyChanged(() => ExecutionTypicalOperation);
            }
        }
        #endregion

        /// <summary>
        /// Примечание
        /// </summary>
        public String Description
        {
            get
            {
                CheckLoad();
                // Description is kept in CRIT rather than in a coded parameter; NeedToSaveBase
                // turns an empty value into a single space before saving.
                return this.CRIT;
            }
            set
            {
                this.CRIT = value;
                RaisePropertyChanged(() => Description);
            }
        }

        /// <summary>
        /// Дата начала акции
        /// </summary>
        public DateTime? StartDate
        {
            get
            {
                CheckLoad();
                // Returns null when the $DBEGPROMO parameter is missing as well as when it holds
                // no date.
                return GetDate("$DBEGPROMO");
            }
            set
            {
                // The change event fires whenever SetDate finds the parameter, not only when the
                // value differs.
                if (SetDate("$DBEGPROMO", value))
                    RaisePropertyChanged(() => StartDate);
            }
        }

        /// <summary>
        /// Дата окончания акции
        /// </summary>
        public DateTime? FinishDate
        {
            get
            {
                CheckLoad();
                // A null FinishDate is what VirtLoad reads as a perpetual action.
                return GetDate("$DENDPROMO");
            }
            set
            {
                if (SetDate("$DENDPROMO", value))
                    RaisePropertyChanged(() => FinishDate);
            }
        }

        /// <summary>
        /// Cache of the start period, built from three parameters on first read and written back to
        /// them only in NeedToSaveBase.
        /// </summary>
        private RDatePeriodDuration startPeriodDurationForAgree = null;
        /// <summary>
        /// Продолжительность периода акции от начала действия договора, в течение которого договор ещё може бы включён в акцию
        /// </summary>
        public RDatePeriodDuration StartPeriodDurationForAgree
        {
            get
            {
                CheckLoad();

                if (startPeriodDurationForAgree == null)
                {
                    this.startPeriodDurationForAgree = new RDatePeriodDuration();
                    // An empty $BEGTPRAGR means no period type (None); otherwise the stored symbol
                    // is converted with RUnitToDays.Symbol2Number. The count and extra days come
                    // from $BEGPPRAGR and $BEGOPRAGR and may be null.
                    startPeriodDurationForAgree.PeriodTypeCode = (String.IsNullOrEmpty(GetString("$BEGTPRAGR"))) ? RPeriodCode.None : RUnitToDays.Symbol2Number(GetString("$BEGTPRAGR"));
                    startPeriodDurationForAgree.NumberOfPeriods = (Decimal?)GetNumber("$BEGPPRAGR");
                    startPeriodDurationForAgree.AdditionDays = (Decimal?)GetNumber("$BEGOPRAGR");
                }
                return startPeriodDurationForAgree;
            }

            set
            {
                // Replacing the object changes no parameter until NeedToSaveBase copies its fields
                // back.
                startPeriodDurationForAgree = value;
                RaisePropertyChanged(() => StartPeriodDurationForAgree);
            }
        }

        /// <summary>
        /// Последний раз выполненная операция по списку изменения показателей в договоре
        /// </summary>
        public Decimal? LastExecutedOperationID
        {
            get
            {
                CheckLoad();
                // Run history kept in $OPIDPROMO; the setter is private and SetAsNew uses it to
                // clear the value on a copy.
                return GetNumber("$OPIDPROMO");
            }
            private set
            {
                if (SetNumber("$OPIDPROMO", value))
                    RaisePropertyChanged(() => LastExecutedOperationID);
            }
        }

        /// <summary>
        /// Cache of the inclusion tree, built from its own $REPNPROMO and $TREEPROMO parameters;
        /// ReplaceUnusedTrees does not touch it, and the Category setter drops it on every change.
        /// </summary>
        RReportBasedConditionTree treeToIncludeAgrees = null;
        /// <summary>
        /// Дерево главного условия (включения договора в акцию)
        /// </summary>
        public RReportBasedConditionTree TreeToIncludeAgrees
        {
            get
            {
                CheckLoad();

                if (treeToIncludeAgrees == null)
                    treeToIncludeAgrees = new RReportBasedConditionTree(this.Parameters["$REPNPROMO"], this.Parameters["$TREEPROMO"]);
                return treeToIncludeAgrees;
            }
        }

        /// <summary>
        /// Производить проверку ДО на условие участия в акции при создании ДО
        /// </summary>
        public Boolean ConfirmParticipation
        {
            get
            {
                CheckLoad();
                // Flags are stored as numbers: only exactly 1 reads as true, so null, 0 or any
                // other number reads as false, and the setter writes 1 or 0.
                return (GetNumber("$CLNCHKMAN") == 1);
            }

            set
            {
                if (SetNumber("$CLNCHKMAN", (value) ? 1 : 0))
                    RaisePropertyChanged(() => ConfirmParticipation);
            }
        }

        /// <summary>
        /// Производить периодическую проверку на условие участия в акции
        /// </summary>
        public Boolean PeriodicCheckParticipation
        {
            get
            {
                CheckLoad();
                // Same 1/0 encoding, kept in $CHKINCLUD.
                return (GetNumber("$CHKINCLUD") == 1);
            }

            set
            {
                if (SetNumber("$CHKINCLUD", (value) ? 1 : 0))
                    RaisePropertyChanged(() => PeriodicCheckParticipation);
            }
        }

        /// <summary>
        /// Признак возможности повторного участия
        /// </summary>
        public Boolean RepeatedParticipation
        {
            get
            {
                CheckLoad();
                // Same 1/0 encoding, kept in $REPEATFLG.
                return (GetNumber("$REPEATFLG") == 1);
            }

            set
            {
                if (SetNumber("$REPEATFLG", (value) ? 1 : 0))
                    RaisePropertyChanged(() => RepeatedParticipation);
            }
        }

        /// <summary>
        /// Признак Только один ДО на одного клиента
        /// </summary>
        public Boolean OnlyOneClientAgree
        {
            get
            {
                CheckLoad();
                // Same 1/0 encoding, kept in $UNICCLNT.
                return (GetNumber("$UNICCLNT") == 1);
            }

            set
            {
                if (SetNumber("$UNICCLNT", (value) ? 1 : 0))
                    RaisePropertyChanged(() => OnlyOneClientAgree);
            }
        }

        /// <summary>
        /// Количество повторных участий в акции
        /// </summary>
        public Decimal? RepeatedParticipationCount
        {
            get
            {
                CheckLoad();
                // Null when $REPEATCNT is missing or holds no number.
                return GetNumber("$REPEATCNT");
            }

            set
            {
                if (SetNumber("$REPEATCNT", value))
                    RaisePropertyChanged(() => RepeatedParticipationCount);
            }
        }

        #region ITypicalBankPromoAction Members

        Decimal? ITypicalBankPromoAction.ExclusionTypicalOperationID
        {
            get
            {
                // Forwards to the private property so the interface and the class share the single
                // $OPEREXIT value.
                return this.ExclusionTypicalOperationID;
            }
            set
            {
                this.ExclusionTypicalOperationID = value;
            }
        }

        /// <summary>
        /// Типовая операция отключения акции
        /// </summary>
        private Decimal? ExclusionTypicalOperationID
        {
            get
            {
                CheckLoad();
                // The exclusion operation ID lives in $OPEREXIT, unlike the execution operation
                // ID, which lives in OPTP.
                return GetNumber("$OPEREXIT");
            }

            set
            {
                if (SetNumber("$OPEREXIT", value))
                    RaisePropertyChanged(() => ExclusionTypicalOperationID);
            }
        }

        #endregion

        #region ITypicalBankPromoAction Members

        ITypicalOperation ITypicalBankPromoAction.ExclusionTypicalOperation
        {
            get
            {
                // Same as cast pattern as the execution operation: a wrong type reads or writes as
                // null.
                return this.ExclusionTypicalOperation as ITypicalOperation;
            }
            set
            {
                this.ExclusionTypicalOperation = value as QUARATOR.Business.TypeManager.RTypicalOperation;
            }
        }

        /// <summary>
        /// Cache for ExclusionTypicalOperation, loaded through the factory from $OPEREXIT on first
        /// read.
        /// </summary>
        private QUARATOR.Business.TypeManager.RTypicalOperation exclusionTypicalOperation = null;
        /// <summary>
        /// Типовая операция отключения акции
        /// </summary>
        public QUARATOR.Business.TypeManager.RTypicalOperation ExclusionTypicalOperation
        {
            get
            {
                CheckLoad();
                // The cache is filled only while empty, so changing the ID through the interface
                // leaves an already cached object in place.
                if (exclusionTypicalOperation == null)
                    if (ExclusionTypicalOperationID.HasValue)
                        exclusionTypicalOperation = RBusinessObjectFactory.Current.GetObject(ExclusionTypicalOperationID, typeof(QUARATOR.Business.TypeManager.RTypicalOperation)) as QUARATOR.Business.TypeManager.RTypicalOperation;
                return exclusionTypicalOperation;
            }
            set
            {
                exclusionTypicalOperation = value;
                // The ID goes through the private setter, which stores it only if $OPEREXIT
                // exists.
                ExclusionTypicalOperationID = (exclusionTypicalOperation == null) ? null : (Decimal?)exclusionTypicalOperation.ID;
                RaisePropertyChanged(() => ExclusionTypicalOperation);
            }
        }
        #endregion

        /// <summary>
        /// Максимальное количество выполнений операций по списку показателей
        /// </summary>
        public Decimal? MaxExecutionCount
        {
            get
            {
                CheckLoad();
                // NeedToSaveBase forces this to 1 for the GroupChangeObjectParameters category.
                return GetNumber("$MAXRCOUNT");
            }

            set
            {
                if (SetNumber("$MAXRCOUNT", value))
                    RaisePropertyChanged(() => MaxExecutionCount);
            }
        }

        /// <summary>
        /// Учавствует до окончания срока действия акции
        /// </summary>
        public Boolean ParticipationToEndOfActionDuration
        {
            get
            {
                CheckLoad();
                // When true, MinimumDayParticipations exposes $PERCPROMO and NeedToSaveBase stops
                // writing the participation period count.
                return (GetNumber("$PEREFLAG") == 1);
            }

            set
            {
                if (SetNumber("$PEREFLAG", (value) ? 1 : 0))
                    RaisePropertyChanged(() => ParticipationToEndOfActionDuration);
            }
        }

        /// <summary>
        /// Минимальное количество дней от начала участия
        /// </summary>
        public Decimal? MinimumDayParticipations
        {
            get
            {
                CheckLoad();
                // $PERCPROMO is shared with ParticipationPeriodDurationForAgree, which reads it as
                // its number of periods; this getter returns it only while
                // ParticipationToEndOfActionDuration is set and null otherwise, while the setter
                // writes it in either case.
                return (ParticipationToEndOfActionDuration) ? GetNumber("$PERCPROMO") : null;
            }

            set
            {
                if (SetNumber("$PERCPROMO", value))
                    RaisePropertyChanged(() => MinimumDayParticipations);
            }
        }

        /// <summary>
        /// Not stored as a parameter: VirtLoad sets it from the absence of FinishDate, and
        /// NeedToSaveBase clears FinishDate while it is true.
        /// </summary>
        private Boolean isPerpetual = false;
        /// <summary>
        /// Бессрочная
        /// </summary>
        public Boolean IsPerpetual
        {
            get { return isPerpetual; }
            set
            {
                isPerpetual = value;
                RaisePropertyChanged(() => IsPerpetual);
            }
        }

        /// <summary>
        /// Not stored as a parameter: VirtLoad sets it when the start period has no type, and
        /// NeedToSaveBase then forces that type to None so all start period parameters are cleared.
        /// </summary>
        private Boolean participationAtDateInclusion = false;
        /// <summary>
        /// Участвует с даты включения моментом заключения
        /// </summary>
        public Boolean ParticipationAtDateInclusion
        {
            get { return participationAtDateInclusion; }
            set
            {
                participationAtDateInclusion = value;
                RaisePropertyChanged(() => ParticipationAtDateInclusion);
            }
        }

        /// <summary>
        /// Продолжительность периода дат в течение которого договор будет считаться участником акции
        /// </summary>
        private RDatePeriodDuration participationPeriodDurationForAgree = null;
        /// <summary>
        /// Built from $PERTPROMO and $PERCPROMO with AdditionDays set to null; NeedToSaveBase
        /// writes back only the type and the count.
        /// </summary>
        public RDatePeriodDuration ParticipationPeriodDurationForAgree
        {
            get
            {
                CheckLoad();

                if (participationPeriodDurationForAgree == null)
                {
                    this.participationPeriodDurationForAgree = new RDatePeriodDuration();
                    participationPeriodDurationForAgree.PeriodTypeCode = (String.IsNullOrEmpty(GetString("$PERTPROMO"))) ? RPeriodCode.None : RUnitToDays.Symbol2Number(GetString("$PERTPROMO"));
                    participationPeriodDurationForAgree.NumberOfPeriods = (Decimal?)GetNumber("$PERCPROMO");
                    participationPeriodDurationForAgree.AdditionDays = null;
                }
                return participationPeriodDurationForAgree;
            }

            set
            {
                participationPeriodDurationForAgree = value;
                RaisePropertyChanged(() => ParticipationPeriodDurationForAgree);
            }
        }

        // Дата последнего выполнения операций по списку изменения показателей
        public DateTime? LastExecutionDate
        {
            get
            {
                CheckLoad();
                // Read from $DRUNPROMO; the private setter is used by SetAsNew to clear the date
                // on a copy.
                return GetDate("$DRUNPROMO");
            }
            private set
            {
                if (SetDate("$DRUNPROMO", value))
                    RaisePropertyChanged(() => LastExecutionDate);
            }
        }

        /// <summary>
        /// Cache of the interval between executions, built from $RUNTPROMO, $RUNCPROMO and
        /// $RUNOPROMO and written back by NeedToSaveBase.
        /// </summary>
        private RDatePeriodDuration betweenExecutionPeriodDuration;
        /// <summary>
        /// Продолжительность периода следующего выполнения операций по списку изменения показателей
        /// </summary>
        public RDatePeriodDuration BetweenExecutionPeriodDuration
        {
            get
            {
                CheckLoad();

                if (betweenExecutionPeriodDuration == null)
                {
                    this.betweenExecutionPeriodDuration = new RDatePeriodDuration();
                    // Example: an empty $RUNTPROMO gives PeriodTypeCode None, and on save
                    // NeedToSaveBase then writes an empty type and a null count and null extra
                    // days.
                    betweenExecutionPeriodDuration.PeriodTypeCode = (String.IsNullOrEmpty(GetString("$RUNTPROMO"))) ? RPeriodCode.None : RUnitToDays.Symbol2Number(GetString("$RUNTPROMO"));
                    betweenExecutionPeriodDuration.NumberOfPeriods = (Decimal?)GetNumber("$RUNCPROMO");
                    betweenExecutionPeriodDuration.AdditionDays = (Decimal?)GetNumber("$RUNOPROMO");
                }
                return betweenExecutionPeriodDuration;
            }

            set
            {
                betweenExecutionPeriodDuration = value;
                RaisePropertyChanged(() => BetweenExecutionPeriodDuration);
            }
        }

        /// <summary>
        /// Cache for the deposit scheme; the scheme ID itself is kept in $PROCENT1.
        /// </summary>
        private RShema schemeIncreaseDepositRate = null;
        /// <summary>
        /// Схема с начислением, по которой необходимо увеличить процентную ставку по вкладу
        /// </summary>
        public RShema SchemeIncreaseDepositRate
        {
            get
            {
                CheckLoad();

                // The ID is read on every call, but the scheme is created and loaded only while
                // the cache is empty, so a cached scheme is returned even if $PROCENT1 changed
                // since. With no ID and no cache the result is null.
                Decimal? schemeID = GetNumber("$PROCENT1");
                if (schemeIncreaseDepositRate == null
                    && schemeID.HasValue)
                {
                    schemeIncreaseDepositRate = new RShema(schemeID.Value, false);
                    schemeIncreaseDepositRate.Load();
                }
                return schemeIncreaseDepositRate;
            }

            set
            {
                schemeIncreaseDepositRate = value;
                // The cache is replaced even when $PROCENT1 is missing; then only the event is
                // skipped. NeedToSaveBase clears $PROCENT1 unless the category is
                // IncreaseDepositRate.
                if (SetNumber("$PROCENT1", (schemeIncreaseDepositRate == null) ? (Decimal?)null : (Decimal?)schemeIncreaseDepositRate.ID))
                    RaisePropertyChanged(() => SchemeIncreaseDepositRate);
            }
        }

        private RShema schemeDecreaseCreditRate = null;
        /// <summary>
        /// Схема с начислением, по которой необходимо уменьшить процентную ставку по кредиту
        /// </summary>
        public RShema SchemeDecreaseCreditRate
        {
            get
            {
                CheckLoad();

                // Same pattern as the deposit scheme, using $PROCENT2; NeedToSaveBase clears it
                // unless the category is DecreaseCreditRate.
                Decimal? schemeID = GetNumber("$PROCENT2");
                if (schemeDecreaseCreditRate == null
                    && schemeID.HasValue)
                {
                    schemeDecreaseCreditRate = new RShema(schemeID.Value, false);
                    schemeDecreaseCreditRate.Load();
                }
                return schemeDecreaseCreditRate;
            }

            set
            {
                schemeDecreaseCreditRate = value;
                if (SetNumber("$PROCENT2", (schemeDecreaseCreditRate == null) ? (Decimal?)null : (Decimal?)schemeDecreaseCreditRate.ID))
                    RaisePropertyChanged(() => SchemeDecreaseCreditRate);
            }
        }


        /// <summary>
        /// Cache of the amount tree; ReplaceUnusedTrees swaps it for an empty tree on load and save
        /// whenever the category is not ReturnOperationAmount.
        /// </summary>
        RReportBasedConditionTree treeToReturnOperationAmount = null;
        /// <summary>
        /// Дерево условия формирования суммы возмещения
        /// </summary>
        public RReportBasedConditionTree TreeToReturnOperationAmount
        {
            get
            {
                CheckLoad();

                // Built from the shared $RUNREP and $RUNTREE parameters, which the fee and event
                // trees use as well.
                if (treeToReturnOperationAmount == null)
                    treeToReturnOperationAmount = new RReportBasedConditionTree(this.Parameters["$RUNREP"], this.Parameters["$RUNTREE"]);
                return treeToReturnOperationAmount;
            }
        }

        RReportBasedConditionTree treeToDecreaseOperationFee = null;
        /// <summary>
        /// Дерево формирования снижаемого тарифа
        /// </summary>
        public RReportBasedConditionTree TreeToDecreaseOperationFee
        {
            get
            {
                CheckLoad();

                // Uses the same $RUNREP and $RUNTREE parameters as the other two execution trees;
                // which tree stays bound to them depends on Category.
                if (treeToDecreaseOperationFee == null)
                    treeToDecreaseOperationFee = new RReportBasedConditionTree(this.Parameters["$RUNREP"], this.Parameters["$RUNTREE"]);
                return treeToDecreaseOperationFee;
            }
        }

        RReportBasedConditionTree treeToOnEvent = null;
        /// <summary>
        /// Дерево условия запуска акции
        /// </summary>
        public RReportBasedConditionTree TreeToOnEvent
        {
            get
            {
                CheckLoad();

                // Same construction as the other execution trees; it is the one kept for the
                // OnEvent category.
                if (treeToOnEvent == null)
                    treeToOnEvent = new RReportBasedConditionTree(this.Parameters["$RUNREP"], this.Parameters["$RUNTREE"]);
                return treeToOnEvent;
            }
        }

        List<RGroupChangeAgreeParametersTypicalBankPromoAction> agreeParameters = null;
        /// <summary>
        /// Перечень групп параметров договора
        /// </summary>
        public List<RGroupChangeAgreeParametersTypicalBankPromoAction> AgreeParameters
        {
            get
            {
                // The list is built only for ChangeAgreeParameters; for other categories it stays
                // null unless it was built earlier, since the Category setter drops it only when
                // switching to ChangeAgreeParameters.
                if (agreeParameters == null && Category == RTypicalBankPromoActionCategories.ChangeAgreeParameters)
                {
                    agreeParameters = new List<RGroupChangeAgreeParametersTypicalBankPromoAction>();

                    // Credit group: three entries, each given its display text, a flag, the
                    // current stored number of its code and whether a number is stored.
                    RGroupChangeAgreeParametersTypicalBankPromoAction agreeGroupParameter = new RGroupChangeAgreeParametersTypicalBankPromoAction(RChangeAgreeParametersTypicalBankPromoActionGroups.CreditGroup, this.TypicalParameters);
                    agreeGroupParameter.Parameters.Add("$OVDRPROMO", "Установка лимита овердрафта (через задание индивидуального операционного тарифа за бонусной программой)", false, GetNumber("$OVDRPROMO"), GetNumber("$OVDRPROMO").HasValue);
                    agreeGroupParameter.Parameters.Add("$MOPPROMO", "Установка схемы МОП", true, GetNumber("$MOPPROMO"), GetNumber("$MOPPROMO").HasValue);
                    agreeGroupParameter.Parameters.Add("$LPKPROMO", "Установка схемы ЛПК", true, GetNumber("$LPKPROMO"), GetNumber("$LPKPROMO").HasValue);
                    agreeParameters.Add(agreeGroupParameter);

                    // Deposit group: seven entries with empty text and an extra integer argument,
                    // again seeded with each code's current number and whether one is set; the
                    // order of the Add calls is the order of entries in the group.
                    agreeGroupParameter = new RGroupChangeAgreeParametersTypicalBankPromoAction(RChangeAgreeParametersTypicalBankPromoActionGroups.DepositGroup, this.TypicalParameters);
                    agreeGroupParameter.Parameters.Add("$MINDPROMO", String.Empty, 2, true, GetNumber("$MINDPROMO"), GetNumber("$MINDPROMO").HasValue);
                    agreeGroupParameter.Parameters.Add("$MINBPROMO", String.Empty, 2, true, GetNumber("$MINBPROMO"), GetNumber("$MINBPROMO").HasValue);
                    agreeGroupParameter.Parameters.Add("$BSPRPROMO", String.Empty, 5, false, GetNumber("$BSPRPROMO"), GetNumber("$BSPRPROMO").HasValue);
                    agreeGroupParameter.Parameters.Add("$MMRPPROMO", String.Empty, 5, false, GetNumber("$MMRPPROMO"), GetNumber("$MMRPPROMO").HasValue);
                    agreeGroupParameter.Parameters.Add("$MAXBPROMO", String.Empty, 5, true, GetNumber("$MAXBPROMO"), GetNumber("$MAXBPROMO").HasValue);
                    agreeGroupParameter.Parameters.Add("$MAXCPROMO", String.Empty, 2, false, GetNumber("$MAXCPROMO"), GetNumber("$MAXCPROMO").HasValue);
                    agreeGroupParameter.Parameters.Add("$IPERPROMO", String.Empty, 0, false, GetNumber("$IPERPROMO"), GetNumber("$IPERPROMO").HasValue);
                    agreeParameters.Add(agreeGroupParameter);
                }
                return agreeParameters;
            }
        }

        /// <summary>
        /// Cache of this action's operation fees, created with the action as owner, loaded once and
        /// deleted together with the action in VirtDelete.
        /// </summary>
        RObjectOperationFees operationFees = null;
        /// <summary>
        /// Тарифы операций
        /// </summary>
        public RObjectOperationFees OperationFees
        {
            get
            {
                CheckLoad();
                if (operationFees == null)
                {
                    operationFees = new RObjectOperationFees(this);
                    operationFees.Load();
                }
                return operationFees;
            }
        }

        /// <summary>
        /// ID of the card group parameters object, kept in $CARDDOCID and updated by VirtSaveBase
        /// after that object is saved.
        /// </summary>
        Decimal? CardGroupParametersID
        {
            get
            {
                CheckLoad();
                return GetNumber("$CARDDOCID");
            }
            set
            {
                if (SetNumber("$CARDDOCID", value))
                    RaisePropertyChanged(() => CardGroupParametersID);
            }
        }

        /// <summary>
        /// Cache for CardGroupParameters, created or loaded on first read.
        /// </summary>
        ICardGroupSeparateParameters cardGroupParameters = null;
        /// <summary>
        /// Групповые параметры карт для изменения
        /// </summary>
        public ICardGroupSeparateParameters CardGroupParameters
        {
            get
            {
                CheckLoad();
                // With a stored ID the object is created through the factory by that ID and
                // loaded; without one a fresh object is created and marked New, so reading the
                // property without an ID still gives an object to edit.
                if (cardGroupParameters == null)
                    if (CardGroupParametersID != null)
                    {
                        cardGroupParameters = RBusinessObjectFactory.Current.CreateObject<ICardGroupSeparateParameters>(CardGroupParametersID.Value);
                        cardGroupParameters.Load();
                    }
                    else
                    {
                        cardGroupParameters = RBusinessObjectFactory.Current.CreateObject(typeof(ICardGroupSeparateParameters)) as ICardGroupSeparateParameters;
                        cardGroupParameters.New = true;
                    }

                return cardGroupParameters;
            }
        }

        /// <summary>
        /// Тип объекта для изменения
        /// </summary>
        public Decimal? ObjectTypeID
        {
            get
            {
                CheckLoad();
                // Kept in $OBJTYPE; NeedToSaveBase copies it to SDTP for
                // GroupChangeObjectParameters and clears it for every other category.
                return GetNumber("$OBJTYPE");
            }
            set
            {
                // The old value is read first so dependent state is reset only on a real change,
                // for example from 1 to 2 but not from 2 to 2.
                Decimal? oldValue = GetNumber("$OBJTYPE");
                if (SetNumber("$OBJTYPE", value))
                {
                    RaisePropertyChanged(() => ObjectTypeID);
                    if (oldValue != value)
                    {
                        // A new type invalidates every cache derived from the old one: the add
                        // info, the used category list, the object parameters and their base
                        // templates.
                        objectAddInfo = null;
                        RaisePropertyChanged(() => ObjectAddInfo);
                        this.AddInfoUsedCategories.Clear();
                        RaisePropertyChanged(() => AddInfoUsedCategories);
                        objectParameters = null;
                        baseObjectParameters = null;
                        RaisePropertyChanged(() => ObjectParameters);
                        // Rebuilds ObjectParameters for the new type through its getter, then
                        // empties every entry and marks each as not filled.
                        SetObjectParameters(true);
                    }
                }
            }
        }

        /// <summary>
        /// Доп. инфо. объекта для изменения
        /// </summary>
        public Decimal? ObjectAddInfoID
        {
            get
            {
                CheckLoad();
                // Written only through the private setter, by VirtSaveBase after the add info is
                // saved and by NeedToSaveBase when the category drops it.
                return GetNumber("$ADDINFOID");
            }
            private set
            {
                if (SetNumber("$ADDINFOID", value))
                    RaisePropertyChanged(() => ObjectAddInfoID);
            }
        }

        /// <summary>
        /// Cache for ObjectAddInfo, reset whenever ObjectTypeID changes.
        /// </summary>
        RTypicalBankPromoActionAddInfo objectAddInfo = null;
        /// <summary>
        /// Доп. информация объекта для изменения
        /// </summary>
        public RTypicalBankPromoActionAddInfo ObjectAddInfo
        {
            get
            {
                CheckLoad();
                // Three cases: with both a type and an ID the stored add info is loaded; with only
                // a type a new unsaved one is created; with no type the result stays null.
                if (objectAddInfo == null)
                    if (ObjectTypeID != null && ObjectAddInfoID != null)
                    {
                        objectAddInfo = new RTypicalBankPromoActionAddInfo(ObjectAddInfoID.Value, (Int64)ObjectTypeID.Value);
                        objectAddInfo.Load();
                    }
                    else
                        if (ObjectTypeID != null)
                            objectAddInfo = new RTypicalBankPromoActionAddInfo((Int64)ObjectTypeID.Value);
                return objectAddInfo;
            }
            set
            {
                objectAddInfo = value;
                RaisePropertyChanged(() => ObjectAddInfo);
            }
        }

        /// <summary>
        /// Comma separated category codes kept in $INCDCODES; AddInfoUsedCategories parses it and
        /// NeedToSaveBase rebuilds it with GetAddInfoUsedCategoriesString.
        /// </summary>
        String AddInfoCategories
        {
            get
            {
                CheckLoad();
                return GetString("$INCDCODES");
            }
            set
            {
                if (SetString("$INCDCODES", value))
                    RaisePropertyChanged(() => AddInfoCategories);
            }
        }

        List<IAttribute> addInfoUsedCategories = null;
        /// <summary>
        /// Перечень используемых категорий атрибутов объекта
        /// </summary>
        public IList AddInfoUsedCategories
        {
            get
            {
                CheckLoad();
                // Built once from the attributes of the object type; without an ObjectTypeID the
                // list stays empty.
                if (addInfoUsedCategories == null)
                {
                    addInfoUsedCategories = new List<IAttribute>();
                    if (ObjectTypeID != null)
                    {
                        IType objType = RTypePull.GetTypeDeclaration(this.ObjectTypeID.Value);
                        IAttributeCollection atributes = objType.AllAttributes;
                        if (!String.IsNullOrEmpty(AddInfoCategories))
                        {
                            // Example: "3,x,7" yields the codes 3 and 7, while x fails
                            // Int32.TryParse and is skipped.
                            String[] findCategoriesId = AddInfoCategories.Split(new Char[] { ',' });
                            foreach (String categoryId in findCategoriesId)
                            {
                                Int32 id = 0;
                                if (Int32.TryParse(categoryId, out id))
                                {
                                    // For each code the first attribute that has a dop info
                                    // realization, is not read-only and carries that CategoryID is
                                    // taken; a code with no such attribute adds nothing.
                                    IAttribute attribute = atributes.Where(p => p.IsHasDopInfoRealization && !p.IsReadOnly && p.DopInfoRealization.CategoryID == id).FirstOrDefault();
                                    if (attribute != null)
                                        addInfoUsedCategories.Add(attribute);
                                }
                            }
                        }
                    }
                }
                return addInfoUsedCategories;
            }
        }

        /// <summary>
        /// Cache for ObjectParameters, cleared by the ObjectTypeID setter.
        /// </summary>
        RPromoObjectParameterCollection objectParameters;
        /// <summary>
        /// Перечень свойств объекта для изменения
        /// </summary>
        public RPromoObjectParameterCollection ObjectParameters
        {
            get
            {
                CheckLoad();
                // Each base template code is matched to the action's own parameter: if one exists
                // it is added and counted as filled when its expression is not empty, otherwise
                // the template itself is added as not filled.
                if (objectParameters == null)
                {
                    objectParameters = new RPromoObjectParameterCollection();
                    if (BaseObjectParameters != null)
                        foreach (KeyValuePair<String, RTypicalErrandParameter> keyValuePair in BaseObjectParameters)
                        {
                            RErrandParameter parameter = Parameters[keyValuePair.Key];
                            if (parameter != null)
                                objectParameters.Add(parameter, !parameter.IsEmptyExpression);
                            else
                                objectParameters.Add(keyValuePair.Value, false);
                        }
                }
                return objectParameters;
            }
        }

        /// <summary>
        /// Static cache of parameter names per object type, shared by every instance and filled by
        /// GetBaseObjectParameterNames.
        /// </summary>
        private static Dictionary<Decimal, List<String>> baseObjectParameterNames = new Dictionary<Decimal, List<String>>();
        Dictionary<String, RTypicalErrandParameter> baseObjectParameters = null;
        /// <summary>
        /// Перечень базовых шаблонов свойств объекта для изменения
        /// </summary>
        public Dictionary<String, RTypicalErrandParameter> BaseObjectParameters
        {
            get
            {
                // Built only for GroupChangeObjectParameters with an ObjectTypeID, keeping just
                // the names that TypicalParameters.GetByCode finds.
                if (baseObjectParameters == null && Category == RTypicalBankPromoActionCategories.GroupChangeObjectParameters)
                    if (ObjectTypeID != null)
                    {
                        baseObjectParameters = new Dictionary<String, RTypicalErrandParameter>();
                        List<String> parameterNames = GetBaseObjectParameterNames(this.ObjectTypeID.Value);
                        foreach (String paramName in parameterNames)
                        {
                            RTypicalErrandParameter typicalParameter = TypicalParameters.GetByCode(paramName);
                            if (typicalParameter != null)
                                baseObjectParameters.Add(paramName, typicalParameter);
                        }
                    }
                return baseObjectParameters;
            }
        }

        /// <summary>
        /// Получить группу параметров договора для изменения
        /// </summary>
        /// <param name="agreeParameterGroup">Группу параметров договора для изменения</param>
        /// <returns></returns>
        public static List<RTypicalErrandParameter> GetGroupChangedAgreeParameters(RChangeAgreeParametersTypicalBankPromoActionGroups agreeParameterGroup)
        {
            // Builds a throwaway new action set to ChangeAgreeParameters so that AgreeParameters
            // creates the groups, then returns the typical parameter behind each entry of the
            // requested group.
            List<RTypicalErrandParameter> parameters = new List<RTypicalErrandParameter>();
            RTypicalBankPromoAction action = new RTypicalBankPromoAction(true);
            action.Category = RTypicalBankPromoActionCategories.ChangeAgreeParameters;
            RChangeAgreeParametersTypicalBankPromoActionCollection parameterCollection = action.AgreeParameters.Where(p => p.Group == agreeParameterGroup).FirstOrDefault().Parameters;

            foreach (RChangeAgreeParametersTypicalBankPromoAction parameter in parameterCollection)
                parameters.Add(parameter.TypicalErrandParameter);

            return parameters;
        }

        /// <summary>
        /// Получить перечень заполненных параметров договора для изменения для указанной группы
        /// </summary>
        /// <param name="agreeParameterGroup">Группа параметров договора для изменения</param>
        /// <returns></returns>
        public List<RChangeAgreeParametersTypicalBankPromoAction> GetFilledAgreeParameters(RChangeAgreeParametersTypicalBankPromoActionGroups agreeParameterGroup)
        {
            // Returns the filled entries of the first group matching agreeParameterGroup, or an
            // empty list when AgreeParameters is null or no group matches.
            List<RChangeAgreeParametersTypicalBankPromoAction> parameters = new List<RChangeAgreeParametersTypicalBankPromoAction>();

            if (AgreeParameters != null)
                foreach (RGroupChangeAgreeParametersTypicalBankPromoAction group in AgreeParameters)
                    if (group.Group == agreeParameterGroup)
                    {
                        parameters.AddRange(group.Parameters.Where(p => p.IsFilled).ToList());
                        break;
                    }

            return parameters;
        }

        /// <summary>
        /// Получить строку кодов используемых категорий атрибутов объекта
        /// </summary>
        /// <returns></returns>
        public String GetAddInfoUsedCategoriesString()
        {
            // Joins the CategoryID of each used attribute with commas, so categories 3 and 7 give
            // "3,7" and an empty list gives an empty string; this is the format
            // AddInfoUsedCategories parses.
            StringBuilder result = new StringBuilder();
            Boolean isFirst = true;
            foreach (IAttribute attribute in AddInfoUsedCategories)
            {
                if (!isFirst)
                    result.Append(",");
                result.Append(attribute.DopInfoRealization.CategoryID.ToString());
                isFirst = false;
            }
            return result.ToString();
        }

        /// <summary>
        /// Получить перечень имён базовых свойств объекта для изменения
        /// </summary>
        /// <param name="objectType">Тип объекта</param>
        /// <returns></returns>
        public static List<String> GetBaseObjectParameterNames(Decimal objectType)
        {
            List<String> names = null;
            // Names are cached per object type, so once a query for a type succeeds it is not run
            // again for any instance.
            if (!baseObjectParameterNames.TryGetValue(objectType, out names))
            {
                try
                {
                    names = new List<String>();
                    using (IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider())
                    {
                        // The PROMO.GetAvaiableFields result is cast to STRING_T and read as a
                        // table with one COLUMN_VALUE per name; the object type is bound as
                        // parameter MBST.
                        String sql = "SELECT COLUMN_VALUE FROM TABLE(CAST(PROMO.GetAvaiableFields(:MBST) AS STRING_T))";
                        RBaseCommand command = new RBaseCommand(sql);
                        command.Parameters.Add("MBST", objectType);
                        using (IDataReader reader = provider.ExecuteReader(command.SQL, command.Parameters))
                        {
                            while (reader.Read())
                                names.Add(Convert.ToString(reader["COLUMN_VALUE"]));
                            // The list is cached only after every row has been read.
                            baseObjectParameterNames.Add(objectType, names);
                        }
                    }
                }
                catch (Exception)
                {
                    // Any failure returns null and caches nothing, so the next call queries again.
                    names = null;
                }
            }
            return names;
        }

        /// <summary>
        /// Установить параметры договора для изменения
        /// </summary>
        /// <param name="setNull">Установить без проверки в Null</param>
        private void SetAgreeParameters(Boolean setNull)
        {
            // With setNull every entry's number is cleared; otherwise a filled entry is written
            // and an unfilled one is cleared.
            if (AgreeParameters != null)
                foreach (RGroupChangeAgreeParametersTypicalBankPromoAction group in AgreeParameters)
                    foreach (RChangeAgreeParametersTypicalBankPromoAction parameter in group.Parameters)
                        if (setNull)
                            SetNumber(parameter.TypicalErrandParameter.Code, null);
                        else
                            if (parameter.IsFilled)
                                if (parameter.HasPossibleValues)
                                    SetNumber(parameter.TypicalErrandParameter.Code, parameter.Value);
                                else
                                {
                                    // Without a fraction part a filled entry is stored as the
                                    // number 1.
                                    if ((parameter.FractionPart == null))
                                        SetNumber(parameter.TypicalErrandParameter.Code, 1M);
                                    else
                                    {
                                        Decimal? val = parameter.Value;
                                        if (parameter.SaveInMinimalUnit)
                                        {
                                            // For minimal units the value is multiplied by 10 to
                                            // the fraction part and truncated toward zero: 12.345
                                            // with fraction part 2 gives 1234.5 and then 1234.
                                            val = parameter.Value * (Decimal)(Int32)Math.Pow(10, parameter.FractionPart.Value);
                                            val = (Decimal?)(Int64)val.Value;
                                        }
                                        SetNumber(parameter.TypicalErrandParameter.Code, val);
                                    }
                                }
                            else
                                SetNumber(parameter.TypicalErrandParameter.Code, null);
        }

        /// <summary>
        /// Установить свойства объекта для изменения
        /// </summary>
        /// <param name="setNull">Очистить все свойства без проверки</param>
        private void SetObjectParameters(Boolean setNull)
        {
            // With setNull every object parameter is emptied and marked unfilled; otherwise only
            // entries not marked filled are emptied, so filled ones keep their values.
            if (ObjectParameters != null)
                foreach (RPromoObjectParameter objectParameter in ObjectParameters)
                    if (setNull)
                    {
                        objectParameter.Parameter.SetEmpty();
                        objectParameter.IsFilled = false;
                    }
                    else
                        if (!objectParameter.IsFilled)
                            objectParameter.Parameter.SetEmpty();
        }

        /// <summary>
        /// Установить дату параметру
        /// </summary>
        private Boolean SetDate(String code, DateTime? val)
        {
            // The set helpers return true when a parameter with the code exists, whatever its old
            // value was, and callers raise change events on that result.
            Boolean result = false;
            RErrandParameter parameter = this.Parameters[code];
            if (parameter != null)
            {
                parameter.ExpressionDate = val;
                result = true;
            }
            return result;
        }

        /// <summary>
        /// Получить дату параметра
        /// </summary>
        private DateTime? GetDate(String code)
        {
            // Returns null when the code has no parameter.
            DateTime? val = null;
            RErrandParameter parameter = this.Parameters[code];
            if (parameter != null)
                val = parameter.ExpressionDate;
            return val;
        }

        /// <summary>
        /// Установить число параметру
        /// </summary>
        private Boolean SetNumber(String code, Decimal? val)
        {
            Boolean result = false;
            RErrandParameter parameter = this.Parameters[code];
            if (parameter != null)
            {
                parameter.ExpressionNumber = val;
                result = true;
            }
            return result;
        }

        /// <summary>
        /// Получить число параметра
        /// </summary>
        private Decimal? GetNumber(String code)
        {
            // Returns null when the code has no parameter.
            Decimal? val = null;
            RErrandParameter parameter = this.Parameters[code];
            if (parameter != null)
                val = parameter.ExpressionNumber;
            return val;
        }

        /// <summary>
        /// Установить строку параметру
        /// </summary>
        private Boolean SetString(String code, String val)
        {
            Boolean result = false;
            RErrandParameter parameter = this.Parameters[code];
            if (parameter != null)
            {
                parameter.Expression = val;
                result = true;
            }
            return result;
        }

        /// <summary>
        /// Получить строку параметра
        /// </summary>
        private String GetString(String code)
        {
            // Returns String.Empty when the code has no parameter, or the parameter's Expression
            // as it is when it exists.
            String val = String.Empty;
            RErrandParameter parameter = this.Parameters[code];
            if (parameter != null)
                val = parameter.Expression;
            return val;
        }

        /// <summary>
        /// Инициализация объекта
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();
            // The type ID is set after the base initialization runs.
            SetTypeID(RObjectStandardTypes.TypicalBankPromoAction);
        }

        /// <summary>
        /// Действия перед загрузкой объекта из БД
        /// </summary>
        /// <param name="pConnection">Соединение с хранилищем данных</param>
        protected override void VirtLoad(IRSaveProvider pConnection)
        {
            base.VirtLoad(pConnection);

            // The two flags that are not stored are derived from the loaded parameters: no finish
            // date means perpetual, and a start period with no type means participation from the
            // inclusion date.
            this.IsPerpetual = !this.FinishDate.HasValue;
            this.ParticipationAtDateInclusion = this.StartPeriodDurationForAgree.PeriodTypeCode == RPeriodCode.None;

            // Execution trees that the category does not use are swapped for empty ones right
            // after load.
            ReplaceUnusedTrees();
        }

        private void ReplaceUnusedTrees()
        {
            // Each execution tree not matching the current category gets an empty tree built from
            // null parameters, so only that category's tree stays bound to $RUNREP and $RUNTREE.
            // Example: for OnEvent, the amount and fee trees become empty while TreeToOnEvent
            // keeps the shared parameters.
            if (Category != RTypicalBankPromoActionCategories.ReturnOperationAmount)
                this.treeToReturnOperationAmount = new RReportBasedConditionTree(null, null);
            if (Category != RTypicalBankPromoActionCategories.DecreaseOperationFee)
                this.treeToDecreaseOperationFee = new RReportBasedConditionTree(null, null);
            if (Category != RTypicalBankPromoActionCategories.OnEvent)
                this.treeToOnEvent = new RReportBasedConditionTree(null, null);
        }

        /// <summary>
        /// Действия перед сохранением базовой информции из объекта в БД
        /// </summary>
        /// <param name="pConnection">Соединение с хранилищем данных</param>
        protected override void VirtBeforeSaveBase(IRSaveProvider pConnection)
        {
            // A new action, or one still at ID 0, takes its ID from ErrandGetNextIDService on the
            // same connection.
            if (this.New || (this.ID == 0))
            {
                ErrandGetNextIDService nextID = new ErrandGetNextIDService();
                nextID.Execute(pConnection);
                this.ID = nextID.NextID;
            }
        }

        /// <summary>
        /// Действия при сохранении базовой информции из объекта в БД
        /// </summary>
        /// <param name="pConnection">Соединение с хранилищем данных</param>
        protected override void VirtSaveBase(IRSaveProvider pConnection)
        {
            // All four trees are saved first, including the empty ones put in place by
            // ReplaceUnusedTrees.
            TreeToIncludeAgrees.SaveTree(pConnection);
            TreeToReturnOperationAmount.SaveTree(pConnection);
            TreeToDecreaseOperationFee.SaveTree(pConnection);
            TreeToOnEvent.SaveTree(pConnection);

            if (this.Category == RTypicalBankPromoActionCategories.GroupChangeObjectParameters)
            {
                // The card group object is saved before the base save, so its ID, or null when it
                // is marked Deleted, is already in $CARDDOCID when the parameters are written.
                CardGroupParameters.Save(pConnection);
                CardGroupParametersID = (CardGroupParameters.Deleted) ? null : (Decimal?)CardGroupParameters.ID;

                if (this.ObjectAddInfo != null)
                {
                    // Add info still at ID 0 gets a new ID before saving; its ID, or null when it
                    // is marked Deleted, goes to $ADDINFOID.
                    if (this.ObjectAddInfo.ID == 0)
                        this.ObjectAddInfo.SetNewID();
                    this.ObjectAddInfo.Save(pConnection);
                    ObjectAddInfoID = (this.ObjectAddInfo.Deleted) ? null : (Decimal?)this.ObjectAddInfo.ID;
                }
            }

            base.VirtSaveBase(pConnection);

            // The parameter check runs after the base save on the same connection; a non-empty
            // Error becomes an RGeneralException carrying the service's error parameters.
            CheckBankPromoActionParametesService checkParameterService = new CheckBankPromoActionParametesService(this);
            checkParameterService.Execute(pConnection);
            if (!String.IsNullOrEmpty(checkParameterService.Error))
                throw new RGeneralException(checkParameterService.Error, checkParameterService.ErrorParams);
        }

        /// <summary>
        /// Действия перед удалением базовой информции объекта из БД
        /// </summary>
        /// <param name="pConnection">Соединение с хранилищем данных</param>
        protected override void VirtDelete(IRSaveProvider pConnection)
        {
            // The delete check runs first, so an error stops the delete before anything is
            // removed.
            CheckBankPromoActionDeleteService checkBankPromoActionDeleteService = new CheckBankPromoActionDeleteService(this);
            checkBankPromoActionDeleteService.Execute(pConnection);
            if (!String.IsNullOrEmpty(checkBankPromoActionDeleteService.Error))
                throw new RGeneralException(checkBankPromoActionDeleteService.Error, checkBankPromoActionDeleteService.ErrorParams);

            base.VirtDelete(pConnection);

            // After the base delete, the trees, the group change objects of that category and the
            // operation fees are deleted on the same connection.
            TreeToIncludeAgrees.DeleteTree(pConnection);
            TreeToReturnOperationAmount.DeleteTree(pConnection);
            TreeToDecreaseOperationFee.DeleteTree(pConnection);
            TreeToOnEvent.DeleteTree(pConnection);

            if (this.Category == RTypicalBankPromoActionCategories.GroupChangeObjectParameters)
            {
                CardGroupParameters.Delete(pConnection);
                if (this.ObjectAddInfo != null)
                    this.ObjectAddInfo.Delete(pConnection);
            }

            OperationFees.Delete(pConnection);
        }

        /// <summary>
        /// Признак необходимости сохранения данных объекта в БД
        /// </summary>
        protected override Boolean NeedToSaveBase
        {
            get
            {
                // Besides deciding whether to save, this getter normalizes the action for its
                // category and writes cached objects back into parameters, so each read can change
                // parameter values.
                if (String.IsNullOrEmpty(this.Description))
                    this.Description = " ";

                if (this.IsPerpetual)
                    this.FinishDate = null;

                if (this.ParticipationAtDateInclusion)
                    this.StartPeriodDurationForAgree.PeriodTypeCode = RPeriodCode.None;

                // With no start period type all three start parameters are cleared; otherwise the
                // type's string ID, the count and the extra days are stored.
                SetString("$BEGTPRAGR", (StartPeriodDurationForAgree.PeriodTypeCode == RPeriodCode.None) ? String.Empty : this.StartPeriodDurationForAgree.PeriodTypeStringID);
                SetNumber("$BEGPPRAGR", (this.StartPeriodDurationForAgree.PeriodTypeCode == RPeriodCode.None) ? (Decimal?)null : this.StartPeriodDurationForAgree.NumberOfPeriods);
                SetNumber("$BEGOPRAGR", (this.StartPeriodDurationForAgree.PeriodTypeCode == RPeriodCode.None) ? (Decimal?)null : this.StartPeriodDurationForAgree.AdditionDays);

                // CheckEmpty runs on all four trees before their NeedToSave is read at the end.
                TreeToIncludeAgrees.CheckEmpty();
                TreeToReturnOperationAmount.CheckEmpty();
                TreeToDecreaseOperationFee.CheckEmpty();
                TreeToOnEvent.CheckEmpty();

                // When participation runs to the end of the action only the period type is cleared
                // and $PERCPROMO keeps the minimum days; otherwise the participation period writes
                // its type and count, and a None type clears both.
                if (this.ParticipationToEndOfActionDuration)
                    SetString("$PERTPROMO", String.Empty);
                else
                {
                    SetString("$PERTPROMO", (ParticipationPeriodDurationForAgree.PeriodTypeCode == RPeriodCode.None) ? String.Empty : this.ParticipationPeriodDurationForAgree.PeriodTypeStringID);
                    SetNumber("$PERCPROMO", (ParticipationPeriodDurationForAgree.PeriodTypeCode == RPeriodCode.None) ? (Decimal?)null : this.ParticipationPeriodDurationForAgree.NumberOfPeriods);
                }

                // The interval between executions is written the same way: a None type clears all
                // three parameters.
                SetString("$RUNTPROMO", (BetweenExecutionPeriodDuration.PeriodTypeCode == RPeriodCode.None) ? String.Empty : this.BetweenExecutionPeriodDuration.PeriodTypeStringID);
                SetNumber("$RUNCPROMO", (BetweenExecutionPeriodDuration.PeriodTypeCode == RPeriodCode.None) ? (Decimal?)null : this.BetweenExecutionPeriodDuration.NumberOfPeriods);
                SetNumber("$RUNOPROMO", (BetweenExecutionPeriodDuration.PeriodTypeCode == RPeriodCode.None) ? (Decimal?)null : this.BetweenExecutionPeriodDuration.AdditionDays);

                // A rate scheme ID is kept only for the category that uses it.
                if (Category != RTypicalBankPromoActionCategories.IncreaseDepositRate)
                    SetNumber("$PROCENT1", (Decimal?)null);
                if (Category != RTypicalBankPromoActionCategories.DecreaseCreditRate)
                    SetNumber("$PROCENT2", (Decimal?)null);

                // For other categories AgreeParameters is usually null, in which case clearing
                // writes nothing.
                if (Category != RTypicalBankPromoActionCategories.ChangeAgreeParameters)
                    SetAgreeParameters(true);
                else
                    SetAgreeParameters(false);

                // The three execution trees are cleared only when the category uses none of them.
                // A tree-based category replaces the other two tree objects, which share the same
                // report and tree parameters, with empty trees.
                if (Category != RTypicalBankPromoActionCategories.ReturnOperationAmount && Category != RTypicalBankPromoActionCategories.DecreaseOperationFee && Category != RTypicalBankPromoActionCategories.OnEvent)
                {
                    TreeToReturnOperationAmount.Clear();
                    TreeToDecreaseOperationFee.Clear();
                    TreeToOnEvent.Clear();
                }
                else
                    ReplaceUnusedTrees();

                if (this.Category != RTypicalBankPromoActionCategories.GroupChangeObjectParameters)
                {
                    // For other categories the group change data is dropped: SDTP and the related
                    // IDs are cleared, the card group and add info are marked Deleted, and every
                    // object parameter is emptied.
                    this.SDTP = null;
                    this.CardGroupParameters.Deleted = true;
                    if (this.ObjectAddInfo != null)
                        this.ObjectAddInfo.Deleted = true;
                    this.CardGroupParametersID = null;
                    this.ObjectTypeID = null;
                    this.ObjectAddInfoID = null;
                    this.AddInfoCategories = String.Empty;
                    SetObjectParameters(true);
                }
                else
                {
                    this.SDTP = this.ObjectTypeID;
                    // A card group with ChangeParameterFlag 0 is marked Deleted, so VirtSaveBase
                    // then stores a null $CARDDOCID; any other flag keeps it.
                    if ((Int32)this.CardGroupParameters.ChangeParameterFlag == 0)
                        this.CardGroupParameters.Deleted = true;
                    else
                        this.CardGroupParameters.Deleted = false;
                    if (this.ObjectAddInfo != null)
                        this.ObjectAddInfo.Deleted = false;
                    // The category codes are rebuilt from the used attributes; when none remain,
                    // the add info is marked Deleted.
                    this.AddInfoCategories = GetAddInfoUsedCategoriesString();
                    if (String.IsNullOrEmpty(this.AddInfoCategories) && this.ObjectAddInfo != null)
                        this.ObjectAddInfo.Deleted = true;
                    // MaxExecutionCount is fixed at 1 for this category, and unfilled object
                    // parameters are emptied.
                    this.MaxExecutionCount = 1;
                    SetObjectParameters(false);
                }

                // Saving is needed if the base errand, any of the four trees, the card group or an
                // existing add info needs it.
                return base.NeedToSaveBase || TreeToIncludeAgrees.Tree.NeedToSave || TreeToReturnOperationAmount.Tree.NeedToSave || TreeToDecreaseOperationFee.Tree.NeedToSave || TreeToOnEvent.Tree.NeedToSave || CardGroupParameters.NeedToSave || ((ObjectAddInfo != null) && ObjectAddInfo.NeedToSave);
            }
        }

        /// <summary>
        /// Сбросить состояния загрузки и сохранения объекта
        /// Используетяс для создания копии объекта для сохранения
        /// </summary>
        public new void SetAsNew()
        {
            // Only the trees of the current category are reset. For GroupChangeObjectParameters,
            // ObjectAddInfo may be null and is then skipped. The run history is cleared so a copy
            // starts without past executions.
            base.SetAsNew();
            // The inclusion tree is reset for every category.
            TreeToIncludeAgrees.SetAsNew();
            switch (this.Category)
            {
                case RTypicalBankPromoActionCategories.ReturnOperationAmount:
                    TreeToReturnOperationAmount.SetAsNew();
                    break;
                case RTypicalBankPromoActionCategories.DecreaseOperationFee:
                    TreeToDecreaseOperationFee.SetAsNew();
                    break;
                case RTypicalBankPromoActionCategories.OnEvent:
                    TreeToOnEvent.SetAsNew();
                    break;
                case RTypicalBankPromoActionCategories.GroupChangeObjectParameters:
                    if (ObjectAddInfo != null)
                        ObjectAddInfo.SetAsNew();
                    CardGroupParameters.SetAsNew();
                    break;
            }
            // Both setters are private and clear their value only if the parameter exists.
            LastExecutedOperationID = null;
            LastExecutionDate = null;
        }

        /// <summary>
        /// Получить количество ДО участников акции
        /// </summary>
        /// <returns></returns>
        public Decimal GetParticipatorAgreeCount()
        {
            // The count comes from GetBankPromoActionParticipatorCountService, run here without a
            // connection argument.
            GetBankPromoActionParticipatorCountService countService = new GetBankPromoActionParticipatorCountService(this);
            countService.Execute();
            return countService.AgreeCount;
        }

        /// <summary>
        /// Получить XML-представление объекта
        /// </summary>
        /// <returns></returns>
        protected override String GetXML()
        {
            // XML export is delegated to RTypicalBankPromoActionXML.
            RTypicalBankPromoActionXML actionXML = new RTypicalBankPromoActionXML(this);
            return actionXML.GetXMLClobContent();
        }

        /// <summary>
        /// Сохранить объект из XML-представления
        /// </summary>
        /// <param name="pConnection">Соединение с хранилищем данных</param>
        /// <param name="loadedFromXMLDocument">Узел XML с данными объекта</param>
        /// <returns></returns>
        protected override Decimal SaveFromXML(IRSaveProvider pConnection, XmlNode loadedFromXMLDocument)
        {
            // Import saves through the same XML helper on the given connection and returns its
            // decimal result.
            RTypicalBankPromoActionXML actionXML = new RTypicalBankPromoActionXML(this);
            return actionXML.SaveFromXML(loadedFromXMLDocument, pConnection);
        }

    }
}
