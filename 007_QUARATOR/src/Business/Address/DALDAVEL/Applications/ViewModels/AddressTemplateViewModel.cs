/*
 * Edits an address template: an ordered list of TypeContent rows in
 * AddressTemplate.TemplateStrings, shown in the first DataGrid of the activity's view. Row
 * commands add, remove and reorder rows and act on the grid's current selection. Validate checks
 * the header fields and rows, runs the composed template string through the TestAddressTemplate
 * service and stores the string on success. OK and Test both go through Validate first. Test then
 * opens a result window directly or, when owner status or address type is missing, a dialog that
 * asks for them. Saving writes the template only in edit mode.
 */
using System;
using System.Collections.Generic;
using QUARATOR.Core.OperationEngine;
using QUARATOR.ViewModel.Core;
using QUARATOR.Core;
using QUARATOR.Common;
using System.Windows.Controls;
using QUARATOR.View.Core;
using System.Windows.Input;
using QUARATOR.Business.Address.DALDAVEL.Applications.Activities;
using System.Security.Permissions;
using System.Security;
using QUARATOR.Business.Address.DALDAVEL.Applications.Presentation;
using QUARATOR.View.Core.BaseControls;
using System.Windows;

namespace QUARATOR.Business.Address.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// Класс модели активности для Шаблонов адресов
    /// </summary>
    internal class AddressTemplateViewModel : QUARATOR.ViewModel.Core.RBaseEditablePhaseViewModel
    {
        #region Constructors

        public AddressTemplateViewModel(Activity.Core.IActivity activity)
            : base(activity)
        {
            UseStandardUserConfirmFramework = true;
            ConfirmQuestionOnOk = false;
        }

        #endregion Constructors

        #region Protected Methods
        /// <summary>
        /// Looked up again on every access by searching the view for its first DataGrid. This
        /// assumes the owning activity is an AddressTemplateActivity whose View is an
        /// AddressTemplateView. Every row command reads SelectedIndex or SelectedItem from it.
        /// </summary>
        private DataGrid dataGrid
        {
            get
            {
                AddressTemplateActivity activity = this.Activity as AddressTemplateActivity;
                AddressTemplateView view = activity.View as AddressTemplateView;
                return Helper.FindFirstChildElement<DataGrid>(view);
            }
        }
        private RAddressTemplate _AddressTemplate;
        public RAddressTemplate AddressTemplate
        {
            get
            {
                // Created once, on first access, with the IsNew and IsEnabled values current at
                // that moment. IsNew and IsEditMode must therefore be set before anything reads
                // AddressTemplate; later changes do not reach the object already built.
                if (_AddressTemplate == null)
                {
                    _AddressTemplate = new RAddressTemplate(this.IsNew, this.IsEnabled);
                    // For an existing template the ID and type ID come from the first operation
                    // document, so that document must exist.
                    if (!IsNew)
                    {
                        _AddressTemplate.ID = ScriptState.OperationDocuments[0].PrimaryObjectID;
                        _AddressTemplate.TypeID = ScriptState.OperationDocuments[0].PrimaryObjectTypeID;
                    }
                }
                return _AddressTemplate;
            }
        }
        public bool IsNew
        {
            get {return bIsNew;}
            set { bIsNew = value; RaisePropertyChanged("IsNew"); }
        }
        private bool bIsNew = false;
        public bool NotIsNew
        {
            get { return !this.IsNew; }
        }
        public bool IsEditMode
        {
            get { return bIsEditMode; }
            set {
                    bIsEditMode = value;
                    RaisePropertyChanged("IsEditMode");
            }
        }
        private bool bIsEditMode = false;

        /// <summary>
        /// Both IsReadOnly and IsEnabled are derived from IsEditMode, so IsEnabled always equals
        /// IsEditMode.
        /// </summary>
        public bool IsReadOnly
        {
            get { return !IsEditMode; }
        }
        public bool IsEnabled
        {
            get { return !IsReadOnly; }
        }
        public bool IsDebugMode
        {
            get { return REnvironment.Current.IsDebug; }
        }

        public string CancelButtonText
        {
            get
            {
                if (this.IsReadOnly)
                    return "Закрыть";
                else
                    return "Отменить";
            }
        }
        private RDelegateCommand m_TestCommand;
        /// <summary>
        /// Команда теста шаблона
        /// </summary>
        public ICommand TestCommand
        {
            get
            {
                // Created lazily with double-checked locking on SyncObject. The outer check skips
                // the lock once the command exists. The inner check stops two threads that both
                // passed the outer check from creating two commands. The other command properties
                // below follow the same pattern.
                if (m_TestCommand == null)
                {
                    lock (SyncObject)
                    {
                        if (m_TestCommand == null)
                        {
                            m_TestCommand = new RDelegateCommand(OnTestCommand);
                        }
                    }
                }
                return m_TestCommand;
            }
        }

        private RDelegateCommand m_AddTypeCommand;
        /// <summary>
        /// Команда добавления поля в шаблон
        /// </summary>
        public ICommand AddTypeCommand
        {
            get
            {
                if (m_AddTypeCommand == null)
                {
                    lock (SyncObject)
                    {
                        if (m_AddTypeCommand == null)
                        {
                            m_AddTypeCommand = new RDelegateCommand(OnAddTypeCommand);
                        }
                    }
                }
                return m_AddTypeCommand;
            }
        }

        private RDelegateCommand m_AddFieldCommand;
        /// <summary>
        /// Команда добавления поля
        /// </summary>
        public ICommand AddFieldCommand
        {
            get
            {
                if (m_AddFieldCommand == null)
                {
                    lock (SyncObject)
                    {
                        if (m_AddFieldCommand == null)
                        {
                            m_AddFieldCommand = new RDelegateCommand(OnAddFieldCommand);
                        }
                    }
                }
                return m_AddFieldCommand;
            }
        }

        private RDelegateCommand m_DeleteFieldCommand;
        /// <summary>
        /// Команда удаления поля
        /// </summary>
        public ICommand DeleteFieldCommand
        {
            get
            {
                if (m_DeleteFieldCommand == null)
                {
                    lock (SyncObject)
                    {
                        if (m_DeleteFieldCommand == null)
                        {
                            m_DeleteFieldCommand = new RDelegateCommand(OnDeleteFieldCommand);
                        }
                    }
                }
                return m_DeleteFieldCommand;
            }
        }
        private RDelegateCommand m_DeleteTypeCommand;
        /// <summary>
        /// Команда удаления поля из шаблона
        /// </summary>
        public ICommand DeleteTypeCommand
        {
            get
            {
                if (m_DeleteTypeCommand == null)
                {
                    lock (SyncObject)
                    {
                        if (m_DeleteTypeCommand == null)
                        {
                            m_DeleteTypeCommand = new RDelegateCommand(OnDeleteTypeCommand);
                        }
                    }
                }
                return m_DeleteTypeCommand;
            }
        }

        

        private RDelegateCommand m_UpCommand;
        public ICommand UpCommand
        {
            get
            {
                if (m_UpCommand == null)
                {
                    lock (SyncObject)
                    {
                        if (m_UpCommand == null)
                        {
                            m_UpCommand = new RDelegateCommand(OnUpCommand);
                        }
                    }
                }
                return m_UpCommand;
            }
        }

        private RDelegateCommand m_DownCommand;
        public ICommand DownCommand
        {
            get
            {
                if (m_DownCommand == null)
                {
                    lock (SyncObject)
                    {
                        if (m_DownCommand == null)
                        {
                            m_DownCommand = new RDelegateCommand(OnDownCommand);
                        }
                    }
                }
                return m_DownCommand;
            }
        }

        /// <summary>
        /// Text of the field picked for insertion; OnAddFieldCommand appends it to the selected
        /// row.
        /// </summary>
        public string SelectedField{get;set;} 

        private void OnAddFieldCommand()
        {
            // Nothing happens when no field is picked or no grid row is selected. The field text
            // is appended with no separator: a row holding "ab" plus the field "cd" becomes
            // "abcd".
            if (SelectedField == null || SelectedField == "" || dataGrid.SelectedIndex == -1)
                return;
            TypeContent tp = dataGrid.SelectedItem as TypeContent;
            tp.Content += SelectedField;
        }
        private void OnDeleteFieldCommand()
        {
            if (dataGrid.SelectedIndex == -1)
                return;
            TypeContent tp = dataGrid.SelectedItem as TypeContent;
            // Only the row's content is cleared and the row stays in the template, unlike
            // DeleteTypeCommand, which removes the row.
            tp.Content = "";
        }
        private void StartTestActivity()
        {
        }
        /// <summary>
        /// Тест нового шаблона
        /// </summary>
        private void OnTestCommand()
        {
            // Validate shows its own errors. On success it also refreshes
            // AddressTemplate.AddressTemplate from the rows before the test starts.
            if (!Validate())
                return;
            // -1 is the ID of the OwnerTypeList placeholder entry. When both values are set, the
            // test uses the template's own owner status and address type. Otherwise
            // SelectAddressObjParamsActivity asks the user for them and starts the test itself.
            if (AddressTemplate.MemberStatus != -1 && AddressTemplate.AddressType != -1)
            {
                
                TestTemplateAddress test = new TestTemplateAddress(AddressTemplate, IsEditMode);
                Activity.Core.IActivity activity = new AddressTemplateTestActivity(test);
                activity.Start();
                this.Activity.AddChildActivity(activity);
            }
            else
            {
                //Окно ввода параметров объекта адреса
                Activity.Core.IActivity activity = new SelectAddressObjParamsActivity(AddressTemplate, IsEditMode);
                activity.Start();
                this.Activity.AddChildActivity(activity);
            }
            
        }

        private void OnAddTypeCommand()
        {
            // An empty list gets the row as its only item. With rows but no selection, the row is
            // inserted at index 1, after the first row. Otherwise it goes directly below the
            // selection: selected index 2 puts it at 3. The new row is then selected so later
            // commands act on it.
            TypeContent tc = new TypeContent(true);
            if (AddressTemplate.TemplateStrings.Count == 0)
                AddressTemplate.TemplateStrings.Add(tc);
            else if (dataGrid.SelectedIndex == -1)
                AddressTemplate.TemplateStrings.Insert(1, tc);
            else
                AddressTemplate.TemplateStrings.Insert(dataGrid.SelectedIndex + 1, tc);
            dataGrid.SelectedItem = tc;
        }

        private void OnDeleteTypeCommand()
        {
            if (dataGrid.SelectedIndex == -1)
                return;
            TypeContent ts = dataGrid.SelectedItem as TypeContent;
            // Rows not flagged IsNew are removed only after a Yes/No question; new rows are
            // removed without asking.
            if (!ts.IsNew)
            {
                MessageBoxServiceResult result = ShowMessageWindow("Вы действительно хотите удалить это поле из шаблона адреса?", "Вопрос", MessageBoxServiceButton.YesNo, MessageBoxServiceImage.Question);
                {
                    if (result == MessageBoxServiceResult.No) return;
                }
            }
            AddressTemplate.TemplateStrings.Remove(ts);
        }

        private void OnUpCommand()
        {
            if (dataGrid.SelectedIndex == -1)
                return;
            // The first row cannot move up. Otherwise Move shifts the selected row one place up,
            // so index 3 goes to 2.
            if (dataGrid.SelectedIndex == 0)
                return;
            AddressTemplate.TemplateStrings.Move(dataGrid.SelectedIndex, dataGrid.SelectedIndex - 1);
        }

        private void OnDownCommand()
        {
            if (dataGrid.SelectedIndex == -1)
                return;
            // The last row, at index Count - 1, cannot move down. With 5 rows, a selection at
            // index 4 is left as is.
            if (dataGrid.SelectedIndex == AddressTemplate.TemplateStrings.Count - 1)
                return;
            AddressTemplate.TemplateStrings.Move(dataGrid.SelectedIndex, dataGrid.SelectedIndex + 1);
        }

        /// <summary>
        /// Проверка правильности значений
        /// </summary>
        private bool Validate()
        {
            // Every check runs and adds to one error list, so the user sees all problems at once.
            // The result is true only when the list stays empty.
            bool bResult = true;
            RErrorCollection errors = new RErrorCollection();
            if (IsNew)
            {
                // The description is required only for a new template.
                if (AddressTemplate.Name == null || AddressTemplate.Name == "")
                    errors.Add(new RError("", "Не задано описание шаблона"));
            }
            // Address type is required when the owner status is set; the error is added only
            // when the owner has more than one address type.
            if (AddressTemplate.MemberStatus > 0)
            {
                if (AddressTemplate.AddressType == -1)
                {
                    if (AddressTemplate.AddressTypes.Count > 1)
                        errors.Add(new RError("", "Не задан тип адреса"));
                }
            }
            
            if (AddressTemplate.TemplateStrings.Count == 0)
                errors.Add(new RError("", "Не задано ни одно поле в шаблоне"));
            // Each row without a type code adds its own error, so two such rows give the message
            // twice.
            foreach (TypeContent tc in AddressTemplate.TemplateStrings)
            {
                
                if (tc.Type == null || tc.Type == "")
                        errors.Add(new RError("", "Не задан тип поля"));
            }
            // The server check runs only when there are rows. Any text in the error or
            // error-parameter output rejects the composed string. Only a passing string is written
            // back to AddressTemplate.AddressTemplate.
            if (AddressTemplate.TemplateStrings.Count > 0)
            {
                string sTemplate = AddressTemplate.GetAddressTemplate();
                TestAddressTemplate testTemplate = new TestAddressTemplate(sTemplate);
                testTemplate.Execute();
                if (testTemplate.P_ERROR != "" || testTemplate.P_ERROR_PARAM != "")
                    errors.Add(new RError("", String.Format("Ошибка SQL-запроса. Строка маски: {0}", sTemplate)));
                else
                    AddressTemplate.AddressTemplate = sTemplate;
            }
            bResult = errors.Count == 0;
            if (errors.Count > 0)
                this.ShowErrors(errors);
            return bResult;
        }

        protected override void OnOkCommand()
        {
            // The base OK handling runs only when Validate passes.
            if (Validate())
                base.OnOkCommand();
        }
        #endregion Protected Methods

        #region IRBaseSaveableViewModel Members

        /// <summary>
        /// Метод отвечает за сохранение объектов в базу данных
        /// </summary>
        /// <param name="provider">Провайдер использующийся для сохранения объекта в БД </param>
        protected override void VirtOnSave(IRSaveProvider provider, object okCommandParam)
        {
            // Only edit mode writes the template through the provider; the base save step runs in
            // every mode.
            if (IsEditMode)
                AddressTemplate.Save(provider);
            base.VirtOnSave(provider, okCommandParam);
        }

        #endregion
    }
}
