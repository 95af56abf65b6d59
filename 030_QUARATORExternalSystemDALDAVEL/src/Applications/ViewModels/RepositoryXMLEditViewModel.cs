/*
 * Edits a stored XML repository document. The constructor reads the read-only and copy flags from
 * the activity's parameters. OnInitialize then either starts a blank document when there are no
 * operation documents, or loads the single referenced one. When loading, it optionally checks the
 * document out under the current login, and in copy mode it turns it into a new user document
 * whose parent name is the source's name. Save, delete and check-in each ask for confirmation and
 * run in a transaction on a pooled save provider, rolling back on failure; the view closes through
 * base.OnOkCommand only on success. A standard-document list, with a placeholder inserted first,
 * backs the replaced-document choice, and further commands import from a file, export to a file
 * and check that the text parses as XML.
 */
namespace QUARATOR.ExternalSystem.DALDAVEL.Applications.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Text;
    using System.Windows;
    using System.Windows.Input;

    using Microsoft.Win32;

    using QUARATOR.Activity.Core;
    using QUARATOR.Common;
    using QUARATOR.Core;
    using QUARATOR.Collection;
    using QUARATOR.Business.Core;
    using QUARATOR.Core.Objects;
    using QUARATOR.ExternalSystem.DALDAVEL.Applications.Activities;
    using QUARATOR.ViewModel.Core;

    /// <summary>
    /// Holds the edited document together with flags and lookups derived from it; most properties
    /// dereference Document, so they are valid only after OnInitialize has set it.
    /// </summary>
    public class RepositoryXMLEditViewModel : RBaseEditablePhaseViewModel
    {
        /// <summary>
        /// Активность
        /// </summary>
        private RepositoryXMLEditActivity activity;

        public RepositoryXMLEditViewModel(IActivity activity)
            : base(activity)
        {
            this.activity = activity as RepositoryXMLEditActivity;
            // A null parameter counts as false. IsNew set here is the copy flag that OnInitialize
            // later uses to strip identity fields from the loaded document.
            this.IsReadOnly = !this.activity.IsReadOnlyMode.IsNull ? this.activity.IsReadOnlyMode.Value.Value : false;
            this.IsNew = !this.activity.IsNewAsCopy.IsNull ? this.activity.IsNewAsCopy.Value.Value : false;
        }

        /// <summary>
        /// Признак Только для чтения
        /// </summary>
        private bool isReadOnly;

        /// <summary>
        /// Признак Только для чтения
        /// </summary>
        public bool IsReadOnly
        {
            get
            {
                return this.isReadOnly;
            }

            set
            {
                this.isReadOnly = value;
                this.RaisePropertyChanged(() => this.IsReadOnly);
            }
        }

        /// <summary>
        /// Признак Новый
        /// </summary>
        private bool isNew;

        /// <summary>
        /// Признак Новый
        /// </summary>
        public bool IsNew
        {
            get
            {
                return this.isNew;
            }

            set
            {
                this.isNew = value;
                this.RaisePropertyChanged(() => this.IsNew);
            }
        }

        /// <summary>
        /// xml-документ
        /// </summary>
        private RRepositoryXMLDocument document;

        /// <summary>
        /// xml-документ
        /// </summary>
        public RRepositoryXMLDocument Document
        {
            get
            {
                return this.document;
            }

            set
            {
                this.document = value;
                this.RaisePropertyChanged(() => this.Document);
            }
        }

        /// <summary>
        /// Типы документов xml   
        /// (переопределено обращение к коллекции - в некоторых случаях перестает
        /// находиться ЭД NAME из-за переинициализации коллекции (сброса) -
        /// соответственно возможно создание нового Документа-наследника)
        /// </summary>
        private List<IStandardCollectionItem> documentTypes;

        /// <summary>
        /// Типы документов xml   
        /// (переопределено обращение к коллекции - в некоторых случаях перестает
        /// находиться ЭД NAME из-за переинициализации коллекции (сброса) -
        /// соответственно возможно создание нового Документа-наследника)
        /// </summary>
        public List<IStandardCollectionItem> DocumentTypes
        {
            get
            {
                // Built once and sorted by name; later reads return the same list instance, so the
                // collection is not fetched again.
                if(this.documentTypes == null)
                {
                    this.documentTypes = RStandardCollectionPull
                        .GetStandardCollection(RStandardCollectionTypes.RepositoryXMLDocumentTypes)
                        .OrderBy(o => o.Name)
                        .ToList();
                }

                return this.documentTypes;
            }
        }

        /// <summary>
        /// Reads and writes straight through to Document, so Document must be assigned first.
        /// Setting it to true also selects StandardDocuments.FindByID(0) through the
        /// ReplaceDocument setter, which stores an empty parent name for anything with ID 0 or for
        /// null.
        /// </summary>
        public bool IsUser
        {
            get
            {
                return this.Document.IsUser;
            }

            set
            {
                this.Document.IsUser = value;
                this.RaisePropertyChanged(() => this.IsUser);
                if (value)
                {
                    this.ReplaceDocument = this.StandardDocuments.FindByID(0);
                }
            }
        }

        /// <summary>
        /// Стандартные xml-документы
        /// </summary>
        private RRepositoryXMLDocumentCollection standardDocuments;

        /// <summary>
        /// Стандартные xml-документы
        /// </summary>
        public RRepositoryXMLDocumentCollection StandardDocuments
        {
            get
            {
                if (this.standardDocuments == null)
                {
                    // Loaded once on first access. The "not set" placeholder is inserted at index
                    // 0 so that it is the first choice offered.
                    this.standardDocuments = new RRepositoryXMLDocumentCollection();
                    this.standardDocuments.Load();
                    RRepositoryXMLDocument def = new RRepositoryXMLDocument(true);
                    def.Name = "<Не задано>";
                    this.standardDocuments.Insert(0, def);
                }

                return this.standardDocuments;
            }
        }

        /// <summary>
        /// Замещаемый стандартный xml-документ
        /// </summary>
        private RRepositoryXMLDocument replaceDocument;

        /// <summary>
        /// Замещаемый стандартный xml-документ
        /// </summary>
        public RRepositoryXMLDocument ReplaceDocument
        {
            get
            {
                // For a saved document (ID not 0), a null field is resolved from the stored parent
                // name on each read until it is found. For a new document, it stays null until it
                // is set.
                if(this.replaceDocument == null && this.Document.ID != 0)
                {
                    this.replaceDocument = this.StandardDocuments.FindByName(this.Document.ParentDocumentName);
                }

                return this.replaceDocument;
            }

            set
            {
                this.replaceDocument = value;
                // Choosing null, an unnamed document or the placeholder at ID 0 stores an empty
                // parent name rather than null.
                this.Document.ParentDocumentName = this.replaceDocument != null && this.replaceDocument.ID != 0 && !string.IsNullOrEmpty(this.replaceDocument.Name) ? this.replaceDocument.Name : string.Empty;
                this.RaisePropertyChanged(() => this.ReplaceDocument);
            }
        }

        /// <summary>
        /// Логин текущего пользователя
        /// </summary>
        public string CurrentUserLogon
        {
            get
            {
                // A non-zero EMID selects the user's login; otherwise the workstation's computer
                // name is the identity used for check-out, check-in and edit stamps.
                if(this.ScriptState.EMID != 0)
                {
                    return this.ScriptState.User.Login;
                }
                else
                {
                    return this.ScriptState.Workstation.ComputerName;
                }
            }
        }

        /// <summary>
        /// Заполнение параметров представления
        /// </summary>
        protected override void OnInitialize()
        {
            // Base initialization runs before the document is chosen; errors thrown below are
            // handled by this method's own catch.
            base.OnInitialize();

            try
            {
                if(this.ScriptState.OperationDocuments.Count == 0)
                {
                    // No operation document means a blank document. It is user-owned unless the
                    // environment is in developer mode, and the IsUser setter also selects the
                    // placeholder as the replaced document.
                    this.IsNew = true;
                    this.Document = new RRepositoryXMLDocument(true);
                    this.IsUser = REnvironment.Current.IsDeveloper ? false : true;
                }
                else
                {
                    if(this.ScriptState.OperationDocuments.Count == 1)
                    {
                        if(this.ScriptState.OperationDocuments[0].PrimaryObjectTypeID == (long)RObjectStandardTypes.RepositoryXMLDocument)
                        {
                            // Only the ID is set here; the content is read by Load below, after
                            // any check-out has been committed.
                            this.Document = new RRepositoryXMLDocument(this.ScriptState.OperationDocuments[0].PrimaryObjectID);
                            if(!this.IsNew)
                            {
                                // Outside developer mode, a non-user document opened for editing
                                // is switched to read-only and the user is warned.
                                if(!this.IsReadOnly && !REnvironment.Current.IsDeveloper && !this.Document.IsUser)
                                {
                                    this.IsReadOnly = true;
                                    MessageBox.Show("Редактирование стандартно постаявляемых документов запрещено!", "Внимание", MessageBoxButton.OK, MessageBoxImage.Error);
                                }

                                if (!this.IsReadOnly)
                                {
                                    // Check-out happens only for editable, non-copy opens. It runs
                                    // in its own transaction, which is committed before the
                                    // document is loaded.
                                    using (IRSaveProvider saveProvider = REnvironment.Current.SaveProviderPool.GetProvider())
                                    {
                                        lock (saveProvider)
                                        {
                                            try
                                            {
                                                saveProvider.BeginTransaction(this.ScriptState);
                                                this.Document.CheckOutDocument(saveProvider, this.CurrentUserLogon);
                                                saveProvider.Commit();
                                            }
                                            catch (RGeneralException ge)
                                            {
                                                // Roll back only if the transaction is still active,
                                                // then rethrow as RGeneralException so the outer
                                                // catch shows the errors and terminates the
                                                // activity; other exceptions are wrapped using their
                                                // full text.
                                                if (saveProvider.IsTransactionActive)
                                                {
                                                    saveProvider.Rollback();
                                                }

                                                throw new RGeneralException(ge.ErrorCollection);
                                            }
                                            catch (Exception e)
                                            {
                                                if (saveProvider.IsTransactionActive)
                                                {
                                                    saveProvider.Rollback();
                                                }

                                                throw new RGeneralException(e.ToString());
                                            }
                                        }
                                    }
                                }
                            }
                            
                            this.Document.Load();

                            // Copy mode: the loaded document becomes a new user document. Its edit
                            // stamp, revision and lock are cleared, and the source's name becomes
                            // its parent name.
                            if (this.IsNew)
                            {
                                this.Document.New = true;
                                this.IsUser = true;

                                // Must follow IsUser = true, because that setter has just cleared
                                // ParentDocumentName through ReplaceDocument.
                                this.Document.ParentDocumentName = this.Document.Name;
                                this.Document.LastEditDate = null;
                                this.Document.LastEditUser = string.Empty;
                                this.Document.RevisionNumber = null;
                                this.Document.LockUser = string.Empty;

                                // The field is cleared directly, because the setter would
                                // overwrite ParentDocumentName. The notification makes the view
                                // re-read ReplaceDocument, which then resolves it from the new
                                // parent name.
                                this.replaceDocument = null;
                                this.RaisePropertyChanged(() => this.ReplaceDocument);
                            }
                        }
                        else
                        {
                            throw new RGeneralException("TEXT", "Неверный тип объекта в исходным документе");
                        }
                    }
                    else
                    {
                        // More than one operation document is rejected with code OPERDOC004 and
                        // the operation ID.
                        throw new RGeneralException("OPERDOC004", this.ScriptState.OPID.ToString());
                    }
                }
            }
            catch (RGeneralException e)
            {
                // Only RGeneralException is handled here; other exception types propagate out of
                // OnInitialize without terminating the activity.
                this.ShowErrors(e);
                this.Activity.Terminate();
            }
        }

        /// <summary>
        /// Проверка возможности исполнения команды Ок
        /// </summary>
        /// <returns>true/false</returns>
        protected override bool OnCanOkCommand()
        {
            // OK stays disabled whenever the view is read-only, including when forced so for a
            // non-user document.
            return base.OnCanOkCommand() && !this.IsReadOnly;
        }

        /// <summary>
        /// Исполнение команды Ок
        /// </summary>
        protected override void OnOkCommand()
        {
            // result chains the steps: confirmation (default answer No), then the transactional
            // save. The view closes only if both succeed; a failed save shows the errors and
            // leaves the view open for another attempt.
            bool result = true;
            if (result)
            {
                result = false;
                if (MessageBox.Show("Сохранить документ?", "Подтверждение операции", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) == MessageBoxResult.Yes)
                {
                    result = true;
                }
            }

            if (result)
            {
                result = false;
                using (IRSaveProvider saveProvider = REnvironment.Current.SaveProviderPool.GetProvider())
                {
                    lock (saveProvider)
                    {
                        try
                        {
                            saveProvider.BeginTransaction(this.ScriptState);
                            // The editor is stamped before Save so the stamp is written in the
                            // same transaction.
                            this.Document.LastEditUser = this.CurrentUserLogon;
                            this.Document.Save(saveProvider);
                            saveProvider.Commit();
                            result = true;
                        }
                        catch (RGeneralException ge)
                        {
                            if(saveProvider.IsTransactionActive)
                            {
                                saveProvider.Rollback();
                            }

                            this.ShowErrors(ge.ErrorCollection);
                        }
                        catch (Exception e)
                        {
                            if (saveProvider.IsTransactionActive)
                            {
                                saveProvider.Rollback();
                            }

                            this.ShowErrors(e);
                        }
                    }
                }
            }

            if(result)
            {
                base.OnOkCommand();
            }
        }

        private void CheckIn()
        {
            // The view is closed through base.OnOkCommand inside the try after Commit, so an
            // exception from closing is also caught and shown, after the rollback check.
            if (MessageBox.Show("Разблокировать XML документ?", "Внимание", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
                using (IRSaveProvider saveProvider = REnvironment.Current.SaveProviderPool.GetProvider())
                {
                    lock (saveProvider)
                    {
                        try
                        {
                            saveProvider.BeginTransaction(this.ScriptState);
                            this.Document.CheckInDocument(saveProvider, this.CurrentUserLogon);
                            saveProvider.Commit();
                            base.OnOkCommand();
                        }
                        catch (RGeneralException ge)
                        {
                            if (saveProvider.IsTransactionActive)
                            {
                                saveProvider.Rollback();
                            }

                            this.ShowErrors(ge.ErrorCollection);
                        }
                        catch (Exception e)
                        {
                            if (saveProvider.IsTransactionActive)
                            {
                                saveProvider.Rollback();
                            }

                            this.ShowErrors(e);
                        }
                    }
                }
            }
        }

        private void Delete()
        {
            // Same confirm-then-transaction sequence as OnOkCommand: the current login is stamped
            // before deleting, and only success closes the view.
            bool result = true;
            if (result)
            {
                result = false;
                if (MessageBox.Show("Удалить документ?", "Подтверждение операции", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) == MessageBoxResult.Yes)
                {
                    result = true;
                }
            }

            if (result)
            {
                result = false;
                using (IRSaveProvider saveProvider = REnvironment.Current.SaveProviderPool.GetProvider())
                {
                    lock (saveProvider)
                    {
                        try
                        {
                            saveProvider.BeginTransaction(this.ScriptState);
                            this.Document.LastEditUser = this.CurrentUserLogon;
                            this.Document.Delete(saveProvider);
                            saveProvider.Commit();
                            result = true;
                        }
                        catch (RGeneralException ge)
                        {
                            if (saveProvider.IsTransactionActive)
                            {
                                saveProvider.Rollback();
                            }

                            this.ShowErrors(ge.ErrorCollection);
                        }
                        catch (Exception e)
                        {
                            if (saveProvider.IsTransactionActive)
                            {
                                saveProvider.Rollback();
                            }

                            this.ShowErrors(e);
                        }
                    }
                }
            }

            if (result)
            {
                base.OnOkCommand();
            }
        }

        private void LoadFromFile()
        {
            // The file dialog can change the process working directory, so it is captured here and
            // restored in finally.
            string curDir = Environment.CurrentDirectory;
            OpenFileDialog fd = new OpenFileDialog();
            fd.Filter = "XML Files(*.xml; *.xaml; *.xsd; *.xsl; *.xslt;)|*.xml;*.xaml;*.xsd;*.xsl;*.xslt|All files(*.*)|*.*";
            fd.Multiselect = false;
            // With CheckFileExists off, a typed nonexistent name reaches ReadAllBytes, and its
            // exception is shown through ShowErrors.
            fd.CheckFileExists = false;
            bool? dialogResult = fd.ShowDialog();
            // Proceeds only when the dialog returned true; false or null (cancelled) does nothing.
            if (dialogResult.GetValueOrDefault() && dialogResult.HasValue)
            {
                try
                {
                    string path = fd.FileName;
                    byte[] contents = File.ReadAllBytes(path);

                    // The bytes are decoded with the system default code page, not with any
                    // encoding declared in the XML, and replace the whole document text.
                    this.Document.DocumentText = System.Text.Encoding.Default.GetString(contents);
                }
                catch (RGeneralException e)
                {
                    this.ShowErrors(e.ErrorCollection);
                }
                catch (Exception e)
                {
                    this.ShowErrors(e);
                }
                finally
                {
                    Environment.CurrentDirectory = curDir;
                }
            }
        }

        private void SaveToFile()
        {
            string curDir = Environment.CurrentDirectory;
            SaveFileDialog fd = new SaveFileDialog();
            fd.Filter = "XML Files(*.xml; *.xaml; *.xsd; *.xsl; *.xslt;)|*.xml;*.xaml;*.xsd;*.xsl;*.xslt|All files(*.*)|*.*";
            // Starts with an empty file name so that no earlier path is suggested.
            fd.FileName = string.Empty;
            bool? dialogResult = fd.ShowDialog();
            if (dialogResult.GetValueOrDefault() && dialogResult.HasValue)
            {
                try
                {
                    // Encoded with the same default code page used when loading, so a round trip
                    // keeps only the characters that code page can represent.
                    byte[] contents = System.Text.Encoding.Default.GetBytes(this.Document.DocumentText);

                    File.WriteAllBytes(fd.FileName, contents);
                }
                catch (RGeneralException e)
                {
                    this.ShowErrors(e.ErrorCollection);
                }
                catch (Exception e)
                {
                    this.ShowErrors(e);
                }
                finally
                {
                    Environment.CurrentDirectory = curDir;
                }
            }
        }

        private void CheckXMLDocument()
        {
            try
            {
                // Only an RGeneralException from the parse is reported as a failed check; the
                // success message appears only if the call returns normally.
                this.Document.TryParseToXML(true);
                MessageBox.Show("Проверка прошла успешно!", "Результат проверки", MessageBoxButton.OK, MessageBoxImage.Information);
            }
            catch (RGeneralException e)
            {
                this.ShowErrors(e.ErrorCollection, "Ошибка приведения к XML представлению!");
            }
        }

        /// <summary>
        /// Разблокировать документ
        /// </summary>
        public ICommand CheckInCommand
        {
            get
            {
                // Each read of a command property creates a new RDelegateCommand instance.
                return new RDelegateCommand(() => this.CheckIn());
            }
        }

        /// <summary>
        /// Загрузить документ из файла
        /// </summary>
        public ICommand LoadFromFileCommand
        {
            get
            {
                return new RDelegateCommand(() => this.LoadFromFile());
            }
        }

        /// <summary>
        /// Сохранить документ в файл
        /// </summary>
        public ICommand SaveToFileCommand
        {
            get
            {
                return new RDelegateCommand(() => this.SaveToFile());
            }
        }

        /// <summary>
        /// Удалить документ
        /// </summary>
        public ICommand DeleteCommand
        {
            get
            {
                return new RDelegateCommand(() => this.Delete());
            }
        }

        public ICommand CheckXMLDocumentCommand
        {
            get
            {
                return new RDelegateCommand(() => this.CheckXMLDocument());
            }
        }
    }
}
