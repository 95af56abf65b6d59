/*
 * Turns script parameters into setup for card register grids. The base activity exposes the
 * parameters as lazily created wrapper properties, builds a CardRegisterTurnoverViewModel and
 * copies some of the values into it. Three subclasses override OnStarting. The plus and minus
 * activities each pick a report, set Mode to 1 or 2, load the source and destination registers
 * through RBusinessObjectFactory, and fill or lock the matching filter parameters. The turnover
 * activity also passes in the card treasure states. Each override calls base.OnStarting last, so
 * the base class's copying runs after the subclass's own setup.
 */
using System.Linq;
using System;
using QUARATOR.CoreActivities;
using QUARATOR.CoreActivities.DataGrid;
using QUARATOR.Financial.DALDAVEL.Applications.ViewModels;
using QUARATOR.Activity.Core;
using QUARATOR.Entity.Core;
using QUARATOR.Core;

using QUARATOR.Logics;
using QUARATOR.View.Core;
using QUARATOR.ViewModel.Reporting;
using System.Windows;
using QUARATOR.Common;
using QUARATOR.BusinessFactory;
using QUARATOR.Business.Core;

namespace QUARATOR.Financial.DALDAVEL.Applications.Activities
{
    /// <summary>
    /// Common base for the card register grids. Every parameter property below returns a wrapper
    /// that is never null, so OnStarting can read .Value on any parameter without first checking
    /// the wrapper.
    /// </summary>
    public class CardRegisterTurnoverBaseActivity : DataGridActivity
    {
        /// <summary>
        /// Backing field for RegisterOWID, created on first access by that property's getter.
        /// </summary>
        private NumberWrapper nRegisterOWID;

        /// <summary>
        /// Тип регистра отправителя
        /// </summary>
        private NumberWrapper nDebitRegisterTypeID;

        /// <summary>
        /// Регистр Отправителя
        /// </summary>
        private NumberWrapper nDebitRegisterID;

        /// <summary>
        /// Тип регистра Получателя
        /// </summary>
        private NumberWrapper nCreditRegisterTypeID;

        /// <summary>
        /// Регистр Получателя
        /// </summary>
        private NumberWrapper nCreditRegisterID;

        /// <summary>
        /// Список типов регистра Получателя
        /// </summary>
        private StringWrapper sListRegistersTypesID;

        /// <summary>
        /// выбранные состояние ценности
        /// </summary>
        private StringWrapper sTreasureStateID;

        /// <summary>
        /// выбранные код ЦП
        /// </summary>
        private StringWrapper sCodeCP;

        /// <summary>
        /// выбранные подразделение выдачи
        /// </summary>
        private StringWrapper sDistributionDepartmen;

        /// <summary>
        /// Отложенное зачисление
        /// </summary>
        private BoolWrapper bMakeIncompleteTurn;

        /// <summary>
        /// ИД дерева определения Получателя
        /// </summary>
        private NumberWrapper nDefineDestinationTreeID;

        public CardRegisterTurnoverBaseActivity(QUARATOR.Core.OperationEngine.IScriptState scriptState)
            : base(scriptState)
        {
        }

        /// <summary>
        /// SetReportAndCollection runs before the view model is built, because the constructor
        /// takes SqlCollection and Report. The field is assigned before the base call, which comes
        /// last.
        /// </summary>
        protected override QUARATOR.ViewModel.Core.IViewModel OnGetViewModel()
        {
            SetReportAndCollection();

            dataGridViewModel = new CardRegisterTurnoverViewModel(this, SqlCollection, Report);

            return base.OnGetViewModel();
        }

        protected override void OnStarting(IActivityParameters parameters)
        {
            // Every cast below assumes ViewModel is the CardRegisterTurnoverViewModel; any other
            // type throws InvalidCastException. The department id is passed through without
            // rounding.
            if (RegisterOWID.Value != null) ((CardRegisterTurnoverViewModel)ViewModel).DepartmentID = RegisterOWID.Value;
            // Math.Round with 0 digits uses the decimal default of rounding half to even before
            // the cast to long. For example, 7.5 becomes 8 and 6.5 becomes 6.
            if (CreditRegisterTypeID.Value != null) ((CardRegisterTurnoverViewModel)ViewModel).CreditRegisterTypeID = (long)Math.Round(CreditRegisterTypeID.Value.Value, 0);
            if (DebitRegisterTypeID.Value != null) ((CardRegisterTurnoverViewModel)ViewModel).DebitRegisterTypeID = (long)Math.Round(DebitRegisterTypeID.Value.Value, 0);

            // The TRST and DIDE filter parameters are only overwritten for a non-empty string, so
            // an empty parameter leaves the filter's own value in place.
            if (!String.IsNullOrEmpty(TreasureStateID.Value)) ((CardRegisterTurnoverViewModel)ViewModel).FilterViewModel.ParameterCollection.GetByName("TRST").Value = TreasureStateID.Value;
            if (!String.IsNullOrEmpty(DistributionDepartmen.Value)) ((CardRegisterTurnoverViewModel)ViewModel).FilterViewModel.ParameterCollection.GetByName("DIDE").Value = DistributionDepartmen.Value;
            // Splits on commas and parses each piece as a decimal, so "3,7,12" becomes [3, 7, 12].
            // An empty piece such as the middle of "3,,7", or any non-numeric piece, throws
            // FormatException.
            if (!String.IsNullOrEmpty(ListRegistersTypesID.Value)) ((CardRegisterTurnoverViewModel)ViewModel).ListRegistersTypesID = ListRegistersTypesID.Value.Split(',').Select(decimal.Parse).ToList();

            // The flag reaches the view model only when it was supplied; otherwise the view model
            // keeps its own value.
            if (MakeIncompleteTurn.Value.HasValue) ((CardRegisterTurnoverViewModel)ViewModel).MakeIncompleteTurn = MakeIncompleteTurn.Value.HasValue ? MakeIncompleteTurn.Value.Value : false;

            // DefineDestinationTreeID is copied as the nullable value, and only when it has a
            // value.
            if (DefineDestinationTreeID.Value.HasValue) ((CardRegisterTurnoverViewModel)ViewModel).DefineDestinationTreeID = DefineDestinationTreeID.Value;

            // Because subclasses call this method last, these base assignments come after their
            // setup.
            base.OnStarting(parameters);
        }

        #region Параметры

        /// <summary>
        /// ИД подразделения в котором проходит операция
        /// </summary>
        [ActivityParameterAttribute(AlternativeName = "ПодразделениеРегистра")]
        public NumberWrapper RegisterOWID
        {
            get
            {
                // Creating the wrapper on first read means a caller that never set the parameter
                // still gets an empty wrapper whose Value is null.
                if (nRegisterOWID == null) nRegisterOWID = new NumberWrapper();
                return nRegisterOWID;
            }
            // Assigning null is allowed; the next read of the property then creates a fresh empty
            // wrapper.
            set { nRegisterOWID = value; }
        }

        /// <summary>
        /// Тип регистра отправителя
        /// </summary>
        [ActivityParameterAttribute(AlternativeName = "ТипРегистраИсточника")]
        public NumberWrapper DebitRegisterTypeID
        {
            get
            {
                if (nDebitRegisterTypeID == null) nDebitRegisterTypeID = new NumberWrapper();
                return nDebitRegisterTypeID;
            }
            set { nDebitRegisterTypeID = value; }
        }

        /// <summary>
        /// Регистр Отправителя
        /// </summary>
        [ActivityParameterAttribute(AlternativeName = "РегистрИсточник")]
        public NumberWrapper DebitRegisterID
        {
            get
            {
                if (nDebitRegisterID == null) nDebitRegisterID = new NumberWrapper();
                return nDebitRegisterID;
            }
            set { nDebitRegisterID = value; }
        }

        /// <summary>
        /// Тип регистра Получателя
        /// </summary>
        [ActivityParameterAttribute(AlternativeName = "ТипРегистраПолучателя")]
        public NumberWrapper CreditRegisterTypeID
        {
            get
            {
                if (nCreditRegisterTypeID == null) nCreditRegisterTypeID = new NumberWrapper();
                return nCreditRegisterTypeID;
            }
            set { nCreditRegisterTypeID = value; }
        }

        /// <summary>
        /// Регистр Получателя
        /// </summary>
        [ActivityParameterAttribute(AlternativeName = "РегистрПолучатель")]
        public NumberWrapper CreditRegisterID
        {
            get
            {
                if (nCreditRegisterID == null) nCreditRegisterID = new NumberWrapper();
                return nCreditRegisterID;
            }
            set { nCreditRegisterID = value; }
        }

        /// <summary>
        /// Список типов регистра Получателя
        /// </summary>
        [ActivityParameterAttribute(AlternativeName = "СписокТиповРегистровПолучателя")]
        public StringWrapper ListRegistersTypesID
        {
            get
            {
                // OnStarting reads this value as a comma-separated list of decimal ids.
                if (sListRegistersTypesID == null) sListRegistersTypesID = new StringWrapper();
                return sListRegistersTypesID;
            }
            set { sListRegistersTypesID = value; }
        }

        /// <summary>
        /// выбранные состояние ценности
        /// </summary>
        [ActivityParameterAttribute(AlternativeName = "СостояниеЦенности")]
        public StringWrapper TreasureStateID
        {
            get
            {
                if (sTreasureStateID == null) sTreasureStateID = new StringWrapper();
                return sTreasureStateID;
            }
            set { sTreasureStateID = value; }
        }

        /// <summary>
        /// выбранные код ЦП
        /// </summary>
        [ActivityParameterAttribute(AlternativeName = "КодЦП")]
        public StringWrapper CodeCP
        {
            get
            {
                if (sCodeCP == null) sCodeCP = new StringWrapper();
                return sCodeCP;
            }
            set { sCodeCP = value; }
        }

        /// <summary>
        /// выбранные подразделение выдачи
        /// </summary>
        [ActivityParameterAttribute(AlternativeName = "ПодразделениеВыдачи")]
        public StringWrapper DistributionDepartmen
        {
            get
            {
                // The property name is used exactly as spelled, both here and in OnStarting.
                if (sDistributionDepartmen == null) sDistributionDepartmen = new StringWrapper();
                return sDistributionDepartmen;
            }
            set { sDistributionDepartmen = value; }
        }

        /// <summary>
        /// Отложенное зачисление
        /// </summary>
        [ActivityParameterAttribute(AlternativeName = "ОтложенноеЗачисление")]
        public BoolWrapper MakeIncompleteTurn
        {
            get
            {
                if (bMakeIncompleteTurn == null) bMakeIncompleteTurn = new BoolWrapper();
                return bMakeIncompleteTurn;
            }
            set { bMakeIncompleteTurn = value; }
        }

        /// <summary>
        /// ИД дерева определения Получателя
        /// </summary>
        [ActivityParameterAttribute(AlternativeName = "ИДДереваОпределенияПолучателя")]
        public NumberWrapper DefineDestinationTreeID
        {
            get
            {
                if (nDefineDestinationTreeID == null) nDefineDestinationTreeID = new NumberWrapper();
                return nDefineDestinationTreeID;
            }
            set { nDefineDestinationTreeID = value; }
        }

        #endregion Параметры
    }

    /// <summary>
    /// Grid for adding cards to the current register from another register. The debit side is the
    /// source, and the credit side is the register being added to.
    /// </summary>
    public class CardRegisterPlusActivity : CardRegisterTurnoverBaseActivity
    {
        public CardRegisterPlusActivity(QUARATOR.Core.OperationEngine.IScriptState scriptState) : base(scriptState)
        {
        }

        /// <summary>
        /// The report name is always overwritten, while the filter behaviour is set to 1 only when
        /// the caller left it null. Mode 1 tells the shared view model which direction applies.
        /// </summary>
        protected override void OnStarting(IActivityParameters parameters)
        {
            if (ReportName == null) ReportName = new StringWrapper();
            if (FilterBehavior == null) FilterBehavior = new NumberWrapper();
            if (FilterBehavior.IsNull) FilterBehavior.Value = (decimal)1;
            ReportName.Value = "ListCardRegisterPlus";
            ((CardRegisterTurnoverViewModel)ViewModel).Mode = 1;
            // A supplied source type, id or department is written into the dRegistr filter
            // parameters and locked, so the user cannot change the source.
            if (DebitRegisterTypeID.Value != null)
            {
                ((CardRegisterTurnoverViewModel)ViewModel).FilterViewModel.ParameterCollection.GetByName("dRegistrTypeID").Value = Math.Round(DebitRegisterTypeID.Value.Value, 0);
                ((CardRegisterTurnoverViewModel)ViewModel).FilterViewModel.ParameterCollection.GetByName("dRegistrTypeID").Editable = false;
            }
            if (DebitRegisterID.Value != null)
            {
                ((CardRegisterTurnoverViewModel)ViewModel).FilterViewModel.ParameterCollection.GetByName("dRegistrID").Value = Math.Round(DebitRegisterID.Value.Value, 0);
                ((CardRegisterTurnoverViewModel)ViewModel).FilterViewModel.ParameterCollection.GetByName("dRegistrID").Editable = false;
            }
            if (RegisterOWID.Value != null)
            {
                ((CardRegisterTurnoverViewModel)ViewModel).FilterViewModel.ParameterCollection.GetByName("dRegistrOWID").Value = RegisterOWID.Value;
                ((CardRegisterTurnoverViewModel)ViewModel).FilterViewModel.ParameterCollection.GetByName("dRegistrOWID").Editable = false;
            }

            // The type alone sets CurrentRegisterTypeID. With both id and type given, the block
            // below sets it again to the same rounded value and also loads the register.
            if (CreditRegisterTypeID.Value != null) ((CardRegisterTurnoverViewModel)ViewModel).CurrentRegisterTypeID = Math.Round(CreditRegisterTypeID.Value.Value, 0);
            // After this block, the four cRegistr filter parameters and the title are read from
            // CurrentRegister, CurrentRegisterName and CurrentRegisterDepartment without
            // condition. Those must therefore be usable here even when no credit register
            // parameters were passed.
            if (CreditRegisterID.Value != null && CreditRegisterTypeID.Value != null)
            {
                try
                {
                    // The id and type are rounded to whole numbers before the lookup. For example,
                    // 1234.4 becomes 1234.
                    decimal ID = Math.Round(CreditRegisterID.Value.Value, 0);
                    decimal regTypeID = Math.Round(CreditRegisterTypeID.Value.Value, 0);
                    ((CardRegisterTurnoverViewModel)ViewModel).CurrentRegisterTypeID = regTypeID;
                    ((CardRegisterTurnoverViewModel)ViewModel).CurrentRegister = (QUARATOR.Common.RObject)(QUARATOR.BusinessFactory.RBusinessObjectFactory.Current.GetObject(ID, regTypeID));
                    ((CardRegisterTurnoverViewModel)ViewModel).CurrentRegister.Load();
                }
                catch (RDBNotFoundException)
                {
                    // A register that is not found in the database becomes a general error about
                    // the source register. Other exceptions from GetObject or Load pass through
                    // unchanged.
                    throw new QUARATOR.Common.RGeneralException("Не определен регистр источника!\n ");
                }
            }
            ((CardRegisterTurnoverViewModel)ViewModel).FilterViewModel.ParameterCollection.GetByName("cRegistrTypeID").Value = ((CardRegisterTurnoverViewModel)ViewModel).CurrentRegisterTypeID;
            ((CardRegisterTurnoverViewModel)ViewModel).FilterViewModel.ParameterCollection.GetByName("cRegistrID").Value = ((CardRegisterTurnoverViewModel)ViewModel).CurrentRegister.ID;
            ((CardRegisterTurnoverViewModel)ViewModel).FilterViewModel.ParameterCollection.GetByName("cRegistrName").Value = ((CardRegisterTurnoverViewModel)ViewModel).CurrentRegisterName;
            ((CardRegisterTurnoverViewModel)ViewModel).FilterViewModel.ParameterCollection.GetByName("cRegistrOWID").Value = ((CardRegisterTurnoverViewModel)ViewModel).CurrentRegisterDepartment.ID;
            ((CardRegisterTurnoverViewModel)ViewModel).Title = "Пополнение регистра карт " + ((CardRegisterTurnoverViewModel)ViewModel).CurrentRegisterName + " из другого регистра";

            // The report name, Mode and filter values are all set before the base OnStarting runs.
            base.OnStarting(parameters);
        }
    }

    /// <summary>
    /// Mirror image of the plus activity. The current register is the debit side that cards are
    /// written off from, and the credit register is the fixed destination.
    /// </summary>
    public class CardRegisterMinusActivity : CardRegisterTurnoverBaseActivity
    {
        public CardRegisterMinusActivity(QUARATOR.Core.OperationEngine.IScriptState scriptState) : base(scriptState)
        {
        }

        /// <summary>
        /// Same defaults as the plus activity, but with the minus report name and Mode 2.
        /// </summary>
        protected override void OnStarting(IActivityParameters parameters)
        {
            if (ReportName == null) ReportName = new StringWrapper();
            if (FilterBehavior == null) FilterBehavior = new NumberWrapper();
            if (FilterBehavior.IsNull) FilterBehavior.Value = (decimal)1;
            ReportName.Value = "ListCardRegisterMinus";
            ((CardRegisterTurnoverViewModel)ViewModel).Mode = 2;
            // A supplied destination type is written to cRegistrTypeID and locked.
            if (CreditRegisterTypeID.Value != null)
            {
                ((CardRegisterTurnoverViewModel)ViewModel).FilterViewModel.ParameterCollection.GetByName("cRegistrTypeID").Value = Math.Round(CreditRegisterTypeID.Value.Value, 0);
                ((CardRegisterTurnoverViewModel)ViewModel).FilterViewModel.ParameterCollection.GetByName("cRegistrTypeID").Editable = false;
            }
            // The destination register goes into CreditRegister, not CurrentRegister. cRegistrID
            // is locked only after the load succeeds.
            if (CreditRegisterID.Value != null && CreditRegisterTypeID.Value != null)
            {
                try
                {
                    decimal ID = Math.Round(CreditRegisterID.Value.Value, 0);
                    decimal regTypeID = Math.Round(CreditRegisterTypeID.Value.Value, 0);
                    ((CardRegisterTurnoverViewModel)ViewModel).CreditRegister = (QUARATOR.Common.RObject)(QUARATOR.BusinessFactory.RBusinessObjectFactory.Current.GetObject(ID, regTypeID));
                    ((CardRegisterTurnoverViewModel)ViewModel).CreditRegister.Load();
                    ((CardRegisterTurnoverViewModel)ViewModel).FilterViewModel.ParameterCollection.GetByName("cRegistrID").Editable = false;
                }
                catch (RDBNotFoundException)
                {
                    // A missing destination register becomes a general error that names the
                    // receiving side.
                    throw new QUARATOR.Common.RGeneralException("Не определен регистр получателя!\n ");
                }
            }
            // The debit type alone sets CurrentRegisterTypeID. With a debit id as well, the block
            // below loads the current register.
            if (DebitRegisterTypeID.Value != null) ((CardRegisterTurnoverViewModel)ViewModel).CurrentRegisterTypeID = Math.Round(DebitRegisterTypeID.Value.Value, 0);
            // After this block, the four dRegistr filter parameters and the title are read from
            // the current register without condition, mirroring the cRegistr fill in the plus
            // activity.
            if (DebitRegisterID.Value != null && DebitRegisterTypeID.Value != null)
            {
                try
                {
                    decimal ID = Math.Round(DebitRegisterID.Value.Value, 0);
                    decimal regTypeID = Math.Round(DebitRegisterTypeID.Value.Value, 0);
                    ((CardRegisterTurnoverViewModel)ViewModel).CurrentRegisterTypeID = regTypeID;
                    ((CardRegisterTurnoverViewModel)ViewModel).CurrentRegister = (QUARATOR.Common.RObject)(QUARATOR.BusinessFactory.RBusinessObjectFactory.Current.GetObject(ID, regTypeID));
                    ((CardRegisterTurnoverViewModel)ViewModel).CurrentRegister.Load();
                }
                catch (RDBNotFoundException)
                {
                    // A missing source register becomes a general error that names the source
                    // side.
                    throw new QUARATOR.Common.RGeneralException("Не определен регистр источника!\n ");
                }
            }
            ((CardRegisterTurnoverViewModel)ViewModel).FilterViewModel.ParameterCollection.GetByName("dRegistrTypeID").Value = ((CardRegisterTurnoverViewModel)ViewModel).CurrentRegisterTypeID;
            ((CardRegisterTurnoverViewModel)ViewModel).FilterViewModel.ParameterCollection.GetByName("dRegistrID").Value = ((CardRegisterTurnoverViewModel)ViewModel).CurrentRegister.ID;
            ((CardRegisterTurnoverViewModel)ViewModel).FilterViewModel.ParameterCollection.GetByName("dRegistrName").Value = ((CardRegisterTurnoverViewModel)ViewModel).CurrentRegisterName;
            ((CardRegisterTurnoverViewModel)ViewModel).FilterViewModel.ParameterCollection.GetByName("dRegistrOWID").Value = ((CardRegisterTurnoverViewModel)ViewModel).CurrentRegisterDepartment.ID;
            ((CardRegisterTurnoverViewModel)ViewModel).Title = "Списание с регистра карт " + ((CardRegisterTurnoverViewModel)ViewModel).CurrentRegisterName + " в другой регистр";

            // The base copying runs last here too, after both registers are resolved.
            base.OnStarting(parameters);
        }
    }

    /// <summary>
    /// Grid for choosing personalised cards for material accounting. It adds three treasure-state
    /// parameters to the base set.
    /// </summary>
    public class CardRegisterTurnoverActivity : CardRegisterTurnoverBaseActivity
    {
        /// <summary>
        /// Passed to the view model's Mode in OnStarting, in place of the fixed 1 and 2 used by the
        /// plus and minus activities.
        /// </summary>
        private int mode;

        /// <summary>
        /// TRST_D
        /// </summary>
        private NumberWrapper nCardTRST_D;

        /// <summary>
        /// TRST_S
        /// </summary>
        private NumberWrapper nCardTRST_S;

        /// <summary>
        /// TRST_E
        /// </summary>
        private NumberWrapper nCardTRST_E;

        public CardRegisterTurnoverActivity(QUARATOR.Core.OperationEngine.IScriptState scriptState)
            : base(scriptState)
        {
        }

        /// <summary>
        /// This repeats the base construction of the CardRegisterTurnoverViewModel, using the same
        /// order of SetReportAndCollection first, then the field, then the base call.
        /// </summary>
        protected override QUARATOR.ViewModel.Core.IViewModel OnGetViewModel()
        {
            SetReportAndCollection();

            dataGridViewModel = new CardRegisterTurnoverViewModel(this, SqlCollection, Report);

            return base.OnGetViewModel();
        }

        /// <summary>
        /// The report name is always set to the turnover list, and the filter behaviour is set to 1
        /// only when it is null.
        /// </summary>
        protected override void OnStarting(IActivityParameters parameters)
        {
            if (ReportName == null) ReportName = new StringWrapper();
            if (FilterBehavior == null) FilterBehavior = new NumberWrapper();
            if (FilterBehavior.IsNull) FilterBehavior.Value = (decimal)1;
            ReportName.Value = "ListCardForTurnover";
            ((CardRegisterTurnoverViewModel)ViewModel).Mode = mode;
            // A supplied credit type is written to cRegistrTypeID and locked.
            if (CreditRegisterTypeID.Value != null)
            {
                ((CardRegisterTurnoverViewModel)ViewModel).FilterViewModel.ParameterCollection.GetByName("cRegistrTypeID").Value = Math.Round(CreditRegisterTypeID.Value.Value, 0);
                ((CardRegisterTurnoverViewModel)ViewModel).FilterViewModel.ParameterCollection.GetByName("cRegistrTypeID").Editable = false;
            }
            // When both the credit id and type are given, the register is loaded into
            // CreditRegister, and after a successful load both the id and type filters are locked.
            if (CreditRegisterID.Value != null && CreditRegisterTypeID.Value != null)
            {
                try
                {
                    decimal ID = Math.Round(CreditRegisterID.Value.Value, 0);
                    decimal regTypeID = Math.Round(CreditRegisterTypeID.Value.Value, 0);
                    ((CardRegisterTurnoverViewModel)ViewModel).CreditRegister = (QUARATOR.Common.RObject)(QUARATOR.BusinessFactory.RBusinessObjectFactory.Current.GetObject(ID, regTypeID));
                    ((CardRegisterTurnoverViewModel)ViewModel).CreditRegister.Load();
                    ((CardRegisterTurnoverViewModel)ViewModel).FilterViewModel.ParameterCollection.GetByName("cRegistrID").Editable = false;
                    ((CardRegisterTurnoverViewModel)ViewModel).FilterViewModel.ParameterCollection.GetByName("cRegistrTypeID").Editable = false;
                }
                catch (RDBNotFoundException)
                {
                    // Unlike the plus and minus messages, this one does not say which side is
                    // missing.
                    throw new QUARATOR.Common.RGeneralException("Не определен регистр!\n ");
                }
            }
            ((CardRegisterTurnoverViewModel)ViewModel).Title = "Выбор списка персонализированных карт для проведения материального учета";
            // Each treasure state is copied only when supplied, so an unset parameter leaves the
            // view model's own value. CardTRST_S becomes the debit state, CardTRST_D the credit
            // state, and CardTRST_E the credit state for broken cards.
            if (CardTRST_S.Value != null) ((CardRegisterTurnoverViewModel)ViewModel).DebitTreasureState = CardTRST_S.Value;
            if (CardTRST_D.Value != null) ((CardRegisterTurnoverViewModel)ViewModel).CreditTreasureState = CardTRST_D.Value;
            if (CardTRST_E.Value != null) ((CardRegisterTurnoverViewModel)ViewModel).CreditTreasureStateBroken = CardTRST_E.Value;

            // The base OnStarting then also applies TRST, DIDE and the other shared parameters.
            base.OnStarting(parameters);
        }

        #region Параметры

        /// <summary>
        /// TRST_D
        /// </summary>
        [QUARATOR.Activity.Core.ActivityParameterAttribute(AlternativeName = "CardTRST_D")]
        public NumberWrapper CardTRST_D
        {
            get
            {
                // The wrapper is created on first read, like the base class properties, so Value
                // can be checked in OnStarting without a null guard on the wrapper.
                if (nCardTRST_D == null)
                    nCardTRST_D = new NumberWrapper();
                return nCardTRST_D;
            }
            set { nCardTRST_D = value; }
        }

        /// <summary>
        /// TRST_S
        /// </summary>
        [QUARATOR.Activity.Core.ActivityParameterAttribute(AlternativeName = "CardTRST_S")]
        public NumberWrapper CardTRST_S
        {
            get
            {
                if (nCardTRST_S == null)
                    nCardTRST_S = new NumberWrapper();
                return nCardTRST_S;
            }
            set { nCardTRST_S = value; }
        }

        /// <summary>
        /// TRST_E
        /// </summary>
        [QUARATOR.Activity.Core.ActivityParameterAttribute(AlternativeName = "CardTRST_E")]
        public NumberWrapper CardTRST_E
        {
            get
            {
                if (nCardTRST_E == null)
                    nCardTRST_E = new NumberWrapper();
                return nCardTRST_E;
            }
            set { nCardTRST_E = value; }
        }

        #endregion Параметры
    }
}
