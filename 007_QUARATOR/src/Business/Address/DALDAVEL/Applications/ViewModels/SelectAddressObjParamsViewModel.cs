/*
 * Dialog view model that asks for an owner status and address type when a template has none to
 * test with. Both start at -1, meaning not chosen. Picking a status resets the address type and
 * rebuilds the list of address types for that status. Apply checks that both are chosen, builds
 * the test results, opens the result window under this dialog's parent and closes the dialog.
 * Close only ends the dialog.
 */
using QUARATOR.Core.OperationEngine;
using QUARATOR.ViewModel.Core;
using QUARATOR.Core;
using QUARATOR.Common;
using System.Windows.Input;
using QUARATOR.Business.Address.DALDAVEL.Applications.Activities;

namespace QUARATOR.Business.Address.DALDAVEL.Applications.ViewModels
{
    internal class SelectAddressObjParamsViewModel : RBaseEditableViewModel
    {
        #region Constructors

        public SelectAddressObjParamsViewModel(Activity.Core.IActivity activity,RAddressTemplate AddressTemplate,bool IsEditMode)
            : base(activity)
        {
            this.AddressTemplate = AddressTemplate;
            this.IsEditMode = IsEditMode;
            this.Title = "Введите параметры объекта адреса";
            _MemberStatus = -1;
            nAddressType = -1;
        }



        #endregion Constructors

        #region Protected Methods

        private RAddressTemplate AddressTemplate{get;set;}
        private bool IsEditMode { get; set; }

        private decimal _MemberStatus;
        public decimal MemberStatus
        {
            get { return _MemberStatus; }
            set 
            {
                // A new status invalidates the chosen address type, so it goes back to -1. A fresh
                // OwnerAddressTypes list for the new status replaces the old one, and the change
                // notice lets a bound list refresh.
                _MemberStatus = value;
                nAddressType = -1;
                _AddressTypes = new OwnerAddressTypes(this.MemberStatus);
                NotifyPropertyChanged("AddressTypes");
            }
        }

        private decimal nAddressType;
        public decimal AddressType
        {
            get { return nAddressType; }
            set { nAddressType = value; }
        }

        private OwnerAddressTypes _AddressTypes;
        public OwnerAddressTypes AddressTypes
        {
            get 
            {
                // Built on first read for the current status, unless the MemberStatus setter has
                // already built it.
                if (_AddressTypes == null)
                {
                    _AddressTypes = new OwnerAddressTypes(MemberStatus);
                }
                return _AddressTypes; 
            }
        }

        private RDelegateCommand m_OkCommand;
        public ICommand OkCommand
        {
            get
            {
                if (m_OkCommand == null)
                {
                    lock (SyncObject)
                    {
                        if (m_OkCommand == null)
                        {
                            m_OkCommand = new RDelegateCommand(OnApplyCommand);
                        }
                    }
                }
                return m_OkCommand;
            }
        }

        private RDelegateCommand m_CloseCommand;
        public ICommand CloseCommand
        {
            get
            {
                if (m_CloseCommand == null)
                {
                    lock (SyncObject)
                    {
                        if (m_CloseCommand == null)
                        {
                            m_CloseCommand = new RDelegateCommand(OnCloseCommand);
                        }
                    }
                }
                return m_CloseCommand;
            }
        }

        private void OnApplyCommand()
        {
            RErrorCollection vErrors = new RErrorCollection();
            // Both checks run before anything is shown, so a user who chose neither value sees two
            // errors.
            if (MemberStatus == -1)
            {
                vErrors.Add(new RError("", "Не задан тип объекта"));
            }
            if (AddressType == -1)
            {
                vErrors.Add(new RError("", "Не задан тип адреса"));
            }
            if (vErrors.Count > 0)
            {
                this.ShowErrors(vErrors);
                return;
            }
            // The result window is added to the parent activity rather than to this one, so it
            // stays open after Terminate closes this dialog.
            TestTemplateAddress test = new TestTemplateAddress(AddressTemplate, MemberStatus, AddressType, IsEditMode);
            Activity.Core.IActivity activity = new AddressTemplateTestActivity(test);
            activity.Start();
            this.Activity.Parent.AddChildActivity(activity);
            Activity.Terminate();
        }

        private void OnCloseCommand()
        {
            //Результат-отмена
            Activity.Terminate();
        }


        #endregion Protected Methods
    }
}
