/*
 * Backs the dialog that resolves a clash for an incoming phase. It works like the operation
 * dialog: the name and ID setters check RPhaseList, record or clear messages in the errors
 * dictionary, and the commands store Ok, Cancel or Reload in Result before closing the window
 * passed in. Reload is offered only when OnlyRename is off and the user has left the phase exactly
 * as received: same name, same ID, and manual ID turned off.
 */
using System;
using System.Collections.Generic;
using QUARATOR.ViewModel.Core;
using System.Windows;
using System.Windows.Input;
using System.Collections.ObjectModel;
using QUARATOR.Core;
using System.ComponentModel;

namespace QUARATOR.Activity.TypeManager
{
    public class ConflictPhaseDialogModel : RBaseEditableViewModel, System.ComponentModel.IDataErrorInfo
    {
        #region Свойства

        private Window parentWindow;

        public Window ParentWindow
        {
            get
            {
                return parentWindow;
            }
        }

        private QUARATOR.TypeManager.ConflictResult result = QUARATOR.TypeManager.ConflictResult.Cancel;

        public QUARATOR.TypeManager.ConflictResult Result
        {
            get
            {
                return result;
            }
        }


        /// <summary>
        /// The ID received at construction; SetIDManual restores it when manual mode is turned off,
        /// and CanReload compares against it.
        /// </summary>
        private decimal oldId;

        private decimal id;

        public decimal ID
        {
            get { return id; }
            set 
            {
                id = value;
                testId();
                RaisePropertyChanged("ID");
            }
        }

        /// <summary>
        /// Phase IDs are checked with RPhaseList.
        /// </summary>
        private void testId()
        {
            // A taken ID is an error only while SetIDManual is on; otherwise the ID error is
            // cleared.
            if (SetIDManual && QUARATOR.TypeManager.RPhaseList.ExistId(id))
            {
                AddError("ID", "Этап с таким ID  существует");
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
			set 
            {
                _setIdManual = value;
                // Turning manual mode off restores OldId through the ID setter; turning it on
                // checks the current ID right away.
                if (!_setIdManual)
                {
                    ID = OldId;
                }
                testId();
                RaisePropertyChanged("SetIDManual"); 
            }
		}

        private string name = string.Empty;
        /// <summary>
        /// Copy of the constructor's name, used by CanReload to detect a rename.
        /// </summary>
        private string oldName;

        public string Name
        {
            get { return name; }
            set 
            { 
                name = value;
                // The name is always checked with -1 as the second argument; this dialog has no
                // selected conflict to pass instead.
                if (QUARATOR.TypeManager.RPhaseList.ExistName(name, -1))
                {
                    AddError("Name", "Этап с таким именем  существует");
                }
                else
                {
                    RemoveError("Name");
                }
                RaisePropertyChanged("Name");
            }
        }
        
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

        public ObservableCollection<ConflictedObject> ConflictList { get; set; }
        #endregion
        #region Конструктор

        /// <summary>
        /// Name goes through its setter so the duplicate check runs at once; oldName comes from the
        /// parameter, so it matches Name until the user edits it. ID is set before oldId, and the
        /// ID setter does not read oldId.
        /// </summary>
        public ConflictPhaseDialogModel(Window View, string Name, decimal Id, string author, ObservableCollection<ConflictedObject> ConflictList, bool OnlyRename) : base(null)
        {
            parentWindow = View;

            this.Name = Name;
            oldName = Name;
            ID = Id;
            this.oldId = Id;
            this.author = author;
            this.OnlyRename = OnlyRename;
            this.ConflictList = ConflictList;
            View.DataContext = this;
        }
        #endregion
        #region Команды

        #region Reload

        private ICommand changeCommand;

        public ICommand ChangeCommand
        {
            get
            {
                if (changeCommand == null)
                {
                    changeCommand = new RDelegateCommand(() => ReloadExe(), ()=>CanReload());
                }
                return changeCommand;
            }
        }

        private void ReloadExe()
        {
            result = QUARATOR.TypeManager.ConflictResult.Reload;
            parentWindow.Close();
        }

        private bool CanReload()
        {
            if (OnlyRename)
            {
                return false;
            }
            // Example: with the name and ID unchanged and manual ID off, Reload is enabled;
            // editing the name or turning on manual ID disables it. The two constant-name keys are
            // only present if a caller adds them through the public AddError.
            if (oldName == this.Name && this.OldId == this.ID && !this.SetIDManual && string.IsNullOrEmpty(this["SetConstantName"]) && string.IsNullOrEmpty(this["SetFileConstantName"]))
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        #endregion

        #region Базовые

        protected override void OnCloseCommand()
        {
            result = QUARATOR.TypeManager.ConflictResult.Cancel;
            ParentWindow.Close();
        }

        protected override void OnOkCommand()
        {
            result = QUARATOR.TypeManager.ConflictResult.Ok;
            ParentWindow.Close();
        }

        /// <summary>
        /// Ok is allowed exactly when no validation error is recorded.
        /// </summary>
        protected override bool OnCanOkCommand()
        {
            return string.IsNullOrEmpty(Error);
        }

        #endregion
        #endregion
        #region IDataErrorInfo

        /// <summary>
        /// At most one message per property name, keyed by the names the indexer receives.
        /// </summary>
        protected Dictionary<string, string> errors = new Dictionary<string, string>();

        /// <summary>
        /// Replacing an existing message raises no notifications; only a new key raises Error and
        /// the property.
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
        /// Does nothing for a property that has no error.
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
        /// Joins all messages, each followed by a newline; it is empty exactly when no error is
        /// recorded.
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
        /// An empty string means the property is valid for WPF binding.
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
