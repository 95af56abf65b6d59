using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using QUARATOR.Activity.Core;
using QUARATOR.Core;
using QUARATOR.TypeManager;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.Activity.TypeManager
{
    /// <summary>
    /// Model of the dialog shown when a loaded condition tree clashes with one in the database:
    /// Ok saves it as a new tree (MadeNew, under the name and, if set by hand, the ID entered),
    /// Change overwrites the existing tree (ChangeExisting), Close cancels. Repeat asks to apply the
    /// answer to every following clash of the same load.
    /// </summary>
    public class ConflictConditionTreeDialogModel : RBaseEditableViewModel
    {
        private readonly Window _parentWindow;
        private readonly decimal _oldId;
        private readonly string _oldName;
        private ConflictResult _result = ConflictResult.Cancel;
        private decimal _id;
        private bool _setIdManual;
        private string _name = string.Empty;
        private ICommand _changeCommand;

        public ConflictConditionTreeDialogModel(Window view, string name, decimal id)
            : base((IActivity)null)
        {
            _parentWindow = view;
            Name = name;
            _oldName = name;
            ID = id;
            _oldId = id;
            view.DataContext = this;
        }

        /// <summary>
        /// Apply the same answer to the following clashes without asking.
        /// </summary>
        public bool Repeat { get; set; }

        /// <summary>
        /// Cancel until a command closes the window.
        /// </summary>
        public ConflictResult Result
        {
            get { return _result; }
        }

        public decimal ID
        {
            get { return _id; }
            set
            {
                _id = value;
                TestId();
                RaisePropertyChanged("ID");
            }
        }

        /// <summary>
        /// Turning manual entry off puts the loaded ID back.
        /// </summary>
        public bool SetIDManual
        {
            get { return _setIdManual; }
            set
            {
                _setIdManual = value;
                if (!_setIdManual)
                {
                    ID = _oldId;
                }
                TestId();
                RaisePropertyChanged("SetIDManual");
            }
        }

        public string Name
        {
            get { return _name; }
            set
            {
                _name = value;
                if (RConditionTreeList.ExistName(_name, -1))
                {
                    AddError("Name", "Дерево с таким именем существует");
                }
                else
                {
                    RemoveError("Name");
                }
                RaisePropertyChanged("Name");
            }
        }

        private void TestId()
        {
            if (SetIDManual && RConditionTreeList.ExistId(_id))
            {
                AddError("ID", "Дерево с таким ID существует");
            }
            else
            {
                RemoveError("ID");
            }
        }

        /// <summary>
        /// Overwrites the existing tree; allowed only while the name and ID stay as loaded.
        /// </summary>
        public ICommand ChangeCommand
        {
            get
            {
                return _changeCommand ?? (_changeCommand = new RDelegateCommand(() => Close(ConflictResult.ChangeExisting), () => CanChange()));
            }
        }

        private bool CanChange()
        {
            return _oldName == Name && _oldId == ID && !SetIDManual;
        }

        protected override bool OnCanOkCommand()
        {
            return String.IsNullOrEmpty(((IDataErrorInfo)this).Error);
        }

        protected override void OnOkCommand()
        {
            Close(ConflictResult.MadeNew);
        }

        protected override void OnCloseCommand()
        {
            Close(ConflictResult.Cancel);
        }

        private void Close(ConflictResult result)
        {
            _result = result;
            _parentWindow.Close();
        }
    }
}
