/*
 * Shows a currency transaction directory record picked by its code and lets the user choose one
 * through a selection operation. Typed text goes through the VOPC setter, which looks the code up
 * in the shared directory and stores the match in the VOPCCode dependency property. That
 * property's change callback refreshes the cached text and notifies the VOPC, VOPCDesc and
 * IsBadVOPC bindings. The find command starts an operation-engine activity with the current text
 * and marks the parent form disabled. When the activity ends, the returned id is mapped back to a
 * code and fed into the same setter on the UI thread.
 */
namespace QUARATOR.Payment.DALDAVEL.Presentation
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using QUARATOR.Activity.Core;
    using QUARATOR.Business.BankOperation;
    using QUARATOR.Business.PaymentDirectories;
    using QUARATOR.Business.TypeManager;
    using QUARATOR.Core;
    using QUARATOR.Interfaces;
    using QUARATOR.Unity.Core;
    using QUARATOR.View.Core;
    using QUARATOR.Activity.OperationEngine;
    using QUARATOR.Common;
    using System.Windows.Markup;
    using System.Windows.Threading;

    /// <summary>
    /// Контрол для показа ВОПЦ
    /// </summary>
    public partial class VOPCSelectorView : RObservableContentControl
    {
        public VOPCSelectorView()
        {
            this.InitializeComponent();
        }

        #region Methods

        protected override void OnInitialized(EventArgs e)
        {
            // A tooltip lives in its own popup tree and does not inherit the control's
            // DataContext, so it is pointed at this control explicitly so its bindings can reach
            // VOPC and VOPCDesc.
            toolTip.DataContext = this;
            base.OnInitialized(e);
        }

        #region props
        /// <summary>
        /// Every change runs VOPCCodePropertyUpdated, which keeps the cached text sVOPC in step
        /// whether the record comes from a binding or from the VOPC setter.
        /// </summary>
        public static readonly DependencyProperty VOPCCodeProperty = DependencyProperty.Register("VOPCCode", 
          typeof(RCurrencyTransactionDirectoryRecord), 
          typeof(VOPCSelectorView), 
          new PropertyMetadata(VOPCCodePropertyUpdated));



        public RCurrencyTransactionDirectoryRecord VOPCCode
        {
            get { return (RCurrencyTransactionDirectoryRecord)GetValue(VOPCCodeProperty); }
            set { SetValue(VOPCCodeProperty, value); }
        }

        public static readonly DependencyProperty IsReadOnlyProperty = DependencyProperty.Register("IsReadOnly",
          typeof(bool),
          typeof(VOPCSelectorView));

        public bool IsReadOnly
        {
            get { return (bool)GetValue(IsReadOnlyProperty); }
            set { SetValue(IsReadOnlyProperty, value); }
        }

        /// <summary>
        /// Set to true while the selection activity runs, and back to false when it terminates,
        /// whatever its result.
        /// </summary>
        public static readonly DependencyProperty IsParentFormDisableProperty = DependencyProperty.Register("IsParentFormDisable",
          typeof(bool),
          typeof(VOPCSelectorView));

        public bool IsParentFormDisable
        {
            get { return (bool)GetValue(IsParentFormDisableProperty); }
            set { SetValue(IsParentFormDisableProperty, value); }
        }

        public static readonly DependencyProperty TextBlockStyleProperty = DependencyProperty.Register("TextBlockStyle",
          typeof(Style),
          typeof(VOPCSelectorView));

        public Style TextBlockStyle
        {
            get { return (Style)GetValue(TextBlockStyleProperty); }
            set { SetValue(TextBlockStyleProperty, value); }
        }

        /// <summary>
        /// Null means not yet read, so the getter fills it from VOPCCode on first access.
        /// </summary>
        private string sVOPC;
        public string VOPC
        {
            get
            {
                if (sVOPC == null)
                    sVOPC = VOPCCode != null ? VOPCCode.Code : string.Empty;

                return sVOPC;
            }
            set
            {
                sVOPC = value;

                if (string.IsNullOrEmpty(sVOPC))
                {
                    // Clearing the record fires the change callback, which empties the text; the
                    // next line covers the case where the record was already null and no callback
                    // runs.
                    VOPCCode = null;
                    sVOPC = string.Empty;
                }
                else
                {
                    // A changed record fires the callback, which overwrites sVOPC with the match's
                    // Code or with empty text. With no match, the typed value is restored so it
                    // stays visible and IsBadVOPC becomes true. For example, "X1" with no record
                    // leaves VOPC "X1" and VOPCDesc empty.
                    VOPCCode = RCurrencyTransactionDirectoryCollectionPull.GetDirectory.Find(sVOPC);
                    if (VOPCCode == null)
                        sVOPC = value;
                }
                // Raised here too because the callback does not run when the record is unchanged,
                // such as a second unmatched entry while VOPCCode stays null.
                RaisePropertyChanged("VOPC");
                RaisePropertyChanged("VOPCDesc");
                RaisePropertyChanged("IsBadVOPC");
            }
        }
        public string VOPCDesc
        {
            get
            {
                if (VOPCCode == null)
                    return string.Empty;

                return VOPCCode.Name;
            }
        }

        public bool IsBadVOPC
        {
            get
            {
                // Empty text with no record counts as valid; only text without a matching record
                // is bad.
                return VOPCCode == null && !string.IsNullOrEmpty(VOPC);
            }
        }

        #endregion

        #region commands

        public System.Windows.Input.ICommand FindVOPCCommand
        {
            get
            {
                // Each read builds a new command that wraps FindVOPC.
                return new RDelegateCommand(() => FindVOPC());
            }
        }

        private void FindVOPC()
        {
            // The operation receives the current text under vopc_id, together with a second flag
            // parameter set to true.
            RNamedNullableValueListBase vParams = new RNamedNullableValueList();
            RNamedNullableValue value = new RNamedNullableValue("vopc_id", new StringWrapper(VOPC));
            vParams.Add(value);

            value = new RNamedNullableValue("ВыбиратьОбъект", new BoolWrapper(true));
            vParams.Add(value);

            ITypicalOperation vCurrencyTransactionDirectory;
            vCurrencyTransactionDirectory = RTypicalOperation.GetOperation(TypicalOperationSystemName.CurrencyTransactionDirectory_Sel);
            // Kept in the field so the termination handler can detach from it.
            activity = ServiceLocator.Instance.Resolve<IOperationEngineActivity>();
            activity.Terminated += new TerminateEventHandler(FindVOPCActivity_Terminated);
            // Set before Start, so an activity that terminates at once still ends with the form
            // re-enabled.
            IsParentFormDisable = true;
            activity.Start(vCurrencyTransactionDirectory, vParams);
        }

        private void FindVOPCActivity_Terminated(IActivity sender)
        {
            // Detached at once, so this subscription fires for this run only.
            this.activity.Terminated -= FindVOPCActivity_Terminated;
            try
            {
                if (sender.Result.Status == ActivityResultStatus.Success)
                {
                    // The result's Value is converted to a decimal id; an id of zero leaves the
                    // current code unchanged.
                    decimal vopc = Convert.ToDecimal(((IBankOperationResult)sender.Result.ResultObject).Value);
                    if (vopc != 0)
                    {
                        SetSelectedVOPC(vopc);
                    }
                }
            }
            finally
            {
                // Placed in finally, so the form is re-enabled even on failure or a conversion
                // error.
                EnableParentForm();
            }
        }


        public delegate void VoidHandler();
        private void EnableParentForm()
        {
            // The activity may terminate off the UI thread; Dispatcher.Invoke then runs the change
            // there and blocks until it is done.
            if (this.CheckAccess())
            {
                this.IsParentFormDisable = false;
            }
            else
            {
                VoidHandler vEnableParentForm_ = new VoidHandler(EnableParentForm_);
                this.Dispatcher.Invoke(DispatcherPriority.Normal, vEnableParentForm_);
            }
        }

        private void EnableParentForm_()
        {
            this.IsParentFormDisable = false;
        }

        private void SetSelectedVOPC(decimal vopc)
        {
            if (this.CheckAccess())
            {
                // The id is mapped to a code and passed through the VOPC setter, so the record is
                // looked up again and all three derived properties are notified.
                this.VOPC = RCurrencyTransactionDirectoryRecord.GetCodeByID(vopc);
            }
            else
            {
                SetSelectedObjectHandler vSetSelectedAccount_ = new SetSelectedObjectHandler(SetSelectedVOPC);
                // Re-enters this method on the UI thread with the same id, where CheckAccess then
                // succeeds.
                this.Dispatcher.Invoke(DispatcherPriority.Normal, vSetSelectedAccount_, vopc);
            }
        }
        public delegate void SetSelectedObjectHandler(decimal vopc);

        #endregion

        private static void VOPCCodePropertyUpdated(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var vThis = d as VOPCSelectorView;
            if (vThis != null)
            {
                // Rebuilds the text from the new record, which replaces any unmatched text.
                vThis.sVOPC = vThis.VOPCCode != null ? vThis.VOPCCode.Code : string.Empty;

                vThis.RaisePropertyChanged("VOPC");
                vThis.RaisePropertyChanged("VOPCDesc");
                vThis.RaisePropertyChanged("IsBadVOPC");
            }
        }

        /// <summary>
        /// Holds the most recently started selection activity; FindVOPC writes it and the
        /// termination handler reads it.
        /// </summary>
        private IOperationEngineActivity activity;

        #endregion
    }
}
