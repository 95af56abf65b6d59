/*
 * Backs the phase that finds a remittance by its CNR and then locks it. findRemittance checks that
 * a CNR was entered. It then runs the provider lookup service inside a transaction that is always
 * rolled back, loads the found remittance with its payer and recipient client data, and records
 * which service point answered. lockRemittance needs a CNR and a remittance already loaded by that
 * search. It marks the remittance objects as new, saves them in a committed transaction, and runs
 * OkCommand only if the save succeeds. IsCNRValid is set by both steps so the view can show the
 * state of the entered code.
 */
using System;
using System.Diagnostics;
using System.Windows.Input;

using QUARATOR.Activity.Core;
using QUARATOR.ViewModel.Core;
using QUARATOR.Core;
using QUARATOR.Common;
using QUARATOR.Business;
using QUARATOR.Business.BankTopology;
using QUARATOR.Payment.DALDAVEL.Applications.Activities;
using QUARATOR.Business.Payment;
using QUARATOR.Business.Payment.Service;
using QUARATOR.BusinessFactory;
using QUARATOR.External_System;

namespace QUARATOR.Payment.DALDAVEL.Applications.ViewModels
{
    public class MigomRemittancePaymentFindCNRViewModel : RBaseEditablePhaseViewModel
    {
        private string m_CNR = null;
        private RMigomRemittance m_MigomRemittance = null;
        private Boolean m_isCNRValid = false;
        private Boolean m_isCorrectEnd;
        private decimal m_pointOfServiceId;


        public MigomRemittancePaymentFindCNRViewModel(IActivity activity) : base(activity)
        {
            // Uses -1 when the activity, its PointOfServiceId or that wrapper's Value is null;
            // otherwise it unwraps Value.Value. For example, an activity holding 42 gives 42.
            m_pointOfServiceId = ((MigomRemittancePaymentFindCNRActivity)Activity) == null || ((MigomRemittancePaymentFindCNRActivity)Activity).PointOfServiceId == null || ((MigomRemittancePaymentFindCNRActivity)Activity).PointOfServiceId.Value == null ? -1 : ((MigomRemittancePaymentFindCNRActivity)Activity).PointOfServiceId.Value.Value;
            m_isCorrectEnd = false;
        }


        public String CNR
        {
            get { return m_CNR; }
            set
            {
                m_CNR = value;
                RaisePropertyChanged("CNR");
            }
        }

        public RMigomRemittance MigomRemittance
        {
            get { return m_MigomRemittance; }
            set
            {
                m_MigomRemittance = value;

                RaisePropertyChanged("MigomRemittance");
            }
        }


        public Boolean IsCNRValid
        {
            get { return m_isCNRValid; }
            set
            {
                m_isCNRValid = value;
                RaisePropertyChanged("IsCNRValid");
            }
        }

        /// <summary>
        /// Each read returns a new command that wraps the private method.
        /// </summary>
        public ICommand LockRemittanceCommand
        {
            get
            {
                return new RDelegateCommand(() => lockRemittance());
            }
        }

        public ICommand FindRemittanceCommand
        {
            get
            {
                return new RDelegateCommand(() => findRemittance());
            }
        }

        private void findRemittance()
        {
            Debug.Assert(ScriptState != null);
            Debug.Assert(ScriptState.SEID != null);
            RUser user = (RUser)ScriptState.User;
            RPointOfService provider_item = null;
            RRemittanceFindInProviderByCNRService findService = null;
            // Optimistically reset to true; the checks below set it to false on an empty CNR or on
            // service errors.
            IsCNRValid = true;
            Boolean valid_cnr = true;

            try
            {
                // An empty CNR marks the code invalid and shows the error. valid_cnr then skips
                // the whole search, because the exception is caught here and does not leave the
                // method.
                if (CNR == null || CNR == String.Empty)
                {
                    IsCNRValid = false;
                    valid_cnr = false;
                    throw new RGeneralException("КНП не заполнен");
                }
            }
            catch(RGeneralException ex)
            {
                ShowErrors(ex.ErrorCollection);
            }

            if (valid_cnr)
            {
                // The search runs inside a transaction that is always rolled back in finally, so
                // it never persists changes; the provider goes back to the pool when it ends.
                IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider();
                provider.BeginTransaction(ScriptState);
                try
                {
                    // Looks up the service point for the current department and service 152;
                    // without it the search cannot start, so a null result becomes a shown error.
                    provider_item = RPointOfService.GetPointOfService(ScriptState.Department, new RAnyService(152));
                    if (provider_item == null)
                    {
                        throw new RGeneralException("Объект услуги не был проинициализирован");
                    }
                    // Passes the session's SEID.Value; the asserts above check it only in debug
                    // builds.
                    findService = new RRemittanceFindInProviderByCNRService(provider_item, CNR, ScriptState.SEID.Value, null, ScriptState);
                    findService.Execute(provider);

                    // Validity is taken from the errors the service left in ScriptState, not from
                    // an exception, so a lookup that reports errors still goes on to load the
                    // remittance.
                    if (ScriptState.ErrorCollection.Count > 0)
                    {
                        IsCNRValid = false;
                    }
                    else
                    {
                        IsCNRValid = true;
                    }
                    // Loads the object with the found ID as type 626; the as-cast gives null if
                    // the object has a different type.
                    MigomRemittance = RBusinessObjectFactory.Current.GetObject(findService.RemittanceID, 626) as RMigomRemittance;
                    MigomRemittance.Load();
                    MigomRemittance.ClientSourceDoc.Load();
                    // Each count is overwritten and never used; only the property reads matter,
                    // and they happen while the provider's transaction is still open.
                    Int32 count;
                    count = MigomRemittance.Recipient.Client.IdentDocs.Count;
                    count = MigomRemittance.Recipient.Client.Addresses.Count;
                    count = MigomRemittance.Recipient.Client.ContactInfoCollection.Count;

                    count = MigomRemittance.Payer.Client.IdentDocs.Count;
                    count = MigomRemittance.Payer.Client.Addresses.Count;
                    count = MigomRemittance.Payer.Client.ContactInfoCollection.Count;
                }
                catch (RGeneralException ex)
                {
                    ShowErrors(ex.ErrorCollection);
                }
                finally
                {
                    // Runs even after an error, so a remittance found earlier has its
                    // user-validation flag switched off.
                    if (MigomRemittance != null)
                    {
                        MigomRemittance.NeedUserValidate = false;
                    }
                    // Writes the service point that handled the search back into the activity, so
                    // later steps of the activity can read it.
                    if (provider_item != null)
                    {
                        ((MigomRemittancePaymentFindCNRActivity)Activity).PointOfServiceId.Value = provider_item.ID;
                    }

                    provider.Rollback();
                    provider.Dispose();
                }
            }
        }

        /// <summary>
        /// Must follow a successful findRemittance: without a CNR or a loaded remittance it shows
        /// an error and returns before any save.
        /// </summary>
        private void lockRemittance()
        {
            try
            {
                if (CNR == null || CNR == String.Empty)
                {
                    IsCNRValid = false;
                    throw new RGeneralException("КНП не заполнен");
                }
                else
                {
                    if (MigomRemittance != null)
                    {
                        // Sets the New flag on the remittance, its client source document and that
                        // document's client before Save is called on the remittance.
                        MigomRemittance.New = true;
                        MigomRemittance.ClientSourceDoc.New = true;
                        MigomRemittance.ClientSourceDoc.Client.New = true;
                    }
                    else
                    {
                        throw new RGeneralException("Блокировка перевода невозможна");
                    }
                }
            }
            catch (RGeneralException ex)
            {
                ShowErrors(ex.ErrorCollection);
                return;
            }

            IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider();
            try
            {
                // Unlike the search, this transaction is committed, so the save persists.
                provider.BeginTransaction(ScriptState);
                MigomRemittance.Save(provider);
                provider.Commit();
            }
            catch (Exception ex)
            {
                // Any exception type is caught here; the rollback runs only if the transaction is
                // still active, and the method returns so OkCommand is not run.
                RErrorCollection errorCollection = new RErrorCollection(ex);

                if (provider.IsTransactionActive)
                    provider.Rollback();

                ShowErrors(errorCollection);
                return;
            }
            finally
            {
                provider.Dispose();
            }


            // Reached only after the commit succeeded, so OkCommand runs only after a saved lock.
            m_isCorrectEnd = true;
            if (m_isCorrectEnd)
            {
                OkCommand.Execute(null);
            }
        }


    }
}
