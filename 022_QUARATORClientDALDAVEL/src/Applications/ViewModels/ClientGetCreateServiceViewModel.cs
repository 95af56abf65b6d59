/*
 * Runs a find-or-create step for a client. The user either starts the integrated client search or
 * starts a blank new client. The search gets its parameters from whatever the current Client
 * already holds. Its terminate callback loads the picked client by ID, copies the client's ID and
 * type into PhaseActivity and takes the edit mode from it. Both commands are enabled only in
 * service mode, and IsLongAction stays raised while the search runs.
 */
using System;
using System.Linq;
using System.Windows.Input;
using QUARATOR.Activity.Core;
using QUARATOR.Business.TypeManager;
using QUARATOR.ViewModel.Core;
using QUARATOR.Client.DALDAVEL.Applications.Activities;
using QUARATOR.Core;
using QUARATOR.Common;
using QUARATOR.Business.Client;
using QUARATOR.Business.BankOperation;
using System.Windows;
namespace QUARATOR.Client.DALDAVEL.Applications.ViewModels
{
    public class ClientGetCreateServiceViewModel : ClientViewModel
    {
        /// <summary>
        /// Null when the activity is of another type; ChooseClientCommandParameter and the search
        /// callback use it directly, so this view model expects an IClientGetCreateServiceActivity.
        /// </summary>
        protected IClientGetCreateServiceActivity PhaseActivity { get { return Activity as IClientGetCreateServiceActivity; } }

        ICommand m_FindClientCommand;
        ICommand m_NewClientCommand;
        ITypicalOperation m_FindClientOperation;

        public ClientGetCreateServiceViewModel(IActivity activity)
            : base(activity, CardChangeDocumentStrategy.Internal, false, true)
        {
            IsClientChosen = false;
        }

        /// <summary>
        /// Becomes true only after the search callback loads a picked client; creating a new client
        /// resets it.
        /// </summary>
        bool IsClientChosen { get; set; }

        public ICommand FindClientCommand
        {
            get
            {
                if (this.m_FindClientCommand == null)
                    this.m_FindClientCommand = new RDelegateCommand(() => this.FindClientCommandExecute(), () => this.FindClientCommandCanExecute());
                return this.m_FindClientCommand;
            }
        }

        private void FindClientCommandExecute()
        {
            //Показываем поиск клиента
            OperationEngineHelper.StartBankOperation(this.FindClientOperation, FindClientOperationParameters, findClientOperationTerminateCallback);
            // The flag is set after the operation starts, and only the terminate callback clears
            // it, whether or not a client was picked.
            IsLongAction = true;
        }

        private bool FindClientCommandCanExecute()
        {
            return IsServiceMode;
        }

        public ICommand NewClientCommand
        {
            get
            {
                if (this.m_NewClientCommand == null)
                    this.m_NewClientCommand = new RDelegateCommand(() => NewClientCommandExecute(), () => this.NewClientCommandCanExecute());
                return this.m_NewClientCommand;
            }
        }

        private void NewClientCommandExecute()
        {
            this.Client = GetNewClient();
            EditMode = ViewModelEditMode.Create;

            IsClientChosen = false;

            // A null name is passed instead of single property names because Client, EditMode and
            // everything derived from them change together.
            RaisePropertyChanged(null);
        }

        private bool NewClientCommandCanExecute()
        {
            return IsServiceMode;
        }

        /// <summary>
        /// Получить режим загрузки/сохранения данных по клиенту в зависимости от флагов ReadOnly и NeedValidateClient
        /// </summary>
        public ClientSaveMode ChooseClientCommandParameter
        {
            get
            {
                // Save is the default. Only an existing, not New, client in a read-only phase
                // switches to Validate or ReadOnly. Example: ReadOnly true, a loaded client and
                // NeedValidateClient false give ReadOnly. A null or new Client always gives Save.
                ClientSaveMode cm = ClientSaveMode.Save;
                if (this.PhaseActivity.ReadOnly && this.Client != null && !Client.New)
                    cm = this.PhaseActivity.NeedValidateClient ? ClientSaveMode.Validate : ClientSaveMode.ReadOnly;

                return cm;
            }
        }

        /// <summary>
        /// Операция поиска клиента в ЕКП
        /// </summary>
        public ITypicalOperation FindClientOperation
        {
            get
            {
                // Looked up once by the FindClientIntegrated system name and reused for every
                // later search.
                if (this.m_FindClientOperation == null)
                {
                    this.m_FindClientOperation = QUARATOR.Common.REnvironment.Current.SystemPreferences.TypicalOperationManager.
                        GetTypicalOperation(TypicalOperationSystemName.FindClientIntegrated);
                }

                return this.m_FindClientOperation;
            }
        }

        public RNamedNullableValueListBase FindClientOperationParameters
        {
            get
            {
                // A new list is built on every read, so it reflects the Client as it is when the
                // search starts. Example: a Client with ID 0 and only NAMF filled gives
                // autoload=Y, autosearch=Y and clientfamil. A null Client gives autoload=Y and
                // autosearch=N. A Client with no key fields gets no autosearch entry at all.
                RNamedNullableValueList parameters = new RNamedNullableValueList();
                parameters.Add(new RNamedNullableValue("autoload", "Y"));

                if (this.Client != null)
                {
                    if (IsClientKeyParamsSet)
                    {
                        parameters.Add(new RNamedNullableValue("autosearch", "Y"));
                    }

                    if (Client.ID != 0)
                    {
                        parameters.Add(new RNamedNullableValue("clientlist", Client.ID));
                    }

                    if (!string.IsNullOrWhiteSpace(Client.NAMI))
                    {
                        parameters.Add(new RNamedNullableValue("clientname", Client.NAMI));
                    }
                    if (!string.IsNullOrWhiteSpace(Client.NAMF))
                    {
                        parameters.Add(new RNamedNullableValue("clientfamil", Client.NAMF));
                    }
                    if (!string.IsNullOrWhiteSpace(Client.NAMO))
                    {
                        parameters.Add(new RNamedNullableValue("clientotch", Client.NAMO));
                    }

                    // The NML* values are sent when present but, unlike NAMI, NAMF and NAMO, they
                    // do not switch autosearch on.
                    if (!string.IsNullOrWhiteSpace(Client.NMLI))
                    {
                        parameters.Add(new RNamedNullableValue("clientLname", Client.NMLI));
                    }
                    if (!string.IsNullOrWhiteSpace(Client.NMLF))
                    {
                        parameters.Add(new RNamedNullableValue("clientLfamil", Client.NMLF));
                    }
                    if (!string.IsNullOrWhiteSpace(Client.NMLO))
                    {
                        parameters.Add(new RNamedNullableValue("clientLotch", Client.NMLO));
                    }

                    // The selected identity document wins, otherwise the first active one is used;
                    // with neither, no document keys are sent.
                    RClientIdentDoc identDoc = this.SelectedIdentDoc != null ? this.SelectedIdentDoc : this.Client.ActiveIdentDocs.FirstOrDefault();
                    if (identDoc != null)
                    {
                        parameters.Add(new RNamedNullableValue("clientpnum", identDoc.Number));
                        parameters.Add(new RNamedNullableValue("clientdctp", identDoc.Type.ID));
                    }
                }
                else
                {
                    parameters.Add(new RNamedNullableValue("autosearch", "N"));
                }

                return parameters;
            }
        }

        /// <summary>
        /// Проверка на то, введено ли хоть одно поле поиска клиента в окне идентификации клиента
        /// </summary>
        protected bool IsClientKeyParamsSet
        {
            get
            {
                // Must only be read while Client is non-null, as FindClientOperationParameters
                // ensures. It is true when any of NAMI, NAMF or NAMO is non-blank, or when the
                // chosen identity document has a number or a non-zero type ID; the ID and the NML*
                // fields do not count.
                bool result = false;
                if (!string.IsNullOrWhiteSpace(Client.NAMI))
                {
                    result = true;
                }
                if (!string.IsNullOrWhiteSpace(Client.NAMF))
                {
                    result = true;
                }
                if (!string.IsNullOrWhiteSpace(Client.NAMO))
                {
                    result = true;
                }

                // Uses the same document choice as FindClientOperationParameters, so the
                // autosearch decision matches the document keys that are sent.
                RClientIdentDoc identDoc = this.SelectedIdentDoc != null ? this.SelectedIdentDoc : this.Client.ActiveIdentDocs.FirstOrDefault();
                if (identDoc != null)
                {
                    if (!string.IsNullOrWhiteSpace(identDoc.Number) || identDoc.Type.ID != 0)
                    {
                        result = true;
                    }
                }

                return result;
            }
        }

        void findClientOperationTerminateCallback(IActivity sender)
        {
            // A missing result or a null Value means no client was picked; Client and the edit
            // state then stay as they were and only the busy flag is cleared.
            IBankOperationResult result = sender.Result.ResultObject as IBankOperationResult;
            if (result != null && result.Value != null)
            {
                // A fresh RClient is loaded from the returned ID, so any fields typed before the
                // search are replaced by stored data.
                this.Client = new RClient();
                this.Client.ID = Convert.ToDecimal(result.Value);
                this.Client.Load();

                // The activity keeps the chosen person's ID and type for later steps, and the edit
                // mode is then asked from the activity.
                PhaseActivity.PhysicalPersonId = this.Client.ID;
                PhaseActivity.PhysicalPersonTypeId = this.Client.TypeID;

                IsClientChosen = true;
                EditMode = PhaseActivity.GetEditMode();

                RaisePropertyChanged(null);
            }
            IsLongAction = false;
        }

        protected override bool OnCanOkCommand(object okCommandParam)
        {
            // OK stays allowed whatever the client or mode state.
            return true;
        }
    }
}
