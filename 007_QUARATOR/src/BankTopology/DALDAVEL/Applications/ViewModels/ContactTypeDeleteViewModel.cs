/*
 * Deletes every contact-info type in a collection picked from the first operation document, after
 * asking the user to confirm. When the document's primary object type ID is 1194, the collection
 * is fetched directly by the primary object ID. Otherwise a single contact-info type is loaded by
 * that ID, and the collection is fetched by its owner type. One save provider sums a per-type
 * usage count from a service call, and a second provider runs all the deletes in one transaction.
 * Failures at any stage are added to ScriptState.ErrorCollection instead of being thrown.
 */
using System;
using System.Windows;

using QUARATOR.Activity.Core;
using QUARATOR.Business.Address;
using QUARATOR.Business.Address.DALDAVEL.Applications.ViewModels;
using QUARATOR.Common;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.BankTopology.DALDAVEL.Applications.ViewModels
{
    public class ContactTypeDeleteViewModel : RBaseEditablePhaseViewModel
    {
        public ContactTypeDeleteViewModel(IActivity activity) : base(activity) { }

        public void DeleteContactTypeProcess()
        {
            try
            {
                // Only the first operation document is read. With none, an RError is recorded and
                // nothing is loaded, counted or deleted.
                if (ScriptState.OperationDocuments.Count > 0)
                {
                    RContactInfoTypeCollection nowContactInfoType = null;
                    // Операция "УДАЛЕНИЕ ТИПА СУБЪЕКТА ДОСТУПА"
                    if (ScriptState.OperationDocuments[0].PrimaryObjectTypeID == 1194)
                    {
                        nowContactInfoType = RAddressCollectionPull.GetContactInfoTypeCollection_2(ScriptState.OperationDocuments[0].PrimaryObjectID);
                    }
                    // Операция "УДАЛЕНИЕ ОБЪЕКТА КОНТАКТНОЙ ИНФОРМАЦИИ"
                    else
                    {
                        decimal nowTypeContactTEID = ScriptState.OperationDocuments[0].PrimaryObjectID;
                        RContactInfoTypeShort nowType = new RContactInfoTypeShort(nowTypeContactTEID);
                        // The collection is fetched by the loaded type's owner type, so every type
                        // in it is deleted, not only the one named by the document.
                        nowContactInfoType = RAddressCollectionPull.GetContactInfoTypeCollection_2(nowType.OwnerTypeID);
                    }

                    // This is the sum over all types in the collection. For example, three types
                    // used 2, 0 and 5 times give 7, which triggers the extra warning below.
                    decimal UsedTypeContactCount = 0;
                    using (IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider())
                        foreach (RContactInfoType type in nowContactInfoType)
                        {
                            RContactInfoTypeUsedCount usedCount = new RContactInfoTypeUsedCount(type.ID);
                            usedCount.Execute(provider);
                            UsedTypeContactCount += usedCount.Count;
                        }
                    string sMessage;
                    // The Error-styled warning appears only for a positive sum. Answering No there
                    // returns before the standard confirmation is shown.
                    if(UsedTypeContactCount > 0)
                    {
                        sMessage = String.Format("Контактная информация для данного объекта заведена {0} раз. Вы действительно хотите УДАЛИТЬ настройку контактной информации для объекта?", UsedTypeContactCount);
                        if (this.ShowMessageWindow(sMessage, "Сообщение", QUARATOR.View.Core.MessageBoxServiceButton.YesNo, QUARATOR.View.Core.MessageBoxServiceImage.Error) == QUARATOR.View.Core.MessageBoxServiceResult.No)
                            return;
                    }

                    if (this.ShowMessageWindow("Вы уверены что хотите УДАЛИТЬ эту настройку контактной информации для объекта?", "Удаление настройки контактной информации", QUARATOR.View.Core.MessageBoxServiceButton.YesNo, QUARATOR.View.Core.MessageBoxServiceImage.Question) == QUARATOR.View.Core.MessageBoxServiceResult.No)
                            return;

                    using (IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider())
                    {
                        // The lock is held on the provider instance for the whole
                        // begin–delete–commit sequence.
                        lock (provider)
                        {
                            try
                            {
                                provider.BeginTransaction(this.ScriptState);
                                foreach (RContactInfoType type in nowContactInfoType)
                                {
                                    type.Delete(provider);
                                }
                                // Errors already in ScriptState are cleared just before the
                                // commit, so a successful delete ends with an empty error
                                // collection.
                                ScriptState.ErrorCollection.Clear();
                                provider.Commit();
                            }
                            catch (Exception ex)
                            {
                                // The exception may come from BeginTransaction itself, before any
                                // transaction is open, so a rollback is attempted only while one
                                // is active.
                                if(provider.IsTransactionActive == true)
                                    provider.Rollback();
                                ScriptState.ErrorCollection.Add(ex);
                            }
                        }
                    }
                }
                else
                    ScriptState.ErrorCollection.Add(new RError("", "Не найден операционный документ"));
            }

            catch (Exception ex)
            {
                // This catches failures outside the transaction, such as loading the collection or
                // running the usage-count queries.
                ScriptState.ErrorCollection.Add(ex);
            }
        }
    }
}
