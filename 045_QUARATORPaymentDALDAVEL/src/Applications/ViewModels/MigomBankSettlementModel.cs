/*
 * Lists agreement pairs for an account group name ID and, on OK, creates settlement source
 * documents for every marked pair. The constructor requires a positive AccountGroupNameID from the
 * activity; otherwise the error goes to the script state and the activity ends. Agrees loads the
 * collection on first read, and SettlementBankAgreeView wraps that same collection for the UI. OK
 * asks for confirmation through the message-box service resolved in OnInitialize, then
 * CreateSourceDoc runs one service over all marked rows in a single transaction. Closing instead
 * records a USER_CANCEL error.
 */
using System;
using System.Collections.Generic;
using QUARATOR.Activity.Core;
using QUARATOR.Business.Contractual;
using QUARATOR.Collection;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Payment.DALDAVEL.Applications.Activities;
using QUARATOR.View.Core;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.Payment.DALDAVEL.Applications.ViewModels
{
    class MigomBankSettlementModel : RBaseEditablePhaseViewModel
    {
        decimal? accountGroupNameID = null;
        private MigomBankAgreeSettlementCollection agrees;
        private RListCollectionView agreesView;
        private IMessageBoxService messageboxService;

        public MigomBankSettlementModel(IActivity activity) : base(activity)
        {
            try
            {
                this.accountGroupNameID = ((MigomBankSettlementActivity)base.Activity).AccountGroupNameID.Value.Value;

                // A null or non-positive ID, such as 0, is rejected here before any agreements are
                // loaded.
                if (this.accountGroupNameID == null || this.accountGroupNameID <= 0)
                {
                    throw new RGeneralException("Не задан параметр 'ГрупповоеИмяСчета'");
                }
            }
            catch (RGeneralException exc)
            {
                base.ScriptState.ErrorCollection.AddRange(exc.ErrorCollection);
                base.Activity.Terminate();
            }
        }

        public MigomBankAgreeSettlementCollection Agrees
        {
            get
            {
                if (this.agrees == null)
                {
                    this.agrees = new MigomBankAgreeSettlementCollection();
                    // AccountGroupNameID is assigned before Load is called, and the collection is
                    // created and loaded only once.
                    agrees.AccountGroupNameID = this.accountGroupNameID;
                    this.agrees.Load();
                }
                return this.agrees;
            }
        }

        public RListCollectionView SettlementBankAgreeView
        {
            get
            {
                // The view wraps the same collection instance, so marks changed through the view
                // are the ones CreateSourceDoc reads.
                if (this.agreesView == null && this.Agrees != null)
                {
                    this.agreesView = new RListCollectionView(this.Agrees);
                }
                return this.agreesView;
            }
        }

        protected override bool OnCanOkCommand()
        {
            // Reads the field directly, so OK stays disabled until Agrees has been read. OK is
            // enabled only while at least one pair is marked.
            if (this.agrees == null)
            {
                return false;
            }
            foreach (MigomBankAgreeSettlement agree in this.agrees)
            {
                if (agree.MarkToSettlement)
                {
                    return true;
                }
            }
            return false;
        }

        protected override void OnInitialize()
        {
            base.OnInitialize();

            try
            {
                this.messageboxService = QUARATOR.Unity.Core.ServiceLocator.Instance.Resolve<IMessageBoxService>();
            }
            catch (QUARATOR.Unity.Core.ResolutionFailedException exc)
            {
                base.ScriptState.AddError("U0001", exc.RequestedTypeName);
                base.Activity.Terminate();
            }
        }

        protected override void OnOkCommand()
        {
            bool isSayved = false;
            if (this.messageboxService.Show("Произвести взаиморасчеты между расчетными агентами по выбранным валютам?", "Внимание", MessageBoxServiceButton.YesNo, MessageBoxServiceImage.Question) == MessageBoxServiceResult.Yes)
            {
                isSayved = CreateSourceDoc();
            }

            if (isSayved)
            {
                base.OnOkCommand();
            }
        }

        protected override void OnCloseCommand()
        {
            // Closing without OK adds a USER_CANCEL error with empty text before the base close
            // command runs.
            base.ScriptState.AddError("USER_CANCEL", "");
            base.OnCloseCommand();
        }

        private bool CreateSourceDoc()
        {
            bool returnValue = false;
            // One service instance, keyed by the current operation and phase IDs, is reused for
            // every marked row. Its agreement and date properties are overwritten before each
            // Execute.
            RMigomBankAgreeSettlementCreateSourceDocService service = new RMigomBankAgreeSettlementCreateSourceDocService(this.ScriptState.OPID, this.ScriptState.PHID);

            using (IRSaveProvider saver = REnvironment.Current.SaveProviderPool.GetProvider())
            {
                try
                {
                    saver.BeginTransaction(ScriptState);

                    foreach (MigomBankAgreeSettlement agrSettlement in this.Agrees)
                    {
                        if (agrSettlement.MarkToSettlement)
                        {
                            service.FirstAgree = agrSettlement.FirstAgree;
                            service.SecondAgree = agrSettlement.SecondAgree;
                            service.DateFrom = agrSettlement.PreviousSettlementDate;
                            service.DateTo = agrSettlement.NextSettlementDate;

                            // All executions share one transaction. For example, with three marked
                            // rows and a failure on the second, the first row's work is rolled
                            // back as well.
                            service.Execute(saver);
                        }
                    }

                    saver.Commit();
                    // Only a commit makes OnOkCommand complete the phase. On a failure the form
                    // stays open with the errors shown.
                    returnValue = true;
                }
                catch (RGeneralException exc)
                {
                    if (saver.IsTransactionActive) saver.Rollback();

                    REnvironment.Current.ValidateResultForm.ShowErrors(exc.ErrorCollection);
                }
                catch (Exception exc)
                {
                    if (saver.IsTransactionActive) saver.Rollback();

                    REnvironment.Current.ValidateResultForm.ShowErrors(new RGeneralException(exc.ToString()).ErrorCollection);
                }
            }

            return returnValue;
        }
    }
}
