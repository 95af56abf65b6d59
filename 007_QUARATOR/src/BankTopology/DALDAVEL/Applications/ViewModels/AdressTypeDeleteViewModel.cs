/*
 * Deletes the address type chosen by the current operation, after checking how many participants
 * use it. DeleteAdressTypeProcess takes the object ID from the first operation document and loads
 * the address type. It runs RAdressTypeUsedCount with that type's owner type and type to get a
 * usage count from the database. The user is warned when the count is above zero and is asked to
 * confirm in every case; the delete then runs in its own transaction. Failures at any step are not
 * rethrown but added to ScriptState.ErrorCollection.
 */
using System;
using System.Linq;
using QUARATOR.Common;
using QUARATOR.Business.ContractorInformation.DALDAVEL.Applications;
using QUARATOR.ViewModel.Core;
using QUARATOR.View.Core;
using QUARATOR.View.Core.BaseControls;
using QUARATOR.Business.BankDocument;
using QUARATOR.Business.Address.DALDAVEL.Applications.ViewModels;
using QUARATOR.Business.Address;
using QUARATOR.Interface.SQLBuilder;
using QUARATOR.BusinessFactory;
using QUARATOR.Business.BankOperation;
using QUARATOR.Business.BankTopology.DALDAVEL.Applications.Activities;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Business.Address.DALDAVEL.Applications.Activities;
using QUARATOR.Core;

namespace QUARATOR.BankTopology.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// Service adapter for ADRESS.AddressTypeUsedCount. OwnerType and Type are sent as the inputs
    /// p_nMBST and p_nADRT, and after Execute the output p_nCount is read back into Count.
    /// </summary>
    [RServiceName("ADRESS.AddressTypeUsedCount", AutoAddErrorParam = false)]
    public class RAdressTypeUsedCount : RExecServiceAdapter
    {
        private decimal _Count;
        private decimal _OwnerType;
        private decimal _Type;

        public RAdressTypeUsedCount(decimal OwnerType, decimal Type)
		{
            this.OwnerType = OwnerType;
            this.Type = Type;
		}
        [RServiceProperty("p_nCount", OutDbType = DbParameterType.Decimal, Direction = System.Data.ParameterDirection.Output)]
        public decimal Count
        {
            get { return _Count; }
            set { _Count = value; }
        }

        [RServiceProperty("p_nMBST", Direction = System.Data.ParameterDirection.Input)]
        public decimal OwnerType
        {
            get { return _OwnerType; }
            set { _OwnerType = value; }
        }

        [RServiceProperty("p_nADRT", Direction = System.Data.ParameterDirection.Input)]
        public decimal Type
        {
            get { return _Type; }
            set { _Type = value; }
        }
    }


    /// <summary>
    /// Класс модели представления, используемый для удаления типа адреса
    /// </summary>
    public class AdressTypeDeleteViewModel : QUARATOR.ViewModel.Core.RBaseEditablePhaseViewModel
    {
        /// <summary>
        /// Конструктор 
        /// </summary>
        /// <param name="activity">Объект активности, в котором находится модель представления для удаления типа адреса</param>
        public AdressTypeDeleteViewModel(QUARATOR.Activity.Core.IActivity activity)
            : base(activity)
        {
        }

        public void DeleteAdressTypeProcess()
        {
            try
            {
                // An empty document list leads to the RGeneralException in the else branch. The
                // outer catch then records it as an error instead of letting it escape.
                if (ScriptState.OperationDocuments.Count > 0)
                {
                    decimal PrimaryObjectID = ScriptState.OperationDocuments[0].PrimaryObjectID;
                    decimal PrimaryObjectTypeID = ScriptState.OperationDocuments[0].PrimaryObjectTypeID;

                    // Only the ID is set before Load. Load fills OwnerType and Type, which the
                    // usage query below needs.
                    QUARATOR.Business.Address.RAddressType objFilter = RBusinessObjectFactory.Current.CreateObject(typeof(RAddressType)) as QUARATOR.Business.Address.RAddressType;
                    objFilter.ID = PrimaryObjectID;
                    objFilter.Load();

                    RAdressTypeUsedCount oQuery = new RAdressTypeUsedCount(objFilter.OwnerType,objFilter.Type);
                    oQuery.Execute();
                    // With a count of 3, for example, the user first sees a warning naming 3
                    // participants. Answering No stops here; any other answer goes on to the
                    // general confirmation below.
                    if (oQuery.Count > 0)
                    {
                        string sMsg = String.Format("Этот тип адреса используется в {0} участниках. Вы действительно хотите УДАЛИТЬ этот тип адреса?", oQuery.Count);
                        MessageBoxServiceResult answer = ShowMessageWindow(sMsg, "Сообщение", MessageBoxServiceButton.YesNo, MessageBoxServiceImage.Error);
                        if (answer == MessageBoxServiceResult.No)
                            return;
                    }

                    MessageBoxServiceResult vRes = ShowMessageWindow("Вы уверены что хотите УДАЛИТЬ этот тип адреса?", "Удаление типа адреса", MessageBoxServiceButton.YesNo, MessageBoxServiceImage.Question);
                    if (vRes == MessageBoxServiceResult.No)
                        return;
                    // The pooled provider is locked for the whole transaction. Other code that
                    // locks the same provider waits until Commit or Rollback has finished.
                    using (IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider())
                    {
                        lock (provider)
                        {
                            try
                            {
                                provider.BeginTransaction(this.ScriptState);
                                objFilter.Delete(provider);
                                // Errors collected so far, including any left by Delete, are
                                // cleared just before Commit.
                                ScriptState.ErrorCollection.Clear();
                                provider.Commit();
                            }
                            catch (Exception exp)
                            {
                                // Rollback is attempted only while a transaction is still open.
                                // The exception is then kept in the error collection rather than
                                // rethrown, so the caller sees a normal return.
                                if (provider.IsTransactionActive)
                                    provider.Rollback();
                                ScriptState.ErrorCollection.Add(exp);
                            }
                        }
                    }
                }
                else
                    throw new QUARATOR.Common.RGeneralException("Не найден операционный документ");
            }
            catch (Exception exp)
            {
                ScriptState.ErrorCollection.Add(exp);
            }
        }
    }
}
