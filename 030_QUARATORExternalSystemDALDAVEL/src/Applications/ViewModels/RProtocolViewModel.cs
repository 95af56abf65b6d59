/*
 * Backs the protocol settings screen of an external system. The edit and create modes are plain
 * flags set from outside, and the protocol object is built on its first read, so IsCreateMode must
 * be set before that read. The OK command shows its own message-box questions instead of the
 * standard confirmation and then hands over to the base command. Saving writes the protocol only
 * in edit mode.
 */
using QUARATOR.Activity.Core;
using QUARATOR.ExternalSystem.DALDAVEL.Applications.Activities;
using QUARATOR.ViewModel.Core;
using QUARATOR.Business.ExternalSystem;
using QUARATOR.Business.FaultHandling;
using QUARATOR.BusinessFactory;
using QUARATOR.Collection;
using QUARATOR.Common;
using System.Windows;
using QUARATOR.Core;
using QUARATOR.Business.Core;
using System.Diagnostics;
using System.Windows.Controls;

namespace QUARATOR.ExternalSystem.DALDAVEL.Applications.ViewModels
{
    class RProtocolViewModel : RBaseEditablePhaseViewModel
    {
        private RProtocolActivity objActivity;
        private bool bIsEditMode;
        private bool bIsCreateMode;
        private RTypicalExternalSystemProtocol objProtocol;
        
        public RProtocolViewModel(IActivity activity)
            : base(activity)
        {
            UseStandardUserConfirmFramework = true;
            ConfirmQuestionOnOk = false;
            objActivity = (RProtocolActivity)Activity;   
        }

        /// <summary>
        /// IsReadOnly and CancelButtonText are both derived from this flag.
        /// </summary>
        public bool IsEditMode
        {
            get
            {
                return bIsEditMode;
            }
            set
            {
                bIsEditMode = value;
                RaisePropertyChanged("IsEditMode");
            }
        }

        public bool IsCreateMode
        {
            get
            {
                return bIsCreateMode;
            }
            set
            {
                // Raises no change notification. Protocol reads it only when it first builds the
                // object.
                bIsCreateMode = value;
            }
        }

        public bool IsReadOnly
        {
            get
            {
                return !IsEditMode;
            }

        }

        public bool IsDebugMode
        {
            get
            {
                return REnvironment.Current.IsDebug;
            }
        }

        public Visibility VisibilityDebug
        {
            get
            {
                if (REnvironment.Current.IsDebug)
                    return Visibility.Visible;
                else 
                    return Visibility.Collapsed;
            }
        }

        public string CancelButtonText
        {
            get
            {
                if (!IsReadOnly)
                    return "Отмена";
                else
                    return "Закрыть";
            }
        }

        public string ID
        {
            get
            {
                // The "#" placeholders drop leading zeros and print nothing for zero, so ID 42
                // shows "42" and ID 0 shows an empty string.
                return Protocol.ID.ToString("#########");
            }
        }

        public RTypicalExternalSystemProtocol Protocol
        {
            get
            {
                if (objProtocol == null)
                {
                    // Create mode makes a factory object flagged New. Otherwise a bare object gets
                    // the ID and type copied from the activity and is not loaded here; ProtocolID
                    // must have a value, or reading Value throws.
                    if (IsCreateMode)
                    {
                        objProtocol = RBusinessObjectFactory.Current.CreateObject(objActivity.ProtocolTypeID) as RTypicalExternalSystemProtocol;
                        objProtocol.New = true;
                    }
                    else
                    {
                        objProtocol = new RTypicalExternalSystemProtocol();
                        objProtocol.ID = objActivity.ProtocolID.Value;
                        objProtocol.TypeID = objActivity.ProtocolTypeID;
                    }
                }
                return objProtocol;
            }

        }

        public RStandardCollection ApplicationServerList
        {
            get
            {
                return RExternalSystem.ApplicationServers;
            }
        }
        
        public RExternalSystemGatewayList GatewaysList
        { 
            get
            {
                return RExternalSystem.ExternalSystemGateways;
            }
        }


        protected override void OnOkCommand()
        {
            bool makeSave = true;
            // The question appears only when editing a protocol with unsaved changes, and it
            // defaults to No. Answering No skips base.OnOkCommand entirely.
            if (IsEditMode && Protocol.NeedToSave)
            {
                MessageBoxResult mbResult = MessageBox.Show("Сохранить настройки протокола?", "Подтверждение операции", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No);

                if (mbResult == MessageBoxResult.No)
                    makeSave = false;
            }

            if (makeSave)
            {
                // When a new protocol is created in a debug environment, the answer sets
                // StandardRange, with Yes as the default.
                if (IsDebugMode && IsCreateMode)
                {
                    MessageBoxResult mbResult = MessageBox.Show("Сохранить настройки протокола как стандартно-поставляемые?", "Подтверждение операции", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.Yes);
                    Protocol.StandardRange = (mbResult == MessageBoxResult.Yes);
                }
              
                base.OnOkCommand();
            }
        }

        protected override void VirtOnSave(IRSaveProvider provider, object okCommandParam)
        {
            // Outside edit mode the protocol is not saved, but the base save still runs.
            if (IsEditMode)
                Protocol.Save(provider);

            base.VirtOnSave(provider, okCommandParam);
        }
    }
}
