/*
 * View model for an editing phase that lists an external system's message handlers, along with the
 * gateway and application server lists. The external system object is created lazily from the
 * first operation document's primary object ID and type. OK is enabled only while that object
 * reports unsaved changes. OK then asks the user a Yes/No question and passes control to the base
 * OK handling only on Yes. VirtOnSave writes the external system through the supplied save
 * provider.
 */
using System;
using System.Data.SqlClient;
using System.Linq.Expressions;
using System.Windows;
using QUARATOR.Activity.Core;
using QUARATOR.Business.BankOperation;
using QUARATOR.Business.ExternalSystem;
using QUARATOR.Collection;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.ViewModel.Core;
namespace QUARATOR.ExternalSystem.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// без редактирования , список сообщений внешней системы с их признаками и параметрами + оставить
    /// ссылки на окна с параметрами (галочка 'прочитанно')
    /// </summary>
    class MessageHandlerListViewModel : RBaseEditablePhaseViewModel
    {
        public MessageHandlerListViewModel(IActivity activity)
            : base(activity)
        {
            // The standard confirmation framework stays on, but its own question is turned off
            // because OnOkCommand shows its own Yes/No prompt.
            UseStandardUserConfirmFramework = true;
            ConfirmQuestionOnOk = false;
            Enabled = true;
        }

        protected override bool OnCanOkCommand()
        {
            // Reading ExternalSystem here creates the object on first access, so this check also
            // triggers its construction.
            return ExternalSystem.NeedToSave;
        }

        protected override void OnOkCommand()
        {
            // With nothing to save, the base OK handling runs straight away and no question is
            // asked.
            if (!ExternalSystem.NeedToSave)
            {
                base.OnOkCommand();
                return;
            }
            MessageBoxResult isSave = MessageBox.Show("Сохранить изменения в обработчиках сообщений внешней системы?", "Подтверждение операции",
                    MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No);
            // No is the default button, and any answer other than Yes skips the base OK handling,
            // so nothing is saved.
            if (isSave == MessageBoxResult.Yes)
            {
                base.OnOkCommand();
            }
        }

        protected override void VirtOnSave(IRSaveProvider provider, object okCommandParam)
        {
            ExternalSystem.Save(provider);
        }

        private RNamedNullableValueListBase objTypicalOperationParameterList;

        /// <summary>
        /// список параметров для формирования типовой операции
        /// </summary>
        public RNamedNullableValueListBase TypicalOperationParameterList
        {
            get
            {
                if (objTypicalOperationParameterList == null)
                {
                    // The list is built once and always holds exactly one FLAGS entry.
                    objTypicalOperationParameterList = new RNamedNullableValueList();
                    RNamedNullableValue nv = new RNamedNullableValue(
                            "FLAGS",
                            new NumberWrapper(512));

                    objTypicalOperationParameterList.Add(nv);
                }

                return objTypicalOperationParameterList;
            }
        }

        private Boolean bEnabled;
        public Boolean Enabled
        {
            get
            {
                return bEnabled;
            }
            set
            {
                bEnabled = value;
                RaisePropertyChanged("Enabled");
            }
        }

        /// <summary>
        /// Both lists come from static members of RExternalSystem, not from the instance this view
        /// model edits.
        /// </summary>
        public RExternalSystemGatewayList ExternalSystemGatewayList
        {
            get
            {
                return RExternalSystem.ExternalSystemGateways;
            }
        }

        public RStandardCollection ApplicationServerList
        {
            get
            {
                return RExternalSystem.ApplicationServers;
            }
        }
        private RExternalSystem objExternalSystem;
        public RExternalSystem ExternalSystem
        {
            get
            {
                if (objExternalSystem == null)
                {
                    // Precondition: ScriptState must hold at least one operation document, and the
                    // first one must implement IDraftOperationDocument, otherwise the index or the
                    // cast throws.
                    objExternalSystem = new RExternalSystem();
                    objExternalSystem.ID = ((IDraftOperationDocument)ScriptState.OperationDocuments[0]).PrimaryObjectID;
                    objExternalSystem.TypeID = ScriptState.OperationDocuments[0].PrimaryObjectTypeID;
                }

                return objExternalSystem;
            }
        }
    }
}
