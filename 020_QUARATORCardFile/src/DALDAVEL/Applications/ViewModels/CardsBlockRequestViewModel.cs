/*
 * Saves the card documents of a blocking-on-request operation and runs the operation on them
 * inside one transaction. Errors are shown to the user rather than thrown. Each document confirmed
 * on its own is validated on the UI thread.
 */
using System;
using System.Windows;
using System.Windows.Threading;
using QUARATOR.Activity.Core;
using QUARATOR.Business.Card;
using QUARATOR.Card.Model.Implementation;
using QUARATOR.Common;
using QUARATOR.Core;

namespace QUARATOR.CardFile.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// Model of the blocking of cards on request: the card documents of the operation are saved and the operation run over them in one transaction
    /// </summary>
    public class CardsBlockRequestViewModel : BaseMultiEditCardGroupOperationViewModel
    {
        public CardsBlockRequestViewModel(IActivity activity)
            : base(activity)
        {
        }

        /// <summary>
        /// Both hooks do nothing for this operation.
        /// </summary>
        protected override void OnStarting()
        {
        }

        protected override void OnSelectedDocument()
        {
        }

        protected override bool SaveDocuments()
        {
            bool ret = false;
            using (IRSaveProvider saveProvider = REnvironment.Current.SaveProviderPool.GetProvider())
            {
                try
                {
                    // Save and ExecuteOperation run inside the same transaction, so a failure in
                    // either one undoes both. ret becomes true only after Commit has run.
                    saveProvider.BeginTransaction(ScriptState);
                    Documents.Save(saveProvider);
                    Documents.ExecuteOperation(saveProvider, ScriptState, RNeedValidCardForTreeModes.Validate);
                    saveProvider.Commit();
                    ret = true;
                }
                catch (RGeneralException genex)
                {
                    // Rollback is called only while a transaction is active, for example not when
                    // BeginTransaction itself failed.
                    if (saveProvider.IsTransactionActive)
                    {
                        saveProvider.Rollback();
                    }
                    // An RGeneralException is shown through its error collection.
                    ShowErrors(genex.ErrorCollection);
                }
                catch (Exception ex)
                {
                    if (saveProvider.IsTransactionActive)
                    {
                        saveProvider.Rollback();
                    }
                    // Any other exception is shown as it is. In both catch paths the method
                    // returns false, and the using block disposes the provider.
                    ShowErrors(ex);
                }
            }
            return ret;
        }

        protected override void GroupModeOkSingle(RBaseCardSourceDoc doc)
        {
            // Invoke runs the block on the application dispatcher and waits for it to finish.
            // Validate and FixChangeProperty therefore have completed on the UI thread before this
            // method returns.
            System.Windows.Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
            () =>
            {
                doc.Validate();
                FixChangeProperty(doc);
            }
            ));
        }
    }
}
