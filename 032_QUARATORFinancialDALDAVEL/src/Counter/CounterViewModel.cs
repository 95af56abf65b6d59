/*
 * View model that edits one RCounter according to the Mode of its CounterActivity. The constructor
 * fixes the edit mode, takes the counter ID from the first operation document and marks new or
 * copied counters as new. OK asks for confirmation and saves in its own transaction, VirtOnSave
 * saves through the provider the base class passes in, and DelCommand deletes the counter and ends
 * the activity.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using QUARATOR.Activity.Core;
using QUARATOR.Business.Financial;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Core.ObjectManager;
using QUARATOR.Financial.Account;
using QUARATOR.ViewModel.Core;


namespace QUARATOR.Financial.DALDAVEL.Counter
{

    public class CounterViewModel : RBaseEditablePhaseViewModel
    {
        public CounterViewModel(IActivity act)
            : base(act)
        {
            CounterActivity ca = (CounterActivity)act;

            // The number held in Mode is cast straight to ViewModelEditMode.
            EditMode = (ViewModelEditMode)ca.Mode.Value.Value;

            Counter = new RCounter();

            // The ID is taken only when the script state holds at least one operation document;
            // later documents are ignored, and the first must be an IDraftOperationDocument or the
            // cast throws.
            if (ca.ScriptState.OperationDocuments.Count > 0)
                Counter.ID = ((Business.BankOperation.IDraftOperationDocument)ca.ScriptState.OperationDocuments[0]).PrimaryObjectID;

            switch (EditMode)
            {
                case ViewModelEditMode.New:
                    Counter.New = true;
                    break;
                // Copy loads the stored data for that ID first and only then sets New, so the
                // loaded values are kept while the object is flagged new; any other mode loads
                // nothing here.
                case ViewModelEditMode.Copy:
                    Counter.Load();
                    Counter.New = true;
                    break;
                default:
                    break;
            }

            // Fixed lookup lists, rebuilt for each view model; each entry pairs an Id with the
            // text shown for it.
            AccountingObjectTypes = new List<AccountingObjectType>()
            { 
                new AccountingObjectType(){ Id=8,Name="Зарегистрированный клиент банка" }, 
                new AccountingObjectType(){ Id=101,Name="Договор физического лица"}, 
                new AccountingObjectType(){Id=1090,Name="Договор юридического лица"},
                new AccountingObjectType(){Id=140,Name="Банк"},
                new AccountingObjectType(){Id=-1,Name="<не задается>"}
            };
            AnalyticalCodeMemberIDs = new List<AnalyticalCodeMemberID>()
            { 
                new AnalyticalCodeMemberID(){Id="CLID", Name="CLID-ИД клиента"},
                new AnalyticalCodeMemberID(){Id="CLID", Name="CLID-ИД клиента(t84jpid)"},
                new AnalyticalCodeMemberID(){Id="LinkOBJ_ID", Name="LinkOBJ_ID-Код связанного объекта"},
                new AnalyticalCodeMemberID(){Id="MBID", Name="MBID-Код объекта"},
                new AnalyticalCodeMemberID(){Id=null, Name="<по умолчанию>"}
            };
            CounterTypes = new List<CounterType>()
            {
                new CounterType(){Id=0,Name="Обычный счётчик"},
                new CounterType(){Id=1,Name="Обнулять счётчик при закрытии"},
                new CounterType(){Id=2,Name="Индивидуальный счётчик"}
            };

        }

        public RCounter Counter { get; set; }
        public IList<AccountingObjectType> AccountingObjectTypes { get; private set; }
        public IList<AnalyticalCodeMemberID> AnalyticalCodeMemberIDs { get; private set; }
        public IList<CounterType> CounterTypes { get; private set; }

        #region Команды

        /// <summary>
        /// OK is enabled only when the object is neither being viewed nor in read-only mode.
        /// </summary>
        protected override bool OnCanOkCommand()
        {
            bool IsViewMode = IsViewObject || IsReadOnlyMode;

            return !IsViewMode;
        }

        /// <summary>
        /// With no pending changes it returns before the base handler runs. Otherwise a No answer
        /// skips saving, and a Yes saves and commits, or rolls back and shows the error; in all
        /// three cases base.OnOkCommand runs afterwards.
        /// </summary>
        protected override void OnOkCommand()
        {
            if (!Counter.NeedToSave)
                return;    // Если информация не менялась......

            MessageBoxResult btn = MessageBox.Show(@"Сохранить изменения?", "Подтверждение операции",
                MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No);
            if (btn == MessageBoxResult.Yes)
            {
                // Создаём новый провайдер сохранения данных
                IRSaveProvider pr = REnvironment.Current.SaveProviderPool.GetProvider();
                pr.BeginTransaction(this.ScriptState);
                try
                {
                    Counter.Save(pr);
                    pr.Commit();
                }
                catch (System.Exception ex)
                {
                    pr.Rollback();
                    ShowErrors(ex);
                }
            }
            base.OnOkCommand();
        }

        /// <summary>
        /// Save path driven by the base class with its own provider, so no transaction is opened
        /// here; the counter is written before the base handler continues.
        /// </summary>
        protected override void VirtOnSave(IRSaveProvider provider, object okCommandParam)
        {
            Counter.Save(provider);
            base.VirtOnSave(provider, okCommandParam);
        }

        /// <summary>
        /// Returns an empty collection for every property, so no value is reported as invalid here.
        /// </summary>
        protected override IErrorCollection VirtCheckValue(string propName, object propValue)
        {
            RErrorCollection ec = new RErrorCollection();

            return ec;
        }


        #endregion

        #region Команда для кнопки удаления объекта (DelObject) Для Счётчиков

        ICommand _delCommand;
        /// <summary>
        /// Команда для кнопки удаления объекта (DelObject) 
        /// </summary>
        public ICommand DelCommand
        {
            get
            {
                // Created once on first read; whether the command can run follows CanDelete.
                return _delCommand ?? (_delCommand = new RDelegateCommand(DelObject, CanDelete));
            }
        }

        /// <summary>
        /// Deletes the counter in its own transaction and terminates the activity only after
        /// Commit; on failure the deletion is rolled back, errors are shown and the activity stays
        /// open.
        /// </summary>
        private void DelObject()
        {
            // Создаём новый провайдер сохранения данных
            IRSaveProvider pr = REnvironment.Current.SaveProviderPool.GetProvider();
            pr.BeginTransaction(this.ScriptState);
            try
            {
                Counter.Delete(pr);
                pr.Commit();
                Activity.Terminate();
            }
            catch (System.Exception ex)
            {
                pr.Rollback();
                ShowErrors(ex);
            }

        }
        private bool CanDelete()
        {
            return IsDeleteObject;
        }
        #endregion

    }
}
