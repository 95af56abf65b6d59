/*
 * Drives a step in which the identity documents of one client are listed and files attached to
 * them are added, replaced, deleted, or approved and rejected, depending on the work mode the
 * step's activity carries. The constructor turns the activity's settings into an RImageFileHelper
 * and two preset lists of document type IDs. OnInitialize loads the client, and OnSetClient picks
 * the document to show first. Documents is rebuilt from the client on each read, and AllFiles
 * caches the selected document's files until SelectedDocument changes. On Ok, ServiceClient mode
 * hands the decision to a result-check activity whose Terminated handler records the phase result,
 * while the other modes validate and then save the listed documents' file links in one
 * transaction.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Input;
using Microsoft.Win32;
using QUARATOR.Activity.Core;
using QUARATOR.Activity.OperationEngine;
using QUARATOR.Business.Client;
using QUARATOR.Business.Core;
using QUARATOR.Business.TypeManager;
using QUARATOR.Collection;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Core.Security;
using QUARATOR.Unity.Core;
using QUARATOR.Client.DALDAVEL.Applications.Activities;
using QUARATOR.Business.ExternalSystem;
using QUARATOR.BusinessFactory;
using QUARATOR.Client.DALDAVEL.Presentation;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.Client.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// Viewmodel выполнения действия прикрепления файлов к удостоверению личности клиента
    /// </summary>
    public class ClientIdentDocAttachedFilesViewModel : RBaseEditablePhaseViewModel
    {
        #region Поля

        /// <summary>
        /// Действие базовой фазы документа
        /// </summary>
        private BaseClientIdentDocAttachedFilesActivity basePhaseActivity;

        /// <summary>
        /// Лицо, по которому проводится операция
        /// </summary>
        private RClient client;

        /// <summary>
        /// Выбранный документ
        /// </summary>
        private RClientIdentDoc selectedDocument;

        /// <summary>
        /// Прикрепленные файлы
        /// </summary>
        private ROwnerFileObjectCollection allFiles;

        /// <summary>
        /// Команда редактирования идентификационных документов
        /// </summary>
        private ICommand editImagesFileCommand;

        /// <summary>
        /// Признак отображения только актуальных документов
        /// </summary>
        private bool showOnlyActualDocuments;

        /// <summary>
        /// Рабочий режим помошника работы с изображениями (признак, что данные для вьюмодели доступны только для чтения)
        /// </summary>
        private bool isReadOnly;

        /// <summary>
        /// Заранее заданный список типов документов, которые могут использоваться
        /// </summary>
        private List<string> presetAvailableDocumentTypeList = new List<string>();

        /// <summary>
        /// Заранее заданный список типов документов, которые обязательно должны быть предоставлены
        /// </summary>
        private List<string> presetNecessaryDocumentTypeList = new List<string>();

        /// <summary>
        /// Типовая операция редактирования идентификационных документов клиента
        /// </summary>
        private ITypicalOperation editImagesTypicalOperation;

        /// <summary>
        /// Текущая активность операционной машины
        /// </summary>
        private IOperationEngineActivity editImagesActivity;

        /// <summary>
        /// Действие для принятия решения по сверке документов
        /// </summary>
        private ResultCheckClientIdentDocAttachedFilesActivity resultCheckActivity;

        /// <summary>
        /// Признак необходимости прерывать операцию при возникновении ошибок при сверке
        /// </summary>
        private bool interruptOnError;

        /// <summary>
        /// Признак отображения поля "формат"
        /// </summary>
        private bool showFileMode;

        /// <summary>
        /// Выбранный файл
        /// </summary>
        private RFileObject selectedFile;

        #endregion

        #region Конструкторы

        /// <summary>
        /// Создает новый экземпляр класса ClientIdentDocAttachedFilesViewModel
        /// </summary>
        /// <param name="activity">Действие прикрепления файлов к удостоверению личности клиента</param>
        public ClientIdentDocAttachedFilesViewModel(IActivity activity)
            : base(activity)
        {
            // Errors already in the shared script state are cleared; OnCloseCommand and
            // ResultCheckActivity_Terminated later put their own entries there.
            this.ScriptState.ErrorCollection.Clear();
            // basePhaseActivity is dereferenced below without a null check, so the activity must
            // derive from BaseClientIdentDocAttachedFilesActivity. The two other casts give null
            // unless the activity is of that exact kind, and they decide which extra settings are
            // read.
            basePhaseActivity = activity as BaseClientIdentDocAttachedFilesActivity;
            ClientIdentDocAttachedFilesActivity asActivity = activity as ClientIdentDocAttachedFilesActivity;
            CheckClientIdentDocAttachedFilesActivity checkActivity = activity as CheckClientIdentDocAttachedFilesActivity;
            // The None and Controller modes make the data read-only; any other mode leaves
            // IsReadOnly false, which CanEditFiles requires.
            if (basePhaseActivity.WorkMode == ImageFilesWorkModes.None || basePhaseActivity.WorkMode == ImageFilesWorkModes.Controller)
            {
                this.IsReadOnly = true;
            }

            // es stays null when the activity names no external system; the helper then has none,
            // and RunEditImagesOperation passes no external system ID.
            IExternalSystem es = null;
            if (!basePhaseActivity.ExternalSystemID.IsNull)
            {
                es = RBusinessObjectFactory.Current.GetObject(basePhaseActivity.ExternalSystemID.Value.Value, typeof(IExternalSystem)) as IExternalSystem;
                es.Load();
            }

            if (!basePhaseActivity.AvailableDocumentTypeIDList.IsNull)
            {
                // The type IDs come as one comma-separated string, e.g. "3,7" becomes ["3", "7"].
                // Entries are not trimmed, and getDocuments compares them with ID.ToString(), so
                // an entry must be written exactly as the ID prints to match.
                string[] scans = basePhaseActivity.AvailableDocumentTypeIDList.Value.Split(new char[] { ',' });
                this.presetAvailableDocumentTypeList = new List<string>(scans);
            }

            if (!basePhaseActivity.NecessaryDocumentTypeIDList.IsNull)
            {
                // The necessary list is split the same way; CheckNecessary parses each entry as a
                // decimal and skips entries that do not parse.
                string[] scans = basePhaseActivity.NecessaryDocumentTypeIDList.Value.Split(new char[] { ',' });
                this.presetNecessaryDocumentTypeList = new List<string>(scans);
            }

            // A load folder is set only for the attaching activity, and only when the configured
            // path exists on this machine; otherwise dir stays null and the file dialog opens in
            // its default folder.
            DirectoryInfo dir = null;
            if (asActivity != null)
            {
                string path = !asActivity.LoadDirectory.IsNull ? asActivity.LoadDirectory.Value : string.Empty;
                dir = null;
                if (!string.IsNullOrEmpty(path) && System.IO.Directory.Exists(path))
                {
                    dir = new DirectoryInfo(path);
                }
            }

            // Settings that only ClientIdentDocAttachedFilesActivity has fall back to defaults for
            // other activities or when unset: no acceptance of new files needed, no maximum size
            // (null), and no extension list (empty string).
            this.ImageHelper = new RImageFileHelper(
                basePhaseActivity.WorkMode,
                this.IsReadOnly,
                es,
                asActivity != null && !asActivity.NeedAcceptToNewFiles.IsNull ? asActivity.NeedAcceptToNewFiles.Value.Value : false,
                dir,
                asActivity != null && !asActivity.FileMaxSize.IsNull ? (decimal?)asActivity.FileMaxSize.Value.Value : null,
                asActivity != null && !asActivity.AvailableFileExtensions.IsNull ? asActivity.AvailableFileExtensions.Value : string.Empty,
                true
                );

            // Only the checking activity supplies the edit-images operation and the interrupt
            // flag.
            if (checkActivity != null)
            {
                if (!checkActivity.EditImagesTypicalOperation.IsNull)
                {
                    this.EditImagesTypicalOperation = RTypicalOperation.GetOperation((long)checkActivity.EditImagesTypicalOperation.Value.Value);
                    // When the current user has no right for the operation, it is dropped, so
                    // CanRunEditImagesOperation returns false and the edit command stays disabled.
                    if (!this.EditImagesTypicalOperation.HasRight)
                    {
                        this.EditImagesTypicalOperation = null;
                    }
                }

                // Defaults to false when unset. ResultCheckActivity_Terminated uses it on a
                // negative decision to choose between terminating the activity and completing the
                // phase.
                this.interruptOnError = false;
                if (!checkActivity.InterruptOnError.IsNull)
                {
                    this.interruptOnError = checkActivity.InterruptOnError.Value.Value;
                }
            }

            // Going through the property rather than the field also raises Documents changed; the
            // list starts filtered to active documents.
            this.ShowOnlyActualDocuments = true;
        }

        #endregion

        #region Свойства

        /// <summary>
        /// Возвращает или задает лицо, по которому проводится операция
        /// </summary>
        public RClient Client
        {
            get
            {
                return client;
            }
            set
            {
                // Setting the client does not refresh Documents or the helper's lists; the callers
                // run OnSetClient after loading.
                client = value;
                RaisePropertyChanged(() => this.Client);
            }
        }

        /// <summary>
        /// Возвращает помошник работы с изображениями
        /// </summary>
        public RImageFileHelper ImageHelper
        {
            // Assigned once in the constructor. From then on the code reads WorkMode,
            // LoadDirectory, AvailableFileExtensions and ExternalSystem from here rather than from
            // the activity.
            get;
            private set;
        }

        /// <summary>
        /// Возвращает или задает признак, что данные для вьюмодели доступны только для чтения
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
                RaisePropertyChanged(() => this.IsReadOnly);
            }
        }

        /// <summary>
        /// Возвращает документы
        /// </summary>
        public List<RClientIdentDoc> Documents
        {
            get
            {
                // Nothing is cached: each read builds a new list from the client's current
                // documents. The client must therefore be set before anything reads this property.
                return this.getDocuments(this.ShowOnlyActualDocuments);
            }
        }

        /// <summary>
        /// Возвращает или задает выбранный документ
        /// </summary>
        public RClientIdentDoc SelectedDocument
        {
            get
            {
                return this.selectedDocument;
            }
            set
            {
                this.selectedDocument = value;
                RaisePropertyChanged(() => this.SelectedDocument);
                // Dropping the cached collection makes the next AllFiles read take the new
                // document's files; without it the view and the file commands would keep working
                // on the previous document's files.
                this.allFiles = null;
                RaisePropertyChanged(() => this.AllFiles);
            }
        }

        /// <summary>
        /// Возвращает или задает признак отображения только актуальных документов
        /// </summary>
        public bool ShowOnlyActualDocuments
        {
            get
            {
                return this.showOnlyActualDocuments;
            }
            set
            {
                this.showOnlyActualDocuments = value;
                RaisePropertyChanged(() => this.ShowOnlyActualDocuments);
                // Documents has no setter, so raising its change here is what makes the view read
                // the list again with the new filter.
                RaisePropertyChanged(() => this.Documents);
            }
        }

        /// <summary>
        /// Возвращает прикрепленные файлы
        /// </summary>
        public ROwnerFileObjectCollection AllFiles
        {
            get
            {
                // The collection is taken lazily from the selected document and kept until the
                // selection changes. With no document selected it returns null, which CanEditFiles
                // treats as nothing to edit.
                if (this.allFiles == null && this.selectedDocument != null)
                {
                    this.allFiles = this.selectedDocument.AttachedFiles;
                }
                return this.allFiles;
            }
        }

        /// <summary>
        /// The file selected among the document's files, which the file commands act on.
        /// </summary>
        public RFileObject SelectedFile
        {
            get
            {
                return this.selectedFile;
            }
            set
            {
                // The Can* predicates below read this value, so whether the file commands are
                // enabled follows the current selection.
                this.selectedFile = value;
                RaisePropertyChanged(() => this.SelectedFile);
            }
        }

        /// <summary>
        /// In the edit mode: adds a file chosen on disk to the selected document.
        /// </summary>
        public ICommand AddFileCommand
        {
            // Each read of the property creates a new command. Its action opens the file dialog
            // and, if a file is chosen, hands that path and the current AllFiles to the helper;
            // CanEditFiles decides whether the command is enabled.
            get { return new RDelegateCommand(() => this.WithChosenFile(name => this.ImageHelper.AddFile(this.AllFiles, name)), this.CanEditFiles); }
        }

        /// <summary>
        /// In the edit mode: puts a file chosen on disk in place of the selected one.
        /// </summary>
        public ICommand ReplaceFileCommand
        {
            // Replacing needs what adding needs, plus a selected file that is not already Deleted
            // or Updated.
            get { return new RDelegateCommand(() => this.WithChosenFile(name => this.ImageHelper.ReplaceFile(this.AllFiles, this.SelectedFile, name)), this.CanChangeSelectedFile); }
        }

        /// <summary>
        /// In the edit mode: deletes the selected file.
        /// </summary>
        public ICommand DeleteFileCommand
        {
            // Deleting uses the same gate as replacing but opens no dialog.
            get { return new RDelegateCommand(() => this.ImageHelper.DeleteFile(this.AllFiles, this.SelectedFile), this.CanChangeSelectedFile); }
        }

        /// <summary>
        /// In the controller's mode: approves the action on the selected file.
        /// </summary>
        public ICommand ApproveFileCommand
        {
            // The Approve decision is stored in the helper for the selected file. CheckNecessary
            // reads it back through GetControllerAction, where an approved New file counts as
            // actual.
            get { return new RDelegateCommand(() => this.ImageHelper.SetControllerAction(this.SelectedFile, ControllerDocAttachedFilesAction.Approve), this.CanDecideOnSelectedFile); }
        }

        /// <summary>
        /// In the controller's mode: rejects the action on the selected file.
        /// </summary>
        public ICommand RejectFileCommand
        {
            // The Cancel decision is stored the same way; for a Changed or Deleted file,
            // CheckNecessary counts a Cancel decision as keeping the file actual.
            get { return new RDelegateCommand(() => this.ImageHelper.SetControllerAction(this.SelectedFile, ControllerDocAttachedFilesAction.Cancel), this.CanDecideOnSelectedFile); }
        }

        /// <summary>
        /// Возвращает или задает типовую операцию редактирования идентификационных документов клиента
        /// </summary>
        public ITypicalOperation EditImagesTypicalOperation
        {
            get
            {
                return this.editImagesTypicalOperation;
            }
            set
            {
                // Set by the constructor from the checking activity, or left null when that
                // activity has no operation or the user lacks the right.
                this.editImagesTypicalOperation = value;
                this.RaisePropertyChanged(() => this.EditImagesTypicalOperation);
            }
        }

        /// <summary>
        /// Возвращает или задает признак отображения поля "формат"
        /// </summary>
        public bool ShowFileMode
        {
            get
            {
                return showFileMode;
            }
            set
            {
                // This class never sets the flag itself, so it stays false unless something
                // outside assigns it.
                showFileMode = value;
                this.RaisePropertyChanged(() => this.ShowFileMode);
            }
        }

        #endregion

        /// <summary>
        /// Возвращает идентификационные документы
        /// </summary>
        /// <param name="showOnlyActualDocuments">Признак отображения только актуальных документов</param>
        private List<RClientIdentDoc> getDocuments(bool showOnlyActualDocuments)
        {
            // The documents are chosen, filtered by the preset type list, and then sorted.
            List<RClientIdentDoc> result = null;
            if (showOnlyActualDocuments)
            {
                // With the flag set, the client's active documents are taken. Otherwise all
                // documents are taken except those whose type is an internal service document.
                result = client.ActiveIdentDocs.ToList();
            }
            else
            {
                result = client.IdentDocs.Where(p => !p.Type.IsInternalServiceDocument).ToList();
            }

            // An empty preset list means no filtering by type.
            if (this.presetAvailableDocumentTypeList.Count > 0)
            {
                // The join keeps each document whose type ID, printed as a string, equals a list
                // entry. A repeated entry yields the document twice; e.g. "3,3" lists a type-3
                // document twice.
                var grouped = result.Join(this.presetAvailableDocumentTypeList, all => all.Type.ID.ToString(), avails => avails, (all, avails) => all);
                result = new List<RClientIdentDoc>(grouped);
            }

            // Documents are ordered by their type's SortOrder, with active documents before
            // inactive ones within the same order. E.g. inactive A and active B, both with
            // SortOrder 1, come out as B, A.
            result = result.OrderBy(p => p.Type.SortOrder).ThenBy(p => p.IsActive ? 0 : 1).ToList();
            return result;
        }

        /// <summary>
        /// Действие, выполняемое при инициализации вью-модели
        /// </summary>
        protected override void OnInitialize()
        {
            // Only RGeneralException is caught: the errors are shown and the activity is
            // terminated. base.OnInitialize runs in either case.
            try
            {
                if (!this.basePhaseActivity.ClientID.IsNull)
                {
                    // The client must be loaded before OnSetClient, which reads its documents to
                    // pick the first selection.
                    this.Client = RBusinessObjectFactory.Current.CreateObject<RClient>(this.basePhaseActivity.ClientID.Value.Value);
                    this.Client.Load();
                    this.OnSetClient();
                }
                else
                {
                    // A missing client ID goes through the same catch block as a load failure.
                    throw new RGeneralException("Не задан ИД клиента");
                }
            }
            catch (RGeneralException ex)
            {
                this.ShowErrors(ex);
                this.Activity.Terminate();
            }
            base.OnInitialize();
        }

        #region Проверка

        /// <summary>
        /// Выполняет проверку наличия обязательных изображений
        /// </summary>
        /// <param name="ec">Коллекция ошибок валидации</param>
        private void CheckNecessary(RErrorCollection ec)
        {
            if (this.presetNecessaryDocumentTypeList.Count > 0)
            {
                foreach (string s in this.presetNecessaryDocumentTypeList)
                {
                    decimal dctp;
                    // Entries that are not numbers are skipped without an error.
                    if (decimal.TryParse(s, out dctp))
                    {
                        // The search uses Documents, which follows ShowOnlyActualDocuments and the
                        // available-types list. A necessary type with no document in that list
                        // adds no error.
                        RClientIdentDoc document = this.Documents.Where(p => p.Type.ID == dctp).FirstOrDefault();
                        if (document != null)
                        {
                            var hasNoActualImage = false;
                            // In Edit mode, a document passes if it has at least one non-deleted
                            // file that is Saved or New.
                            if (this.ImageHelper.WorkMode == ImageFilesWorkModes.Edit) //режим редактирования
                            {
                                //если активных изображений нет, ругаемся
                                if (document.AttachedFiles.Where(
                                    p => !p.Deleted &&
                                        (p.ApplicationState == RFileObjectStates.Saved ||
                                         p.ApplicationState == RFileObjectStates.New)
                                        ).FirstOrDefault() == null)
                                {
                                    hasNoActualImage = true;
                                }
                            }
                            else if (this.ImageHelper.WorkMode == ImageFilesWorkModes.Controller) //режим проверки
                            {
                                //если не обработали изображения, ругаемся
                                if (document.AttachedFiles.Where(
                                    p => !p.Deleted && (
                                        (p.ApplicationState == RFileObjectStates.New &&
                                         this.ImageHelper.GetControllerAction(p) == ControllerDocAttachedFilesAction.Approve) ||
                                        p.ApplicationState == RFileObjectStates.Saved ||
                                        ((p.ApplicationState == RFileObjectStates.Changed || p.ApplicationState == RFileObjectStates.Deleted) &&
                                         this.ImageHelper.GetControllerAction(p) == ControllerDocAttachedFilesAction.Cancel)
                                        )
                                        ).FirstOrDefault() == null)
                                {
                                    // In Controller mode, a non-deleted file counts if it is
                                    // Saved, if it is New and approved, or if it is Changed or
                                    // Deleted and its change was cancelled. E.g. a document whose
                                    // only file is New and not yet decided gets an error.
                                    hasNoActualImage = true;
                                }
                            }

                            if (hasNoActualImage)
                            {
                                // At most one error is added per necessary document, and it names
                                // the document's type.
                                ec.Add(new RError("Не задано ни одного актуального изображения для документа " + document.Type.Name));
                            }
                         }
                    }
                }
            }
        }

        /// <summary>
        /// Выполняет валидацию
        /// </summary>
        private void Validate()
        {
            // Errors from all checks are collected into ec and thrown together at the end, so the
            // user sees every problem at once.
            RErrorCollection ec = new RErrorCollection();
            // Every non-service document of the client is validated, inactive ones included, still
            // limited by the available-types list.
            List<RClientIdentDoc> allDocs = this.getDocuments(false);

            // In Edit mode the order is: the necessary-file check, then the helper's CheckChanges,
            // then the helper's validation of each document's files.
            if (this.ImageHelper.WorkMode == ImageFilesWorkModes.Edit) //режим редактирования
            {
                this.CheckNecessary(ec);
                this.ImageHelper.CheckChanges();
            }

            if (this.ImageHelper.WorkMode == ImageFilesWorkModes.Edit) //режим редактирования
            {
                foreach (var doc in allDocs)
                {
                    foreach (var fo in doc.AttachedFiles)
                    {
                        RErrorCollection errors = new RErrorCollection();
                        // The helper validates a document's whole file collection, and each error
                        // it reports is prefixed with the document's ToString text.
                        this.ImageHelper.Validate(doc.AttachedFiles, errors);
                        foreach (RError err in errors)
                        {
                            ec.Add(new RError("Для документа " + doc.ToString() + " " + err.Text));
                        }
                    }
                }
            }
            else if (this.ImageHelper.WorkMode == ImageFilesWorkModes.Controller) //режим проверки
            {
                foreach (var doc in allDocs)
                {
                    foreach (var fo in doc.AttachedFiles)
                    {
                        RErrorCollection errors = new RErrorCollection();
                        this.ImageHelper.Validate(doc.AttachedFiles, errors);
                        foreach (RError err in errors)
                        {
                            ec.Add(new RError("Для документа " + doc.ToString() + " " + err.Text));
                        }
                    }
                }

                // In Controller mode the necessary-file check runs after the file validation, so
                // its errors come last.
                this.CheckNecessary(ec);
            }

            if (ec.Count > 0)
            {
                // A single exception carries all the errors; OnOkCommand catches it before any
                // transaction is started.
                throw new RGeneralException(ec);
            }
        }

        #endregion

        /// <summary>
        /// Действие, выполняемое по нажатию на кнопку "Ok"
        /// </summary>
        protected override void OnOkCommand()
        {
            // completed becomes true only after a commit, so base.OnOkCommand does not run and the
            // screen stays open when validation or saving fails.
            bool completed = false;

            // ServiceClient mode saves nothing here. The step is finished later, in
            // ResultCheckActivity_Terminated.
            if (this.ImageHelper.WorkMode == ImageFilesWorkModes.ServiceClient)
            {
                this.OnCheckClientServiceResult();
            }
            else
            {
                // The save provider is returned to the pool by the using block, whether or not the
                // save succeeds.
                using (var sp = REnvironment.Current.SaveProviderPool.GetProvider())
                {
                    try
                    {
                        // Validation runs before the transaction is opened, so validation errors
                        // never start one.
                        this.Validate();

                        sp.BeginTransaction(this.ScriptState);
                        // The documents are read again so the saved set matches the one Validate
                        // checked.
                        var allDocs = this.getDocuments(false);

                        if (this.ImageHelper.WorkMode == ImageFilesWorkModes.Edit) //режим редактирования
                        {
                            foreach (var doc in allDocs)
                            {
                                // PrepareToSave runs only when new files do not need acceptance.
                                // The links are saved either way.
                                if (!ImageHelper.NeedAcceptToNewFiles) 
                                {
                                    ImageHelper.PrepareToSave(doc.AttachedFiles);
                                }
                                doc.SaveAttachedFilesToLinks(this.ScriptState.User);
                                // Each document's links are saved through the same provider, so
                                // all documents go into one transaction.
                                doc.ObjectLinkCollection.Save(sp);
                            }
                        }
                        else if (this.ImageHelper.WorkMode == ImageFilesWorkModes.Controller) //режим проверки
                        {
                            foreach (var doc in allDocs)
                            {
                                foreach (var fo in doc.AttachedFiles) //помечаем все измененные и новые картинки к сохранению
                                {
                                    // Controller mode always prepares the files for saving,
                                    // whatever the acceptance setting.
                                    ImageHelper.PrepareToSave(doc.AttachedFiles);
                                }

                                doc.SaveAttachedFilesToLinks(this.ScriptState.User);
                                doc.ObjectLinkCollection.Save(sp);
                            }
                        }

                        // The commit comes after the last document, so an RGeneralException from
                        // any document leaves none of them saved.
                        sp.Commit(); //фиксируем 
                        completed = true;
                    }
                    catch (RGeneralException ex)
                    {
                        // The IsTransactionActive check covers errors thrown by Validate before
                        // BeginTransaction. Exceptions of other types are not caught here.
                        if (sp.IsTransactionActive)
                        {
                            sp.Rollback();
                        }
                        this.ShowErrors(ex);
                    }
                }
            }

            if (completed)
            {
                base.OnOkCommand();
            }
        }

        /// <summary>
        /// Closing reports USER_CANCEL in the script state for every mode except None, so the
        /// following steps see that the user cancelled; in None mode the step closes with an empty
        /// error list.
        /// </summary>
        protected override void OnCloseCommand()
        {
            this.ScriptState.ErrorCollection.Clear();
            if (this.ImageHelper.WorkMode != ImageFilesWorkModes.None)
            {
                this.ScriptState.ErrorCollection.Add(RError.USER_CANCEL);
            }
            base.OnCloseCommand();
        }

        /// <summary>
        /// Команда запуска редактирования изображений
        /// </summary>
        public ICommand EditImagesFileCommand
        {
            get
            {
                // This command is created once and cached, unlike the file commands, which are new
                // on every read.
                if (this.editImagesFileCommand == null)
                {
                    this.editImagesFileCommand = new RDelegateCommand(() =>
                    {
                        this.RunEditImagesOperation();
                    },
                    () =>
                    {
                        return this.CanRunEditImagesOperation();
                    });
                }
                return this.editImagesFileCommand;
            }
        }

        /// <summary>
        /// Editing needs Edit mode, write access and a selected document, which AllFiles being
        /// non-null stands for.
        /// </summary>
        private bool CanEditFiles()
        {
            return this.ImageHelper.WorkMode == ImageFilesWorkModes.Edit && !this.IsReadOnly && this.AllFiles != null;
        }

        /// <summary>
        /// A file whose deletion or replacement is pending is not changed again.
        /// </summary>
        private bool CanChangeSelectedFile()
        {
            // This check is added on top of CanEditFiles.
            return this.CanEditFiles() && this.SelectedFile != null &&
                this.SelectedFile.ApplicationState != RFileObjectStates.Deleted && this.SelectedFile.ApplicationState != RFileObjectStates.Updated;
        }

        /// <summary>
        /// The controller decides on the files that Validate asks a decision for.
        /// </summary>
        private bool CanDecideOnSelectedFile()
        {
            // Write access is not checked here; this is the mode the constructor makes read-only.
            // The allowed states are the New, Deleted and Updated files still waiting for a
            // decision.
            return this.ImageHelper.WorkMode == ImageFilesWorkModes.Controller && this.SelectedFile != null &&
                (this.SelectedFile.ApplicationState == RFileObjectStates.New || this.SelectedFile.ApplicationState == RFileObjectStates.Deleted ||
                 this.SelectedFile.ApplicationState == RFileObjectStates.Updated);
        }

        /// <summary>
        /// Asks for a file in the step's load folder, of the step's extensions (listed with a comma),
        /// and passes the one chosen on.
        /// </summary>
        private void WithChosenFile(Action<string> action)
        {
            OpenFileDialog dialog = new OpenFileDialog();
            if (this.ImageHelper.LoadDirectory != null)
                dialog.InitialDirectory = this.ImageHelper.LoadDirectory.FullName;
            // Each extension is trimmed of spaces, dots and asterisks and joined into a single
            // pattern. E.g. "jpg, .png,*.tif" gives *.jpg;*.png;*.tif. An empty setting leaves the
            // dialog with no filter.
            if (!string.IsNullOrEmpty(this.ImageHelper.AvailableFileExtensions))
                dialog.Filter = "Изображения|*." + string.Join(";*.", this.ImageHelper.AvailableFileExtensions.Split(',').Select(e => e.Trim(' ', '.', '*')));
            // ShowDialog returns a nullable bool; only true runs the action, so cancelling does
            // nothing.
            if (dialog.ShowDialog() == true)
                action(dialog.FileName);
        }

        /// <summary>
        /// Выполняет запуск типовой операции редактирования идентификационных документов
        /// </summary>
        private void RunEditImagesOperation()
        {
            // The check is repeated so that a direct call cannot start the operation when it is
            // missing or was dropped for lack of right.
            if (this.CanRunEditImagesOperation())
            {
                // The client ID is always passed. The external system ID is passed only when the
                // helper has one, and the two type lists are passed as their raw strings only when
                // they are set.
                RNamedNullableValueListBase parameters = new RNamedNullableValueList();
                parameters.Add(new RNamedNullableValue("ИДКлиента", new NumberWrapper(this.Client.ID)));
                
                if (this.ImageHelper.ExternalSystem != null)
                {
                    parameters.Add(new RNamedNullableValue("ИДВнешнейСистемы", new NumberWrapper(this.ImageHelper.ExternalSystem.ID)));
                }

                if (!basePhaseActivity.AvailableDocumentTypeIDList.IsNull)
                {
                    parameters.Add(new RNamedNullableValue("СписокДоступныхТиповДокументов", new StringWrapper(basePhaseActivity.AvailableDocumentTypeIDList.Value)));
                }
                if (!basePhaseActivity.NecessaryDocumentTypeIDList.IsNull)
                {
                    parameters.Add(new RNamedNullableValue("СписокНеобходимыхТиповДокументов", new StringWrapper(basePhaseActivity.NecessaryDocumentTypeIDList.Value)));
                }

                // A new engine activity is resolved for each run. The handler is attached before
                // Start so that a termination is not missed, and it detaches itself.
                this.editImagesActivity = ServiceLocator.Instance.Resolve<IOperationEngineActivity>();
                this.editImagesActivity.Terminated += EditImagesActivity_Terminated;

                // The busy flag stays set until EditImagesActivity_Terminated clears it.
                this.IsLongAction = true;
                this.editImagesActivity.Start(this.EditImagesTypicalOperation, parameters);
            }
        }

        /// <summary>
        /// Выполняет проверку возможности выполнения запуска типовой операции редактирования идентификационных документов
        /// </summary>
        private bool CanRunEditImagesOperation()
        {
            return this.EditImagesTypicalOperation != null;
        }

        /// <summary>
        /// Обработчик завершения выполнения редактирования изображений
        /// </summary>
        private void EditImagesActivity_Terminated(IActivity sender)
        {
            // The handler is detached first so that this engine activity cannot call it again.
            this.editImagesActivity.Terminated -= this.EditImagesActivity_Terminated;
            try
            {
                // Only a successful run reloads the client; any other result leaves the loaded
                // data as it was.
                if (sender.Result.Status == ActivityResultStatus.Success)
                {
                    decimal codclient = this.client.ID;
                    // The field is cleared without a notification; the new object is then assigned
                    // through the property, which does notify.
                    this.client = null;

                    this.Client = RBusinessObjectFactory.Current.CreateObject<RClient>(codclient);
                    this.Client.Load();
                    // OnSetClient clears the helper's lists, so decisions and changes made before
                    // the edit operation are dropped, and it picks the selected document again.
                    this.OnSetClient();
                }
            }
            finally
            {
                // The finally block clears the busy flag even when reloading the client throws.
                this.IsLongAction = false;
            }
        }

        /// <summary>
        /// Выполняет действия после заполнения вьюмодели клиентом
        /// </summary>
        private void OnSetClient()
        {
            this.RaisePropertyChanged(() => this.Documents);
            // The helper's lists are cleared so that nothing from an earlier load of the client
            // carries over to the new documents.
            this.ImageHelper.ImageList.Clear();
            this.ImageHelper.ControllerActionList.Clear();
            this.ImageHelper.ChangedImageList.Clear();
            RClientIdentDoc document = null;
            // In Controller mode, the first document in Documents order that has a New, Deleted or
            // Changed file, one still to be decided, is preferred.
            if (this.ImageHelper.WorkMode == ImageFilesWorkModes.Controller)
            {
                document = this.Documents.Where(p => p.AttachedFiles.Where(c => c.ApplicationState == RFileObjectStates.New ||
                                                                              c.ApplicationState == RFileObjectStates.Deleted || 
                                                                              c.ApplicationState == RFileObjectStates.Changed).FirstOrDefault() != null).FirstOrDefault();
            }

            if (document == null)
            {
                // Otherwise the first document that has a Saved file is taken.
                document = this.Documents.Where(p => p.AttachedFiles.Where(c => c.ApplicationState == RFileObjectStates.Saved).FirstOrDefault() != null).FirstOrDefault();
            }

            // Failing that, the first listed document is taken only when the available-types list
            // is preset; otherwise nothing is selected.
            if (document == null && presetAvailableDocumentTypeList.Count > 0)
            {
                document = this.Documents.FirstOrDefault();
            }

            // Setting the selection also resets AllFiles to the chosen document's files.
            this.SelectedDocument = document;
        }

        #region Проверка результата клиентской услуги

        /// <summary>
        /// Выполняет проверку результата выполнения клиентской услуги
        /// </summary>
        private void OnCheckClientServiceResult()
        {
            IActivityParameters parameters = new ActivityParameters();

            resultCheckActivity = new ResultCheckClientIdentDocAttachedFilesActivity();
            // Only documents that have at least one saved, non-deleted file are offered; a
            // document with only New files is left out.
            resultCheckActivity.Documents = this.Documents.Where(
                p => p.AttachedFiles.Where(
                    v => v.ApplicationState == RFileObjectStates.Saved && !v.Deleted
                    ).FirstOrDefault() != null
                    ).ToList();
            resultCheckActivity.SelectedDocument = this.SelectedDocument;
            // The handler is attached before Start and detaches itself when the activity ends.
            resultCheckActivity.Terminated += this.ResultCheckActivity_Terminated;

            this.IsLongAction = true;
            // The decision activity runs with this step's activity as its visual parent and shows
            // a waiting message meanwhile.
            resultCheckActivity.Start(parameters, this.Activity as IVisualActivity, "Ожидание принятия решения по сверке");
        }

        /// <summary>
        /// Выполняет действия после завершения принятия решения о результатах сверки
        /// </summary>
        /// <param name="sender">Источник события</param>
        private void ResultCheckActivity_Terminated(IActivity sender)
        {
            // The handler is detached first so that this decision activity cannot call it again.
            this.resultCheckActivity.Terminated -= this.ResultCheckActivity_Terminated;
            RClientIdentDoc correctDocument = null;
            IUserCollectionItem error = null;
            // correct stays null unless the decision activity succeeded. In that case nothing is
            // recorded and the step stays open.
            bool? correct = null;

            try
            {
                if (sender.Result.Status == ActivityResultStatus.Success)
                {
                    var co = sender.Result.ResultObject;
                    // The result object decides the outcome: a document means the check passed,
                    // and any other object is taken as an error item.
                    correctDocument = co as RClientIdentDoc;
                    if (correctDocument != null)
                    {
                        correct = true;
                    }
                    else
                    {
                        error = co as IUserCollectionItem;
                        correct = false;
                    }
                }
            }
            finally
            {
                this.IsLongAction = false;
            }

            if (correct.HasValue)
            {
                // This cast assumes the step runs a CheckClientIdentDocAttachedFilesActivity, the
                // only kind that reaches ServiceClient handling here.
                var activity = this.Activity as CheckClientIdentDocAttachedFilesActivity;
                if (correct.Value)
                {
                    // A pass records result 0 and the matched document's type ID. The base Ok then
                    // completes the step without this class's validation and saving.
                    activity.PhaseResult.Value = 0;
                    activity.ProducedDocumentTypeID.Value = correctDocument.Type.ID;

                    base.OnOkCommand();
                }
                else
                {
                    // A failure records the error item's ID as the phase result.
                    activity.PhaseResult.Value = error.ID;

                    // With interruptOnError set, the script errors are replaced by one error
                    // carrying the item's name and the activity is terminated. Otherwise the step
                    // completes normally with the error ID in its result.
                    if (interruptOnError)
                    {
                        this.ScriptState.ErrorCollection.Clear();
                        this.ScriptState.ErrorCollection.Add(new RError("TEXT", error.Name));
                        this.Activity.Terminate(); //прерываем выполнение операции
                    }
                    else
                    {
                        base.OnOkCommand();
                    }
                }
            }
        }

        #endregion
    }
}
