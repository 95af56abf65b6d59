using QUARATOR.Activity.Core;
using QUARATOR.Business.BankTopology;
using QUARATOR.Business.Money;
using QUARATOR.Business.Payment;
using QUARATOR.BusinessFactory;
using QUARATOR.Collection;
using QUARATOR.Common;
using QUARATOR.Payment.DALDAVEL.Applications.Activities;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.Payment.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// View model of the phase that creates a remittance through the union provider: the remittance
    /// of the operation takes the step's currency, amount and the provider's payout point, and is
    /// saved on OK
    /// </summary>
    public class UnionProviderRemittanceCreatorViewModel : RBaseEditablePhaseViewModel
    {
        public UnionProviderRemittanceCreatorViewModel(IActivity activity)
            : base(activity)
        {
            UseStandardUserConfirmFramework = true;
            // Any RGeneralException while loading is shown, copied into the script state and ends
            // the step, as the universal remittance creator does.
            try
            {
                UnionProviderRemittanceCreatorActivity creatorActivity = (UnionProviderRemittanceCreatorActivity)activity;
                if (ScriptState.OperationDocuments.Count != 1)
                {
                    throw new RGeneralException("Количество операционных документов по операции не равно одному");
                }
                Remittance = RBusinessObjectFactory.Current.GetObject(ScriptState.OperationDocuments[0].PrimaryObjectID,
                    ScriptState.OperationDocuments[0].PrimaryObjectTypeID) as RBaseOnlineRemittance;
                Remittance.Load();

                Provider = RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.ExternalSystems).FindByID(creatorActivity.ProviderSystemName.Value);
                ICurrency currency = RCurrencyCollection.CurrencyServicingCollection.Find(creatorActivity.RemittanceCurrency.Value.Value);
                Remittance.Sum = new RSum(currency) { Amount = creatorActivity.RemittanceAmount.Value };
                Remittance.SupposedDischargePointOfService = RPointOfService.GetPointOfService(creatorActivity.PointOfServiceCode.Value, Provider);
            }
            catch (RGeneralException error)
            {
                ShowErrors(error.ErrorCollection);
                ScriptState.ErrorCollection.AddRange(error.ErrorCollection);
                Activity.Terminate();
            }
        }

        /// <summary>
        /// Провайдер, названный шагом
        /// </summary>
        public RStandardCollectionItem Provider { get; private set; }

        /// <summary>
        /// Перевод операции
        /// </summary>
        public RBaseOnlineRemittance Remittance { get; private set; }

        protected override void VirtOnSave(IRSaveProvider provider, object commandParam)
        {
            Remittance.Save(provider);
            base.VirtOnSave(provider, commandParam);
        }
    }
}
