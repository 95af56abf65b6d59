/*
 * Deletes the user named by the phase's single operation document. DeleteUserProcess runs the
 * delete in a transaction from the save-provider pool. If it fails with an RGeneralException, the
 * errors are shown and, when ShowErrors returns true, the delete is retried once. After a
 * successful delete, and only when isOracleUser is set, follow-up services run; their failures are
 * recorded in ScriptState but do not undo the committed delete.
 */
using System;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Business.BankTopology;
using QUARATOR.ViewModel.Core;
using QUARATOR.BusinessFactory;
using QUARATOR.Activity.Core;
using QUARATOR.Mapper;
using QUARATOR.Business.BankTopology.Services;
using QUARATOR.Business.BankOperation;

namespace QUARATOR.BankTopology.DALDAVEL.Applications.ViewModels
{
    public class UserDeleteViewModel : RBaseEditablePhaseViewModel
    {
        /// <summary>
        /// Cached after the first successful load.
        /// </summary>
        private RUser user = null;

        public UserDeleteViewModel(IActivity activity) 
            : base(activity)
        {
        }

        public RUser User
        {
            get
            {
                if (user == null)
                {
                    // Exactly one operation document is required; any other count throws.
                    if (ScriptState.OperationDocuments.Count == 1)
                    {
                        IDraftOperationDocument document = ScriptState.OperationDocuments[0];
                        decimal id = document.PrimaryObjectID;
                        decimal type = ScriptState.OperationDocuments[0].PrimaryObjectTypeID;
                        // The primary object must be of type 110; otherwise the exception text
                        // carries the type found.
                        if (type != 110)
                        {
                            throw new RGeneralException("Неверный тип объекта в основном элементе (" + type + ")");
                        }

                        // Creates an empty user through the factory, then sets the ID before Load
                        // so Load reads that record.
                        user = RBusinessObjectFactory.Current.CreateObject(typeof(IUser)) as RUser;
                        user.ID = id;
                        user.Load();
                    }
                    else
                    {
                        throw new RGeneralException("Не найден операционный документ");
                    }
                }

                return user;
            }
        }

        private void DeleteUser(IRSaveProvider provider)
        {
            User.Delete(provider);
        }

        /// <summary>
        /// Runs after commit. The first service uses the provider and the user id; the second is
        /// built with the id alone.
        /// </summary>
        private void AfterCommitServices(IRSaveProvider provider)
        {
            DeleteOracleUserService service = new DeleteOracleUserService(provider, User.ID);
            service.Execute();

            RBaseExecServiceAdapter initRolesInclusionService = new InitRolesInclusionTableService(User.ID);
            initRolesInclusionService.Execute();
        }

        public void DeleteUserProcess()
        {
            IRSaveProvider provider = null;

            // The flag is true for every user type except RUserType.Oracle.
            bool isOracleUser = User.UserType == RUserType.Oracle ? false : true;

            // Starts true; every failure path below sets it to false, and that decides whether the
            // follow-up services run.
            bool eventSuccessFlag = true;

            // The provider is released when the using block ends, after the follow-up services.
            // The lock serializes work with any other code locking the same provider object.
            using (provider = REnvironment.Current.SaveProviderPool.GetProvider())
            {
                lock (provider)
                {
                    try
                    {
                        provider.BeginTransaction(ScriptState);
                        
                        DeleteUser(provider);

                        // Messages gathered during the delete are cleared so a successful commit
                        // leaves none behind.
                        ScriptState.ErrorCollection.Clear();

                        provider.Commit();
                    }
                    catch (RGeneralException ex)
                    {
                        // Rolls back only when a transaction is still open.
                        if (provider.IsTransactionActive)
                        {
                            provider.Rollback();
                        }
                        // ShowErrors decides whether to retry: false ends the process as failed.
                        bool saveRes = ShowErrors(ex.ErrorCollection);
                        if (saveRes)
                        {
                            try
                            {
                                provider.BeginTransaction(ScriptState);

                                DeleteUser(provider);

                                ScriptState.ErrorCollection.Clear();

                                provider.Commit();
                            }
                            catch (RGeneralException innerEx)
                            {
                                // Here the retry is committed only when it threw warnings alone; if it
                                // does not throw at all, it is committed in the try block above.
                                if (innerEx.ErrorCollection.GetOnlyErrorsCollection.Count > 0)
                                {
                                    // Real errors in the retry roll it back, record the exception
                                    // and mark failure.
                                    if (provider.IsTransactionActive)
                                    {
                                        provider.Rollback();
                                    }
                                    ScriptState.ErrorCollection.Add(innerEx);

                                    eventSuccessFlag = false;
                                }
                                else
                                {
                                    if (provider.IsTransactionActive)
                                    {
                                        ScriptState.ErrorCollection.Clear();
                                        provider.Commit();
                                    }
                                }
                            }
                            catch (Exception innerEx)
                            {
                                // Any other exception in the retry is handled the same way as real
                                // errors.
                                if (provider.IsTransactionActive)
                                {
                                    provider.Rollback();
                                }

                                ScriptState.ErrorCollection.Add(innerEx);

                                eventSuccessFlag = false;
                            }
                        }
                        else
                        {
                            eventSuccessFlag = false;
                        }
                    }
                    catch (Exception ex)
                    {
                        // Failures other than RGeneralException on the first attempt are rolled
                        // back and recorded, with no retry.
                        if (provider.IsTransactionActive)
                        {
                            provider.Rollback();
                        }
                        ScriptState.ErrorCollection.Add(ex);

                        eventSuccessFlag = false;
                    }

                    // Follow-up services run only after a successful delete and only when
                    // isOracleUser is set. An exception here is recorded but the deletion stays
                    // committed.
                    try
                    {
                        if (eventSuccessFlag)
                        {
                            if (isOracleUser)
                            {
                                AfterCommitServices(provider);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        ScriptState.ErrorCollection.Add(ex);
                    }
                }
            }
        }
    }
}
