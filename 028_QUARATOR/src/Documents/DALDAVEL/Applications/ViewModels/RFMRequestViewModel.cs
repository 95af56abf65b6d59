/*
 * Backs the screen for creating, viewing, editing or deleting an RFM request document, driven by
 * the activity that owns it. The document is fetched lazily through `doc` according to `EditMode`.
 * In Create mode it is built and seeded from the activity's script state. Otherwise it is loaded
 * by `DocumentId`, and in Delete mode it is deleted right inside the getter, after which the
 * activity is terminated. Client and bank selection each start a child grid operation whose
 * completion callback writes the chosen ID back into the document and raises change notifications
 * for the dependent display properties. `VirtOnSave` and `OnClose` both copy the document ID back
 * to the activity so the caller can read it after the view ends.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;

using QUARATOR.Common;
using QUARATOR.ViewModel.Core;
using QUARATOR.Documents.DALDAVEL.Applications.Activities;
using QUARATOR.Business.Document;
using QUARATOR.Business.Client;
using QUARATOR.Business.Legal;
using QUARATOR.Business.BankTopology;
using QUARATOR.Business.BankOperation;
using QUARATOR.BusinessFactory;
using QUARATOR.Collection;
using QUARATOR.Activity.Core;
using QUARATOR.PresentationCore.ViewModels;
using QUARATOR.Business.TypeManager;
using QUARATOR.Unity.Core;
using QUARATOR.View.Core;
using QUARATOR.Core;

namespace QUARATOR.Documents.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// Combines the edit-state flags, the lazily obtained document, client display properties and
    /// the commands that open selection grids.
    /// </summary>
    public class RFMRequestViewModel : ContextMenuViewModel
    {
        /// <summary>
        /// Kept as the concrete activity type because the document type, document ID, script state
        /// and report name are read from it.
        /// </summary>
        private readonly RFMRequestActivity _activity;
        /// <summary>
        /// Backing field for `doc`; members that read it directly (`IsFindEnabled`, `delete`,
        /// `OnClose`, `FindBank_Terminated`) only see a document once `doc` has been accessed at
        /// least once.
        /// </summary>
        private RFMRequest _doc;
        /// <summary>
        /// Cached service, filled on first use by the `MessageBox` property.
        /// </summary>
        private IMessageBoxService messageBox;

        public RFMRequestViewModel(IActivity activity)
            : base(activity)
        {
            // Throws `InvalidCastException` if the activity passed in is not an
            // `RFMRequestActivity`.
            _activity = (RFMRequestActivity)activity;
            // The activity's working mode is mapped onto the enum by its numeric value.
            EditMode = (ViewModelEditMode)_activity.WorkingMode;
        }

        public Boolean IsEnabled
        {
            get
            {
                return IsCanEditObject;
            }
        }

        public Boolean IsFindEnabled
        {
            get
            {
                // Searching stays available only while the object is editable and the request's
                // `ApplicationStateID` is still 0.
                return IsEnabled && _doc.State.ApplicationStateID == 0;
            } 
        }

        public Boolean IsReadOnly
        {
            get
            {
                // The document is read-only when editing is not allowed, or when its `SourceType`
                // is not the very same instance as entry 0 of `MessageSourceTypes`. This is a
                // reference comparison, and Create mode assigns exactly that entry, so a newly
                // created request is editable.
                return !IsCanEditObject || !ReferenceEquals(doc.SourceType, RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.MessageSourceTypes).FindByID(0));
            }
        }

        public Boolean IsReadOnlyComm
        {
            get
            {
                // Unlike `IsReadOnly`, this ignores the source type and depends only on the edit
                // permission.
                return !IsCanEditObject;
            }
        }

        #region Свойства

        /// <summary>
        /// Запрос
        /// </summary>
        public RFMRequest doc
        {
            get
            {
                // The mode switch runs only while the field is null; once a document is stored it
                // is returned as is. If no document ID exists, the field stays null and the branch
                // runs again on the next access.
                if (_doc == null)
                {
                    switch (EditMode)
                    {
                        case ViewModelEditMode.Create:
                            _doc = RBusinessObjectFactory.Current.CreateObject(_activity.DocumentType) as RFMRequest;
                            _doc.New = true;
                            // A new request is seeded from the script state, with the source type
                            // fixed to entry 0 of `MessageSourceTypes`. That same entry is what
                            // later keeps `IsReadOnly` false.
                            _doc.OIDS = _activity.ScriptState.EMID;
                            _doc.SourceType = RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.MessageSourceTypes).FindByID(0);
                            _doc.SourceID = _activity.ScriptState.OPID;
                            // The department looked up from `OWID` supplies the bank ID stored in
                            // `OIDB`.
                            RDepartment Department = RDepartment.GetDepartment(_activity.ScriptState.OWID);
                            _doc.OIDB = Department.Bank.ID;
                            break;

                        default:
                            if (_activity.DocumentId != null)
                            {
                                _doc = RBusinessObjectFactory.Current.GetObject(_activity.DocumentId.Value, _activity.DocumentType) as RFMRequest;
                                switch (EditMode)
                                {
                                    case ViewModelEditMode.Delete:
                                        // Deletion is allowed only for `ApplicationStateID` 0 or
                                        // 1. For example, a request in state 2 gets a warning, and
                                        // `EditMode` switches to `None` while the loaded document
                                        // is still returned.
                                        if (_doc.State.ApplicationStateID > 1)
                                        {
                                            MessageBox.Show("Удаление запрещено!", "Предупреждение", MessageBoxServiceButton.OK, MessageBoxServiceImage.Information);
                                            EditMode = ViewModelEditMode.None;
                                        }
                                        else
                                        {
                                            // The order matters: the document is deleted, then
                                            // `OnClose` stores its ID on the activity, then the
                                            // user is informed, and only then is the activity
                                            // terminated.
                                            delete();
                                            OnClose();
                                            MessageBox.Show("Запрос РФМ удален!", "Информация", MessageBoxServiceButton.OK, MessageBoxServiceImage.Information);
                                            Activity.Terminate();
                                        }
                                        break;
                                }
                            }
                            else
                            {
                                // Without a document ID there is nothing to load, so the view
                                // closes, the activity terminates and the getter returns null.
                                MessageBox.Show("Отсутствует идентификатор документа", "Информация", MessageBoxServiceButton.OK, MessageBoxServiceImage.Information);
                                OnClose();
                                Activity.Terminate();
                            }
                            break;
                    }
                }
                return _doc;
            }
            protected set
            {
                _doc = value;
            }
        }
        #endregion

        protected void delete()
        {
            // The pooled provider is disposed when the using block ends. The lock serialises use
            // of that provider instance, and the transaction uses this view model's `ScriptState`.
            // If `Delete` throws, `Commit` is skipped and the exception leaves the `doc` getter.
            using (IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider())
            {
                lock (provider)
                {
                    provider.BeginTransaction(ScriptState);
                    _doc.Delete(provider);
                    provider.Commit();
                }
            }
        }

        /// <summary>
        /// Текущее состояние запроса
        /// </summary>
        public String DocStateName
        {
            get
            {
                return doc.State.Name;
            }
        }

        /// <summary>
        /// Клиент
        /// </summary>
        public IClient Client
        {
            get
            {
                // The document owner is exposed as `IClient`; an owner of any other type makes
                // this cast throw.
                return (IClient)doc.Owner;
            }
            set
            {
                // Changing the owner also changes the derived name, type and INN texts, so each
                // one is notified.
                doc.Owner = value;
                RaisePropertyChanged(() => Client);
                RaisePropertyChanged(() => ClientName);
                RaisePropertyChanged(() => ClientType);
                RaisePropertyChanged(() => ClientINN);
            }
        }

        /// <summary>
        /// Наименование клиента
        /// </summary>
        public String ClientName
        {
            get
            {
                String sName = String.Empty;
                if (Client != null)
                {
                    // `OwnerID` is nullable. A value of 0 yields "client not found" and null
                    // yields "not determined", while any other ID falls through to the name lookup
                    // below.
                    if (doc.OwnerID == 0 && doc.OwnerID != null)
                    {
                        return "Клиент не найден";
                    }
                    else
                    {
                        if (doc.OwnerID == null)
                        {
                            return "Не определялся";
                        }
                        else
                        {
                            // The interfaces are located by name through reflection. `INatural` is
                            // tested first, so a client implementing both reports the person's
                            // full name. Legal clients prefer `ShortName` and fall back to `Name`.
                            Type cType = Client.GetType();

                            Type intfInfo = cType.GetInterface("INatural");
                            if (intfInfo != null)
                            {
                                sName = ((INatural)Client).FullName;
                            }
                            else
                            {
                                intfInfo = cType.GetInterface("ILegal");
                                if (intfInfo != null)
                                {
                                    ILegal l = (ILegal)Client;
                                    sName = String.IsNullOrEmpty(l.ShortName) ? l.Name : l.ShortName;
                                }
                                else
                                {
                                    sName = Client.Name;
                                }
                            }
                        }
                    }
                }
                // A null client, or an empty name from any branch, shows "Неизвестно" (unknown).
                return String.IsNullOrEmpty(sName) ? "Неизвестно" : sName;
            }
        }

        /// <summary>
        /// ИНН клиента
        /// </summary>
        public String ClientINN
        {
            get
            {
                String Cinn = String.Empty;
                // Clients with ID 0 are skipped, so a placeholder client shows an unknown INN.
                if (Client != null && Client.ID != 0)
                {
                    // Юр. лицо
                    if ((Decimal)Client.TypeID == 99)
                    {
                        Cinn = ((ILegal)Client).INN;
                    }
                    // Фл. лицо
                    if ((Decimal)Client.TypeID == 8)
                    {
                        Cinn = ((INatural)Client).INN;
                    }
                }
                return String.IsNullOrEmpty(Cinn) ? "Неизвестно" : Cinn;
            }
        }

        /// <summary>
        /// Тип клиента
        /// </summary>
        public String ClientType
        {
            get
            {
                String cType = String.Empty;
                if (Client != null)
                {
                    // Юр. лицо
                    if ((Decimal)Client.TypeID == 99)
                    {
                        cType = "Юридическое лицо";
                    }
                    // Фл. лицо
                    if ((Decimal)Client.TypeID == 8)
                    {
                        cType = "Физическое лицо";
                    }
                }
                return String.IsNullOrEmpty(cType) ? "Неизвестно" : cType;
            }
        }

        /// <summary>
        /// Дата исполнения
        /// </summary>
        public DateTime? CompleteDate
        {
            get
            {
                return doc.FinishDate;
            }
            set
            {
                doc.FinishDate = value;
                RaisePropertyChanged("FinishDate");
            }
        }

        /// <summary>
        /// Наименование филиала
        /// </summary>
        public String FilialName
        {
            get
            {
                // A document without a filial shows an empty name rather than null.
                if (doc.Filial != null)
                {
                    return doc.Filial.Name;
                }
                return String.Empty;
            }
        }

        /// <summary>
        /// ReadOnly для вкладки "Общая информация"
        /// </summary>
        public Boolean IdentDataReadOnly
        {
            get
            {
                // The "General information" tab can be edited only while creating; every other
                // mode makes it read-only.
                return EditMode == ViewModelEditMode.Create ? false : true;
            }
        }

        protected IMessageBoxService MessageBox
        {
            get
            {
                if (messageBox == null)
                {
                    // Resolved from the service locator once and reused on later calls.
                    messageBox = ServiceLocator.Instance.Resolve<IMessageBoxService>();
                }
                return messageBox;
            }
        }

        #region Команды

        public ICommand FindClientCommand
        {
            get
            {
                // Each read of the property creates a new command instance that runs `FindClient`.
                return new RDelegateCommand(() =>
                    {
                        FindClient();
                    });
            }
        }

        public ICommand ClearClientCommand
        {
            get
            {
                return new RDelegateCommand(() =>
                    {
                        ClearClient();
                    });
            }
        }

        public ICommand FindBankCommand
        {
            get
            {
                return new RDelegateCommand(() =>
                    {
                        FindBank();
                    });
            }
        }

        #endregion

        // Команда OK
        #region OnSave

        /// <summary>
        /// Команда сохранения документа
        /// </summary>
        protected override void VirtOnSave(IRSaveProvider provider, object commandParam)
        {
            // When the type info is new, a request still in `WaitForProcessing` is promoted to
            // `Registered` before saving; any other state is kept.
            if (doc.IsNewTypeInfo())
            {
                doc.ApplicationState = doc.ApplicationState == RFMRequestState.WaitForProcessing ? RFMRequestState.Registered : doc.ApplicationState;
            }
            // The document is saved before the base save runs, and its ID is then copied to the
            // activity so the caller can find the stored request.
            doc.Save(provider);
            base.VirtOnSave(provider, commandParam);
            _activity.DocumentId = doc.ID;
        }
        #endregion

        protected override void OnInitialize()
        {
            // Must be set before `base.OnInitialize` so that the base initialisation uses the
            // standard confirmation handling.
            UseStandardUserConfirmFramework = true;
            try
            {
                base.OnInitialize();
            }
            catch (RGeneralException ex)
            {
                // Initialisation errors are shown, copied into the script state and end the
                // activity, instead of propagating further.
                ShowErrors(ex.ErrorCollection);
                ScriptState.ErrorCollection.AddRange(ex.ErrorCollection);
                Activity.Terminate();
            }
        }

        protected override void OnClose()
        {
            base.OnClose();
            // The field is checked rather than `doc`, so closing never triggers the lazy create or
            // load.
            if (_doc != null)
            {
                _activity.DocumentId = _doc.ID;
            }
        }

        protected override void OnValidate()
        {
            RErrorCollection errors = new RErrorCollection();
            DateTime? regDate = doc.StartDate;
            DateTime? FinalDate = doc.FinishDate;

            // The check applies only when both dates are set. For example, a start on the 10th
            // with a finish on the 5th adds the error. Errors are added before `base.OnValidate`
            // runs.
            if (regDate != null && FinalDate != null && regDate > FinalDate)
            {
                errors.Add(new RGeneralException("TEXT", "Дата регистрации не может быть больше даты исполнения"));
            }
            ErrorCollection.AddRange(errors);
            base.OnValidate();
        }

        protected override bool OnCanOkCommand(object param)
        {
            // OK is enabled only while the document has unsaved changes.
            return doc.NeedToSave;
        }

        /// <summary>   
        /// Нажатие кнопки "Выбрать существующего клиента"
        /// </summary>
        private void FindClient()
        {
            MessageBoxServiceResult res;
            // The grid receives `doc.ID` in its report parameters, so pending changes to the
            // request contents can be saved first. Answering No leaves `res` at No, and no grid
            // opens.
            if (doc.XmlObj.NeedToSave)
            {
                res = MessageBox.Show("Сохранять новый состав запроса ?", "Предупреждение", MessageBoxServiceButton.YesNo,  MessageBoxServiceImage.Question);
                if (res == MessageBoxServiceResult.Yes)
                {
                    using (IRSaveProvider prv = REnvironment.Current.SaveProviderPool.GetProvider())
                    {
                        lock (prv)
                        {
                            prv.BeginTransaction(_activity.ScriptState);
                            try
                            {
                                VirtOnSave(prv, null);
                                prv.Commit();
                                doc.Load();
                            }
                            catch (RGeneralException ex)
                            {
                                // If `ShowErrors` returns true, the transaction is committed
                                // anyway and selection continues. If it returns false, the
                                // transaction is rolled back and selection is abandoned.
                                if (ShowErrors(ex.ErrorCollection))
                                {
                                    prv.Commit();
                                    doc.Load();
                                    res = MessageBoxServiceResult.Yes;
                                }
                                else
                                {
                                    prv.Rollback();
                                    res = MessageBoxServiceResult.No;
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                res = MessageBoxServiceResult.Yes;
            }

            if (res == MessageBoxServiceResult.Yes)
            {
                // Parameters for the selection grid: the report name, the object-selection flag, a
                // report parameter string and the filter display value. For example, ID 15 with
                // client type 1 gives "RequestID=15;ClientType=1".
                RNamedNullableValueListBase pStart = new RNamedNullableValueList();
                RNamedNullableValue nvl;
                nvl = new RNamedNullableValue("ИмяОтчета", new StringWrapper(_activity.ReportName));
                pStart.Add(nvl);
                nvl = new RNamedNullableValue("ВыбиратьОбъект", new BoolWrapper(true));
                pStart.Add(nvl);
                nvl = new RNamedNullableValue("ПараметрыОтчета", new StringWrapper("RequestID=" + doc.ID.ToString() + ";ClientType=" + doc.ClientType()));
                pStart.Add(nvl);
                nvl = new RNamedNullableValue("ПоказыватьФильтр", new NumberWrapper(3));
                pStart.Add(nvl);
                // `FindClient_Terminated` receives the child activity once it ends.
                StartChildOperation(TypicalOperationSystemName.SelectObjectFromUserGrid_Client, FindClient_Terminated, pStart);
            }
        }

        private void FindClient_Terminated(IActivity sender)
        {
            // Only a finishing result is used; any other status leaves the client unchanged. An
            // exception inside the block is swallowed, which also leaves the current client in
            // place.
            if (sender.Result.Status == ActivityResultStatus.RFinishing)
            {
                try
                {
                    Decimal cID = Convert.ToDecimal(((IBankOperationResult)sender.Result.ResultObject).Value);
                    Decimal cType = doc.ClientType();
                    if (cID > 0)
                    {
                        // Client type 1 loads a legal client. Type 3 keeps the selected ID in
                        // `CLID` and maps it through `GetClientId` before loading. Any other type
                        // clears `CLID`.
                        if (cType == 1)
                        {
                            Client = RBusinessObjectFactory.Current.GetObject(cID, RObjectStandardTypes.LegalClient) as RLegal;
                        }
                        else
                        {
                            if (cType == 3)
                            {
                                doc.CLID = cID;
                                cID = doc.GetClientId(cID);
                            }
                            else
                            {
                                doc.CLID = null;
                            }
                            
                            Client = RBusinessObjectFactory.Current.GetObject(cID, RObjectStandardTypes.Client) as RClient;
                        }

                    }
                    else
                    {
                        // A non-positive selection assigns a new client object with ID 0, chosen
                        // legal or plain according to the client type.
                        if (cType == 1)
                        {
                            Client = new RLegal(0, 99);
                        }
                        else
                        {
                            Client = new RClient(0, 8);
                        }
                    }
                }
                catch { }
            }
        }

        /// <summary>
        /// Убираем выбранного клиента
        /// </summary>
        void ClearClient()
        {
            // Assigning null through the property raises the dependent notifications, and `CLID`
            // is cleared as well.
            Client = null;
            doc.CLID = null;
        }

        private void FindBank()
        {
            RNamedNullableValueListBase pStart = new RNamedNullableValueList();
            RNamedNullableValue nvl;
            // Uses a fixed report name and, unlike `FindClient`, passes no report parameters,
            // although it runs the same child operation.
            nvl = new RNamedNullableValue("ИмяОтчета", new StringWrapper("RFMFindBank"));
            pStart.Add(nvl);
            nvl = new RNamedNullableValue("ВыбиратьОбъект", new BoolWrapper(true));
            pStart.Add(nvl);
            nvl = new RNamedNullableValue("ПоказыватьФильтр", new NumberWrapper(3));
            pStart.Add(nvl);
            StartChildOperation(TypicalOperationSystemName.SelectObjectFromUserGrid_Client, FindBank_Terminated, pStart);
        }

        private void FindBank_Terminated(IActivity sender)
        {
            if (sender.Result.Status == ActivityResultStatus.RFinishing)
            {
                try
                {
                    Decimal bID = Convert.ToDecimal(((IBankOperationResult)sender.Result.ResultObject).Value);
                    if (bID > 0)
                    {
                        // Only positive IDs are written into `OIDB`, and only `FilialName` is
                        // notified of the change.
                        _doc.OIDB = bID;
                        RaisePropertyChanged("FilialName");
                    }
                }
                catch { }
            }
        }
    }
}
