/*
 * Drives one interface step for a remittance document. It picks and loads a window description,
 * builds the view model, and carries the pay-in currency between the step's parameters and the
 * view model. OnGetView chooses one of four window names from the first operation document's
 * primary object type and the work regime. OnStarting requires exactly one operation document and
 * copies the stored currency into the view model. OnTerminating writes the view model's currency
 * back into PayingInCurrencyID.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using QUARATOR.Core.OperationEngine;
using QUARATOR.Core;
using QUARATOR.Activity.Core;

using QUARATOR.View.Core;
using QUARATOR.ViewModel.Core;

using QUARATOR.Business.Documents;
using QUARATOR.Business.TypeManager;
using QUARATOR.Business.BankOperation;
using QUARATOR.Business.ProviderServices;
using QUARATOR.Business.Money;
using QUARATOR.Business.ProviderServices.Documents;
using QUARATOR.BusinessFactory;
using QUARATOR.Payment.DALDAVEL.Applications.ViewModels;

namespace QUARATOR.Payment.DALDAVEL.Activities
{
    /// <summary>
    /// интерфейсная активность для перевода общего типа MIGOM
    /// </summary>
    internal class RMigomRemittanceActivity : RBasePhaseActivity
    {
        /// <summary>
        /// конструктор активности
        /// </summary>
        public RMigomRemittanceActivity(IScriptState scriptState)
            : base(scriptState)
        {
        }

        /// <summary>
        /// получает представление
        /// </summary>
        protected override IView OnGetView()
        {
            string sWindowName;

            // Only the first operation document is read, so indexing it throws if the list is
            // empty. Types 628 and 200 select the windows without "Incoming" in their names, and
            // any other type selects the Incoming ones. Within each pair, the registration regime
            // picks the Register window and every other regime picks the View window.
            if (ScriptState.OperationDocuments[0].PrimaryObjectTypeID == 628L || ScriptState.OperationDocuments[0].PrimaryObjectTypeID == 200L)
            {
                if (WorkRegimeID.Value.Value == (int)WorkRegime.Registration)
                {
                    sWindowName = "RegisterMigomTransfer";
                }
                else
                {
                    sWindowName = "ViewMigomTransfer";
                }
            }
            else
            {
                if (WorkRegimeID.Value.Value == (int)WorkRegime.Registration)
                {
                    sWindowName = "RegisterMigomIncomingTransfer";
                }
                else
                {
                    sWindowName = "ViewMigomIncomingTransfer";
                }
            }

            // The name is looked up among the script's visual window descriptions, so each of the
            // four names must exist there.
            var oPW = ScriptState.Visual.Windows.Find(sWindowName);
            // If the window is missing the step terminates and no view is returned.
            if (oPW == null)
            {
                ScriptState.AddError("TEXT", "Описание окна этапа с именем " + sWindowName + " не найдено");
                Terminate();
                return null;
            }


            // The window's XAML content must implement IView. Any other content becomes null
            // through `as`, is reported, and ends the step, and that null is returned.
            var oView = oPW.XAMLContent as IView;
            if (oView == null)
            {
                ScriptState.AddError("TEXT", "Окно этапа с именем " + sWindowName + " не может быть преобразовано к интерфейсу IView");
                Terminate();
            }

            return oView;
        }

        /// <summary>
        /// получает модель представления
        /// </summary>
        protected override IViewModel OnGetViewModel()
        {
            // The client identifier comes as text from the bank operation's ClientID parameter. A
            // missing or empty value leaves it null, and non-numeric text makes decimal.Parse
            // throw FormatException.
            IBankOperationParameter oParameter = ScriptState.BankOperation.Parameters.Find("ClientID");
            decimal? dClientID = null;
            if (oParameter != null && !String.IsNullOrEmpty(oParameter.Value))
            {
                dClientID = decimal.Parse(oParameter.Value);
            }
            return new RMigomRemittanceViewModel(this, (int)WorkRegimeID.Value.Value, dClientID);
        }

        /// <summary>
        /// начало выполнения активности, проверяет наличие объекта в ТП, загружает все параметры
        /// </summary>
        /// <param name="activityParameters">параметры активности</param>
        protected override void OnStarting(IActivityParameters activityParameters)
        {
            // Zero documents adds VBS04 and more than one adds OPERDOC004, each with the operation
            // ID, then Terminate is called. The method still goes on to the currency step and
            // base.OnStarting.
            if (ScriptState.OperationDocuments.Count == 0)
            {
                ScriptState.AddError("VBS04", ScriptState.OPID.ToString());
                Terminate();
            }
            else if (ScriptState.OperationDocuments.Count > 1)
            {
                ScriptState.AddError("OPERDOC004", ScriptState.OPID.ToString());
                Terminate();
            }


            // A supplied currency ID is resolved through the business object factory and stored on
            // the view model. ViewModel must already be an RMigomRemittanceViewModel here, or the
            // cast throws. An object that is not an RCurrency is stored as null.
            if (this.PayingInCurrencyID != null && this.PayingInCurrencyID.Value != null)
            {
                ((RMigomRemittanceViewModel)ViewModel).PayingInCurrency = RBusinessObjectFactory.Current.GetObject(Convert.ToDecimal(this.PayingInCurrencyID.Value.Value), typeof(RCurrency)) as RCurrency;
            }

            base.OnStarting(activityParameters);

        }

        /// <summary>
        /// Counterpart of the currency load in OnStarting: the chosen currency's ID goes back into
        /// the step parameter before the base class finishes. If the view model holds no currency,
        /// the parameter keeps its earlier value.
        /// </summary>
        protected override void OnTerminating()
        {
            var oViewModel = (RMigomRemittanceViewModel)ViewModel;

            if (oViewModel.PayingInCurrency != null)
            {
                PayingInCurrencyID.Value = oViewModel.PayingInCurrency.ID;
            }

            base.OnTerminating();
        }

        private NumberWrapper nPayingInCurrencyID;
        /// <summary>
        /// Идентификатор валюты внесения/выдачи
        /// </summary>
        [ActivityParameter(AlternativeName = "ВалютаВнесения")]
        public NumberWrapper PayingInCurrencyID
        {
            get
            {
                return nPayingInCurrencyID;
            }
            set
            {
                nPayingInCurrencyID = value;
            }
        }

        
        private NumberWrapper nWorkRegimeID;

        /// <summary>
        /// идентификатор режима работы (регистрация/просмотр)
        /// </summary>
        [ActivityParameter(AlternativeName = "РежимРаботы")]
        public NumberWrapper WorkRegimeID
        {
            // Fills the backing field only on a read while it is null, based on InspectorModeID. A
            // missing or empty inspector mode gives 1, a value of 0 gives 0, and any other value
            // gives 2; for example, 5 yields 2. Once set, the field is returned unchanged even if
            // InspectorModeID later changes.
            get
            {
                if (nWorkRegimeID == null && (InspectorModeID == null || InspectorModeID.Value == null))
                {
                    nWorkRegimeID = new NumberWrapper(1);
                }
                else if (nWorkRegimeID == null && InspectorModeID.Value == 0)
                {
                    nWorkRegimeID = new NumberWrapper(0);
                }
                else if (nWorkRegimeID == null && InspectorModeID.Value != null)
                {
                    nWorkRegimeID = new NumberWrapper(2);
                }
                return nWorkRegimeID;
            }
            set
            {
                nWorkRegimeID = value;
            }
        }

        #region ПризнакЗапускаВРежимеКонтролера

        /// <summary>
        /// внутренний объект параметра признака запуска в режиме контролера
        /// </summary>
        private NumberWrapper nInspectorModeID;

        /// <summary>
        /// признак запуска в режиме конторлера
        /// </summary>
        [ActivityParameter(AlternativeName = "ПризнакЗапускаВРежимеКонтролера")]
        public NumberWrapper InspectorModeID
        {
            get
            {
                return nInspectorModeID;
            }
            set
            {
                nInspectorModeID = value;
            }
        }

        #endregion
        #region КомиссияКлиентаРассчитываетсяБанком

        /// <summary>
        /// внутренний объект ПризнакКомиссииКлиентаРассчитываетсяБанком
        /// </summary>
        private BoolWrapper objIsProviderFeeCalculating;

        /// <summary>
        /// Raw parameter holder. IsProviderFeeCalculating reads it and supplies the default.
        /// </summary>
        [ActivityParameter(AlternativeName = "КомиссияКлиентаРасчитываетсяБанком")]
        private BoolWrapper IsProviderFeeCalculatingParameter
        {
            get
            {
                return objIsProviderFeeCalculating;
            }
            set
            {
                objIsProviderFeeCalculating = value;
            }
        }
    
        /// <summary>
        /// ПризнакКомиссияКлиентаРассчитываетсяБанком
        /// </summary>
        public bool IsProviderFeeCalculating
        {
            // Returns the stored value only when both the wrapper and its value are present.
            // Otherwise it returns true, so a step configured without this parameter behaves as if
            // the flag were set.
            get
            {
                if (IsProviderFeeCalculatingParameter != null && IsProviderFeeCalculatingParameter.Value != null)
                {
                    return IsProviderFeeCalculatingParameter.Value.Value;
                }
                return true;
            }
        }

        #endregion
    }
}
