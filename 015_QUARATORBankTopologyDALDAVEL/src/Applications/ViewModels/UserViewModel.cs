/*
 * Edits one bank user (RUser) on a phase screen driven by a UserActivity. In New mode the
 * constructor creates the user at once; otherwise the User property loads it on first read, using
 * the activity's ObjectId. OK is allowed only in Edit or New mode with no validation error, and it
 * saves the user inside a transaction taken from the pooled save provider. On close, the user's ID
 * and type are written back to the activity, so whatever follows the screen sees the object that
 * was edited.
 */
using System;
using System.ComponentModel;
using QUARATOR.Activity.Core;
using QUARATOR.BankTopology.DALDAVEL.Applications.Activities;
using QUARATOR.Business.BankTopology;
using QUARATOR.BusinessFactory;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.BankTopology.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// Screen of a bank user (an employee), the counterpart of the role screen: it creates, opens
    /// or edits the user that the operation document or the step's "ИдОбъекта" names, and saves it
    /// on OK.
    /// </summary>
    public class UserViewModel : RBaseEditablePhaseViewModel
    {
        /// <summary>
        /// Null until New mode creates it or User first resolves it; once set, it is never
        /// reloaded.
        /// </summary>
        private RUser user;

        public UserViewModel(IActivity activity)
            : base(activity)
        {
            // Creating the user here means User never tries to load by ObjectId in New mode, even
            // when the activity carries one.
            if (UserActivity.WorkingMode == ViewModelEditMode.New)
            {
                user = new RUser(true);
            }
            // EditMode must be set before any binding reads User, because User picks between
            // loading and fetching by it.
            EditMode = UserActivity.WorkingMode;
        }

        private UserActivity UserActivity
        {
            get { return (UserActivity)Activity; }
        }

        /// <summary>
        /// IsEnabled and IsReadOnly expose the same edit right, one inverted, for bindings that
        /// need either form.
        /// </summary>
        public bool IsEnabled { get { return IsCanEditObject; } }

        public bool IsReadOnly { get { return !IsCanEditObject; } }

        /// <summary>
        /// The user: for editing it is loaded afresh, for viewing it is taken from the factory.
        /// </summary>
        public RUser User
        {
            get
            {
                // A null ObjectId outside New mode leaves User null, and so does any mode other
                // than Edit or ViewObject.
                if (user == null && UserActivity.ObjectId != null)
                {
                    decimal userId = UserActivity.ObjectId.Value;
                    if (EditMode == ViewModelEditMode.Edit)
                    {
                        // Edit mode builds its own instance through CreateObject and loads it by
                        // ID, while view mode takes whatever GetObject returns for the Employee
                        // type.
                        user = RBusinessObjectFactory.Current.CreateObject(typeof(IUser)) as RUser;
                        user.ID = userId;
                        user.Load();
                    }
                    else if (EditMode == ViewModelEditMode.ViewObject)
                    {
                        user = RBusinessObjectFactory.Current.GetObject(userId, (long)RObjectStandardTypes.Employee) as RUser;
                    }
                }
                return user;
            }
        }

        protected override void OnClose()
        {
            base.OnClose();
            // Reading User here can itself trigger the lazy load.
            if (User != null)
            {
                UserActivity.ObjectId = User.ID;
                UserActivity.ObjectTypeId = User.TypeID;
            }
            // Errors recorded by a failed save are cleared so they do not stay in the shared
            // script state after the screen closes.
            ScriptState.ErrorCollection.Clear();
        }

        protected override bool OnCanOkCommand(object param)
        {
            // A null or empty Error from IDataErrorInfo means every property passed validation.
            return (EditMode == ViewModelEditMode.Edit || EditMode == ViewModelEditMode.New)
                && string.IsNullOrEmpty(((IDataErrorInfo)this).Error);
        }

        protected override void OnOkCommand()
        {
            using (IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider())
            {
                // The lock serialises use of this provider object with any other code that locks
                // the same instance.
                lock (provider)
                {
                    try
                    {
                        provider.BeginTransaction(ScriptState);
                        User.Save(provider);
                        provider.Commit();
                        // Base OK handling runs only after a successful commit; any exception
                        // skips it and the screen stays open.
                        base.OnOkCommand();
                    }
                    catch (Exception ex)
                    {
                        // A failure before or during BeginTransaction may leave no active
                        // transaction, so rollback is attempted only when one is open.
                        if (provider.IsTransactionActive)
                        {
                            provider.Rollback();
                        }
                        // The exception is recorded in the script state and shown, not rethrown.
                        ScriptState.ErrorCollection.Add(ex);
                        ShowErrors(ex);
                    }
                }
            }
        }
    }
}
