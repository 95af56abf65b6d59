/*
 * Backs the WPF dialog that resolves a clash between an incoming operation and existing ones. The
 * user edits the name and ID, answers the constant-name questions, can pick an entry of
 * ConflictList to reload, and closes the dialog with Ok, Cancel or Reload, which is then read from
 * Result. Each editable setter checks its value against ROperationList and then adds or clears a
 * message in the errors dictionary. That dictionary feeds IDataErrorInfo, so bound controls show
 * the message, and Error must be empty before Ok is allowed. The constructor makes the model the
 * DataContext of the passed window, and every command closes that same window.
 */
using System;
using System.Collections.Generic;
using QUARATOR.ViewModel.Core;
using System.Windows;
using System.Windows.Input;
using QUARATOR.Core;
using System.Collections.ObjectModel;
using System.ComponentModel;
using QUARATOR.Business.TypeManager;

namespace QUARATOR.Activity.TypeManager
{
    public class ConflictOperationDialogModel : RBaseEditableViewModel, System.ComponentModel.IDataErrorInfo
    {
        #region Свойства
        /// <summary>
        /// Set only when the current selection is a ConflictedObject; for any other selection it is
        /// null, which disables ChangeCommand and makes SelectedOperationID null.
        /// </summary>
        private ConflictedObject _selectedConflictedOperation;

        /// <summary>
        /// Null when nothing is selected or the selection is not a ConflictedObject; TestName turns
        /// that null into -1.
        /// </summary>
        public decimal? SelectedOperationID
        {
            get
            {
                if (_selectedConflictedOperation != null)
                {
                    return _selectedConflictedOperation.ID;
                }
                return null;
            }
        }

        private object _selectedOperation;

        public object SelectedOperation
        {
            get { return _selectedOperation; }
            // The as-cast accepts any bound value without throwing. The name is checked again
            // because TestName passes the selected ID to ExistName, so a new selection can change
            // whether the current name counts as a duplicate.
            set 
            { 
                _selectedOperation = value; 
                _selectedConflictedOperation = _selectedOperation as ConflictedObject;
                TestName();
            }
        }


        private Window _parentWindow;

        public Window ParentWindow
        {
            get
            {
                return _parentWindow;
            }
        }

        /// <summary>
        /// Starts as Cancel, so a window closed by any route that does not go through a command
        /// still reports Cancel.
        /// </summary>
        private QUARATOR.TypeManager.ConflictResult _result = QUARATOR.TypeManager.ConflictResult.Cancel;

        public QUARATOR.TypeManager.ConflictResult Result
        {
            get
            {
                return _result;
            }
        }


        private decimal _id;

        public decimal ID
        {
            get { return _id; }
            set 
            {
                _id = value;
                testId();
                RaisePropertyChanged("ID");
            }
        }

        /// <summary>
        /// A taken ID is an error only while SetIDManual is on; when it is off, the ID error is
        /// cleared whatever the value is.
        /// </summary>
        private void testId()
        {
            if (SetIDManual && QUARATOR.TypeManager.ROperationList.ExistId(_id))
            {
                AddError("ID", "Операция с таким ID  существует");
            }
            else
            {
                RemoveError("ID");
            }
        }
		
	
		private bool _setIdManual;

		public bool SetIDManual
		{
			get { return _setIdManual; }
			// Turning manual mode off puts OldId back through the ID setter, and its testId call
			// already clears the error. Turning it on keeps the current ID and checks it at once,
			// so an ID that is already taken is flagged immediately.
			set 
            {
                _setIdManual = value;
                if (!_setIdManual)
                {
                    ID = OldId;
                }
                testId();
                RaisePropertyChanged("SetIDManual"); 
            }
		}

        private string _name = string.Empty;

        public string Name
        {
            get { return _name; }
            set 
            {
                _name = value;
                TestName();
                RaisePropertyChanged("Name");
            }
        }

        /// <summary>
        /// The second argument is the selected conflict's ID, or -1 when none is selected.
        /// </summary>
        private void TestName()
        {
            var id = SelectedOperationID ?? -1;
            if (QUARATOR.TypeManager.ROperationList.ExistName(_name, id))
            {
                AddError("Name", "Операция с таким именем  существует");
            }
            else
            {
                RemoveError("Name");
            }
        }

        public List<string> ConstantNames
        {
            get { return QUARATOR.TypeManager.ROperationList.ConstantNames; }
        }
        
        private string _constantName;

        public string ConstantName
        {
            get { return _constantName; }
            // The "<Нет>" entry of the picker is stored as an empty string; any other value, null
            // included, is stored as given.
            set 
            {
                if (value != "<Нет>") 
                {
                    _constantName = value;
                }
                else
                {
                    _constantName = string.Empty;
                }
                RaisePropertyChanged("ConstantName");
            }
        }
        
        private decimal oldId;

        internal decimal OldId
        {
            get { return oldId; }
        }
        
        private string author;

        public string Author
        {
            get { return author; }
        }

        public bool OnlyRename { get; set; }
        public bool ConflintConstantName1 { get; set; }
        public bool ConflintConstantName2 { get; set; }
        
        /// <summary>
        /// Null means the user has not answered yet; when ConflintConstantName1 is set, null is an
        /// error.
        /// </summary>
        private bool? setConstantName =  null;
	
	    public bool? SetConstantName
	    {
		    get { return setConstantName; }
		    set 
            { 
                setConstantName = value;
                // Example: with ConflintConstantName1 true, assigning null adds a
                // "SetConstantName" error and assigning true or false clears it. The rule runs
                // only inside this setter, so the constructor assigns null on purpose to seed the
                // error.
                if (ConflintConstantName1 && setConstantName == null)
                {
                    AddError("SetConstantName", "Необходимо установить значение");
                }
                else
                {
                    RemoveError("SetConstantName");
                }
                RaisePropertyChanged("SetConstantName");
            }
	    }

        private bool? setFileConstantName = null;

        public bool? SetFileConstantName
        {
            get { return setFileConstantName; }
            set
            {
                setFileConstantName = value;
                if (ConflintConstantName2 && setFileConstantName == null)
                {
                    AddError("SetFileConstantName", "Необходимо установить значение");
                }
                else
                {
                    RemoveError("SetFileConstantName");
                }
                RaisePropertyChanged("SetFileConstantName");
            }
        }
        
        public ObservableCollection<ConflictedObject> ConflictList { get; set; }
        #endregion
        #region Конструктор

        /// <summary>
        /// Order matters. Name and ID go through their setters so that validation runs. The
        /// conflict flags are set before the two null assignments so that those setters can see
        /// them. _constantName is written directly, which skips the "&lt;Нет&gt;" mapping and
        /// raises no notification.
        /// </summary>
        public ConflictOperationDialogModel(Window view, string name, decimal id, string constantName, string author, ObservableCollection<ConflictedObject> conflictList, bool conflintConstantName1, bool conflintConstantName2, bool onlyRename) : base(null)
        {
            _parentWindow = view;

            Name = name;
            ID = id;
            oldId = id;
            this.author = author;

            ConflintConstantName1 = conflintConstantName1;
            ConflintConstantName2 = conflintConstantName2;
            SetConstantName = null;
            SetFileConstantName = null;
            OnlyRename = onlyRename;
            _constantName = constantName;
            this.ConflictList = conflictList;
            view.DataContext = this;
        }
        #endregion
        #region Команды

        #region Reload

        private ICommand _changeCommand;

        public ICommand ChangeCommand
        {
            get
            {
                if (_changeCommand == null)
                {
                    // Created on first access; it can run only while a ConflictedObject is
                    // selected (see CanReload).
                    _changeCommand = new RDelegateCommand(()=> ReloadExe(), ()=>CanReload());
                }
                return _changeCommand;
            }
        }

        /// <summary>
        /// Result is set before the window closes, so code that reads Result after the dialog
        /// returns sees Reload.
        /// </summary>
        private void ReloadExe()
        {
            _result = QUARATOR.TypeManager.ConflictResult.Reload;
            _parentWindow.Close();
        }

        private bool CanReload()
        {
            if (_selectedConflictedOperation == null)
            {
                return false;
            }
            return true;
        }
        #endregion

        #region Базовые

        protected override void OnCloseCommand()
        {
            _result = QUARATOR.TypeManager.ConflictResult.Cancel;
            ParentWindow.Close();
        }

        protected override void OnOkCommand()
        {
            _result = QUARATOR.TypeManager.ConflictResult.Ok;
            ParentWindow.Close();
        }

        /// <summary>
        /// Example: if Error is empty but ExistName(_name, -1) returns true, Ok stays disabled. If
        /// Error is not empty, the list is not queried at all.
        /// </summary>
        protected override bool OnCanOkCommand()
        {
            bool result = string.IsNullOrEmpty(Error);
            if (result)
            {
                result = !QUARATOR.TypeManager.ROperationList.ExistName(_name, -1);
            }
            return result;
        }

        #endregion
        #endregion
        #region IDataErrorInfo

        /// <summary>
        /// Holds at most one message per property name, keyed by the same names that the indexer
        /// receives.
        /// </summary>
        protected Dictionary<string, string> errors = new Dictionary<string, string>();

        /// <summary>
        /// Replacing the message of a property that already has an error changes only the text and
        /// raises no notifications; only a new key raises Error and the property itself.
        /// </summary>
        public void AddError(string PropertyName, string Error)
        {
            if (errors.ContainsKey(PropertyName))
            {
                errors[PropertyName] = Error;
            }
            else
            {
                errors.Add(PropertyName, Error);
                RaisePropertyChanged("Error");
                RaisePropertyChanged(PropertyName);
            }
        }

        /// <summary>
        /// Does nothing when the property has no error, so it is cheap to call on every validation
        /// pass.
        /// </summary>
        public void RemoveError(string PropertyName)
        {
            if (errors.ContainsKey(PropertyName))
            {
                errors.Remove(PropertyName);
                RaisePropertyChanged(PropertyName);
                RaisePropertyChanged("Error");
            }
        }

        /// <summary>
        /// Joins all messages, each followed by a newline; for example, two errors give "A\nB\n".
        /// The result is empty exactly when there are no errors, which is what OnCanOkCommand
        /// tests.
        /// </summary>
        public string Error
        {
            get
            {
                string error = string.Empty;
                foreach (string key in errors.Keys)
                {
                    error += errors[key] + Environment.NewLine;
                }
                return error;
            }
        }

        /// <summary>
        /// Returns an empty string for a property without an entry, which WPF binding treats as
        /// valid.
        /// </summary>
        public string this[string propertyName]
        {
            get
            {
                if (errors.ContainsKey(propertyName))
                {
                    return errors[propertyName];
                }
                return string.Empty;
            }
        }
        #endregion
    }
}
