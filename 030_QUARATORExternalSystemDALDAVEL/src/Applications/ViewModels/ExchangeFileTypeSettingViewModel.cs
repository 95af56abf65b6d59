/*
 * Edits one exchange file type setting loaded from the single operation document of the script
 * state. OnInitialize creates and loads FileType, then validates it. Most bound properties read
 * and write FileType directly, while file name templates are copied into an observable list of
 * RObject rows whose Name edits re-run validation. CheckFileType keeps the view model's error list
 * current after changes to the encoding, to a template name or to the template list. On OK the
 * user confirms, non-empty template names are copied back into FileType, and it is saved in one
 * transaction.
 */
using System;
using System.Linq;
using System.Collections.ObjectModel;
using QUARATOR.Activity.Core;
using QUARATOR.Business.BankOperation;
using QUARATOR.Common;
using QUARATOR.ViewModel.Core;
using QUARATOR.ExternalSystem.DALDAVEL.Applications.Activities;
using System.Windows.Input;
using QUARATOR.Core;
using System.ComponentModel;
using System.Windows;
using System.Collections.Generic;

namespace QUARATOR.ExternalSystem.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// Модель представления настройки типа файла для обмена
    /// </summary>
    public class ExchangeFileTypeSettingViewModel : RBaseEditablePhaseViewModel
    {
        /// <summary>
        /// Next ID for a template row; it only grows, so IDs stay unique after deletions (add rows
        /// with IDs 0, 1, 2, delete ID 1, and the next row gets 3).
        /// </summary>
        int fileNameTemplatesCount = 0;

        /// <summary>
        /// Null until OnInitialize sets it; the pass-through properties below dereference it, so
        /// they can only be read after that.
        /// </summary>
        RExchangeFileTypeSetting fileType;

        /// <summary>
        /// Тип файла обмена
        /// </summary>
        public RExchangeFileTypeSetting FileType
        {
            get
            {
                return fileType;
            }            
            set
            {
                fileType = value;
                this.RaisePropertyChanged(() => FileType);
            }
        }

        bool isReadOnly;

        /// <summary>
        /// Признак активности кнопок отказа и сохранения 
        /// </summary>
        public bool IsReadOnly
        {
            get { return this.isReadOnly; }
            set
            {
                this.isReadOnly = value;
                this.RaisePropertyChanged(() => this.IsReadOnly);
            }
        }

        /// <summary>
        /// Картежи описывающие правила сброса нумерации файлов
        /// </summary>
        public IDictionary<RExchangeFileNumberSequenceResetModes, string> SequenceResetModes
        {
            get
            {
                // Built anew on each read; entries are ordered by SequenceResetModesSortOrder, and
                // then the dictionary is rebuilt from that sequence.
                return EnumUtility.GetDictionary<RExchangeFileNumberSequenceResetModes>(false)
                                       .OrderBy(o => SequenceResetModesSortOrder(o.Key))
                                       .ToDictionary(k => k.Key, k => k.Value);
            }
        }

        /// <summary>
        /// Картежи описывающие типы кодировок для файла
        /// </summary>
        public IDictionary<RExchangeFileEncodings, string> FileEncodings
        {
            get
            {
                return EnumUtility.GetDictionary<RExchangeFileEncodings>(false);
            }
        }

        /// <summary>
        /// Картежи описывающие возможные типы помощников подключения типа файла обмена
        /// </summary>
        public IDictionary<RExchangeFileTypeApplicattions, string> ApplicationTypes
        {
            get
            {
                return EnumUtility.GetDictionary<RExchangeFileTypeApplicattions>(false);
            }
        }
        /// <summary>
        /// Правило сброса нумерации файлов
        /// </summary>
        public RExchangeFileNumberSequenceResetModes SequenceResetMode
        {
            get
            {
                return FileType.SequenceResetRule;
            }
            set 
            {
                // Pass-through to FileType; unlike Encoding, changing it does not re-run
                // validation.
                FileType.SequenceResetRule = value; 
                this.RaisePropertyChanged(() => this.SequenceResetMode); 
            }
        }

        ObservableCollection<RObject> fileNameTemplates;

        /// <summary>
        /// Список флаговых свойств шаблонов имени файлов
        /// </summary>
        public ObservableCollection<RObject> FileNameTemplates
        {
            get
            {
                // Filled from FileType on first read, which OnInitialize triggers through
                // CheckFileType; each row is made by AddFileNameTemplate so it gets an ID and a
                // change handler.
                if (fileNameTemplates == null)
                {
                    fileNameTemplates = new ObservableCollection<RObject>();
                    foreach (string rst in FileType.FileNameTemplates)
                    {
                        AddFileNameTemplate(rst);
                    }
                }
                return fileNameTemplates;
            }
        }

        /// <summary>
        /// Выбранная кодировка файлов
        /// </summary>
        public RExchangeFileEncodings? Encoding
        {
            get
            {
                return FileType.Encoding;
            }
            set
            {
                FileType.Encoding = value;
                this.RaisePropertyChanged(() => this.Encoding);
                // Encoding is one of the checks in CheckFileType, so the error list is rebuilt
                // after each change.
                CheckFileType();
            }
        }

        /// <summary>
        /// Выбранный шаблон имени файла
        /// </summary>
        public RObject SelectedFileNameTemplate
        {
            get
            {
                return selectedFileNameTemplate;
            }
            set
            {
                selectedFileNameTemplate = value;
                this.RaisePropertyChanged(() => this.SelectedFileNameTemplate);
            }
        }

        /// <summary>
        /// Список возможных уровней ошибок для сообщения не обработанных при обмене
        /// </summary>
        public IDictionary<RNoHandleReceiveMessageErrorLevels, string> NoHandleErrorLevels
        {
            get
            {
                return EnumUtility.GetDictionary<RNoHandleReceiveMessageErrorLevels>(false);
            }
        }

        /// <summary>
        /// Выбранный уровень ошибки для сообщения не обработанного при обмене
        /// </summary>
        public RNoHandleReceiveMessageErrorLevels NoHandleErrorLevel
        {
            get
            {
                return FileType.NoHandleReceiveMessageErrorLevel;
            }
            set
            {
                FileType.NoHandleReceiveMessageErrorLevel = value;
                this.RaisePropertyChanged(() => this.NoHandleErrorLevel);
            }
        }

        public ExchangeFileTypeSettingViewModel(IActivity activity) : base(activity)
        {
            ExchangeFileTypeSettingActivity exchangeFileTypeSettingActivity = activity as ExchangeFileTypeSettingActivity;
            // A null IsReadOnlyMode counts as editable; otherwise its inner value decides.
            IsReadOnly = !exchangeFileTypeSettingActivity.IsReadOnlyMode.IsNull ? exchangeFileTypeSettingActivity.IsReadOnlyMode.Value.Value : false;
        }

        /// <summary>
        /// Команда добавить файл шаблон
        /// </summary>
        public ICommand AddFileNameTemplateCommand
        {
            get
            {
                // A new command object is returned on each read of the property.
                return new RDelegateCommand(() => this.AddFileNameTemplate());
            }
        }

        /// <summary>
        /// Команда удалить файл шаблон
        /// </summary>
        public ICommand DeleteFileNameTemplateCommand
        {
            get
            {
                // Deletion is enabled only while a template row is selected.
                return new RDelegateCommand(() => this.DeleteFileNameTemplate(), () => this.CanDeleteFileNameTemplate());
            }
        }

        /// <summary>
        /// Set only by OnCloseCommand, so that OnClose can tell a close through that command from
        /// any other close.
        /// </summary>
        bool onCloseFlag;

        protected override void OnOkCommand()
        {
            // Nothing is copied or saved unless the user answers Yes.
            if (MessageBox.Show("Сохранить настройку файлового обмена?", "Внимание", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
            {
                bool successSaving = false;

                // Clearing first makes FileType hold exactly the current non-empty names, so
                // deleted and blank rows are dropped; e.g. rows "a", "", "b" become ["a", "b"].
                // The copy stays in FileType even if the save below fails.
                FileType.FileNameTemplates.Clear();
                foreach (RObject o in FileNameTemplates)
                {
                    if (!string.IsNullOrEmpty(o.Name))
                    {
                        FileType.FileNameTemplates.Add(o.Name);
                    }
                }

                // SaveFileType reports every failure as RGeneralException, so this catch sees all
                // save errors; the base OK handling runs only after a successful save.
                try
                {
                    SaveFileType();
                    successSaving = true;
                }
                catch (RGeneralException ex)
                {
                    this.ShowErrors(ex.ErrorCollection);
                }

                if (successSaving)
                {
                    base.OnOkCommand();
                }
            }
        }

        protected override void OnCloseCommand()
        {
            this.onCloseFlag = true;
            base.OnCloseCommand();
        }

        protected override void OnClose()
        {
            // Errors left from editing are cleared first, so the script state carries at most the
            // cancel marker.
            this.ScriptState.ErrorCollection.Clear();

            if (onCloseFlag)
            {

                // Marks a close through the close command as USER_CANCEL in the script state; any
                // other close leaves the error collection empty.
                this.ScriptState.AddError("USER_CANCEL", "");
            }

            base.OnClose();
        }

        private void SaveFileType()
        {
            // The provider comes from the shared pool and is disposed by the using block; the lock
            // keeps other threads holding the same provider object out while the transaction runs.
            using (IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider())
            {
                lock (provider)
                {
                    try
                    {
                        // Begin, save and commit run in this order inside one transaction tied to
                        // the script state.
                        provider.BeginTransaction(this.ScriptState);
                        FileType.Save(provider);
                        provider.Commit();
                    }
                    catch (RGeneralException ex)
                    {
                        // Rollback runs only while a transaction is still open; the error
                        // collection is then rethrown in a new RGeneralException.
                        if (provider.IsTransactionActive)
                        {
                            provider.Rollback();
                        }
                        throw new RGeneralException(ex.ErrorCollection);
                    }
                    catch (Exception ex)
                    {
                        if (provider.IsTransactionActive)
                        {
                            provider.Rollback();
                        }

                        // Any other exception is rolled back the same way and rethrown as
                        // RGeneralException carrying its full text, so callers only have to catch
                        // RGeneralException.
                        throw new RGeneralException(ex.ToString());
                    }
                }
            }
        }

        protected override void OnInitialize()
        {
            base.OnInitialize();

            try
            {
                // Exactly one operation document is required: none raises VBS04, and more than one
                // raises OPERDOC004, both with the operation ID.
                if (this.ScriptState.OperationDocuments.Count == 0)
                {
                    throw new RGeneralException("VBS04", this.ScriptState.OPID.ToString());
                }
                if (this.ScriptState.OperationDocuments.Count > 1)
                {
                    throw new RGeneralException("OPERDOC004", this.ScriptState.OPID.ToString());
                }

                // The setting is identified by the primary object ID of that document and loaded
                // before validation, because CheckFileType reads FileType and builds the template
                // list.
                this.FileType = new RExchangeFileTypeSetting(((IDraftOperationDocument)this.ScriptState.OperationDocuments[0]).PrimaryObjectID);
                FileType.Load();
                CheckFileType();
            }
            catch (RGeneralException ex)
            {
                // On either error the errors are shown and the activity is terminated, so editing
                // never goes on with FileType missing.
                this.ShowErrors(ex);
                this.Activity.Terminate();
            }
        }

        /// <summary>
        /// Gives each reset mode its place in the list: Never 1, Daily 2, Hourly 3, Monthly 4,
        /// Permanent 5, Weekly 6; any other value gets 0 and sorts ahead of them.
        /// </summary>
        int SequenceResetModesSortOrder(RExchangeFileNumberSequenceResetModes val)
        {
            int result = 0;
            if (val == RExchangeFileNumberSequenceResetModes.Never)
            {
                result = 1;
            }
            else if (val == RExchangeFileNumberSequenceResetModes.Daily)
            {
                result = 2;
            }
            else if (val == RExchangeFileNumberSequenceResetModes.Hourly)
            {
                result = 3;
            }
            else if (val == RExchangeFileNumberSequenceResetModes.Monthly)
            {
                result = 4;
            }
            else if (val == RExchangeFileNumberSequenceResetModes.Permanent)
            {
                result = 5;
            }
            else if (val == RExchangeFileNumberSequenceResetModes.Weekly)
            {
                result = 6;
            }
            return result;
        }

        void AddFileNameTemplate()
        {
            // A new row starts with an empty name and becomes selected; it leaves validity
            // unchanged because blank names are ignored until the user types one.
            this.SelectedFileNameTemplate = AddFileNameTemplate(string.Empty);
        }

        void DeleteFileNameTemplate()
        {
            if (CanDeleteFileNameTemplate())
            {
                // The position is taken before removal so the previous row can be selected
                // afterwards; e.g. deleting the row at index 2 selects the new row at index 1,
                // while deleting the first row selects no neighbour.
                int index = FileNameTemplates.IndexOf(SelectedFileNameTemplate);
                // The handler is detached so the removed row no longer triggers validation.
                SelectedFileNameTemplate.PropertyChanged -= obj_PropertyChanged;
                FileNameTemplates.Remove(SelectedFileNameTemplate);
                if (index != -1 && index != 0)
                {
                    SelectedFileNameTemplate = FileNameTemplates[index - 1];
                }

                // Removing a row may remove the last non-empty name, so the checks are re-run.
                CheckFileType();
            }
        }

        bool CanDeleteFileNameTemplate()
        {
            return SelectedFileNameTemplate != null;
        }

        private void CheckFileType()
        {
            // Errors are rebuilt from scratch on each run, so problems that were fixed disappear.
            this.ClearErrors();

            // Encoding is required unless the application is Transit or messages are created by a
            // custom function.
            if (this.FileType.Application != RExchangeFileTypeApplicattions.Transit)
            {
                if (!this.Encoding.HasValue && this.FileType.MessageCreationMethods != RExchangeFileMessageFieldsCreationMethods.CustomFunction)
                {
                    this.AddError("Encoding", "Не задана кодировка файла");
                }
            }

            // At least one template must have a non-empty name; e.g. names "" and "x" pass, while
            // two blank rows fail.
            if (FileNameTemplates.Where(p => !String.IsNullOrEmpty(p.Name)).Count() == 0)
            {
                this.AddError("FileNameTemplates", "Не задан ни один шаблон имени файла");
            }
        }

        /// <summary>
        /// Writes to the fileNameTemplates field directly, so the FileNameTemplates getter must
        /// have created the list first; the getter's own fill loop and the add command after
        /// initialization both meet this.
        /// </summary>
        RObject AddFileNameTemplate(string value)
        {
            RObject rObject = new RObject(true);
            rObject.ID = fileNameTemplatesCount;
            rObject.Name = value;
            fileNameTemplates.Add(rObject);
            fileNameTemplatesCount++;
            // The handler re-runs CheckFileType whenever the row's Name changes.
            rObject.PropertyChanged += obj_PropertyChanged;

            return rObject;
        }
        
        RObject selectedFileNameTemplate = null;

        private void obj_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only Name changes matter, because only the name is validated and saved.
            if (e.PropertyName == "Name")
            {
                CheckFileType();
            }
        }
    }
}
