/*
 * Drives one process phase that creates, views, edits, verifies or deletes a dossier document,
 * with the mode taken from the activity. The constructor reads the mode and file settings from the
 * activity and builds the image-file helper. OnInitialize then either prepares a type list and
 * owner for a new document, or loads the single document referenced by the operation. Choosing a
 * type in New mode builds a fresh document. On OK the document is saved in a transaction together
 * with its operation row, or deleted; closing outside View mode records a user-cancel error in the
 * script state.
 */
using System;
using System.Collections.Generic;
using System.Windows;

using QUARATOR.Activity.Core;
using QUARATOR.BankOperation;
using QUARATOR.Business.BankOperation;
using QUARATOR.Business.Core;
using QUARATOR.Business.Document;
using QUARATOR.Business.ExternalSystem;
using QUARATOR.Business.TypeManager;
using QUARATOR.BusinessFactory;
using QUARATOR.Common;
using QUARATOR.Client.DALDAVEL.Presentation;
using QUARATOR.Core;
using QUARATOR.Documents.DALDAVEL.Applications.Activities;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.Documents.DALDAVEL.Applications.ViewModels
{
  /// <summary>
  /// Фаза "Редактировать документ в досье документов"
  /// </summary>
  public class DossierDocumentEditViewModel : RBaseEditablePhaseViewModel
  {
    /// <summary>
    /// Текущая задача процесса
    /// </summary>
    private IDossierDocumentActivity phaseActivity;

    /// <summary>
    /// Документ
    /// </summary>
    private RDossierDocument document;

    /// <summary>
    /// Коллекция типов документов
    /// </summary>
    private List<IMetadataType> documentTypes;

    /// <summary>
    /// Тип документа
    /// </summary>
    private IMetadataType documentType;

    /// <summary>
    /// Владелец документа
    /// </summary>
    private IObject owner;

    /// <summary>
    /// Режим работы фазы
    /// </summary>
    private DossierDocumentPhaseWorkModes workMode;

    /// <summary>
    /// The activity is expected to implement IDossierDocumentActivity; its optional fields supply
    /// the mode and the settings of the file helper.
    /// </summary>
    public DossierDocumentEditViewModel(IActivity activity)
      : base(activity)
    {
      phaseActivity = activity as IDossierDocumentActivity;

      // View is used when the activity carries no mode; otherwise the stored number is cast to the
      // enum value with the same number. WorkMode has to be set before ImageHelper is built below,
      // because ImageWorkMode and IsReadOnly are computed from it at that moment.
      WorkMode = DossierDocumentPhaseWorkModes.View;
      if (!phaseActivity.WorkMode.IsNull)
      {
        int intWorkMode = Convert.ToInt32(phaseActivity.WorkMode.Value.Value);
        WorkMode = (DossierDocumentPhaseWorkModes)intWorkMode;
      }

      // Подготовка системы для работы с потоками изображения документа
      IExternalSystem externalSystem = null;
      // The external system is loaded only when an ID is given; with none, null is passed to the
      // file helper.
      if (!phaseActivity.ExternalSystemID.IsNull)
      {
        externalSystem = RBusinessObjectFactory.Current.GetObject(phaseActivity.ExternalSystemID.Value.Value,
          typeof(IExternalSystem)) as IExternalSystem;
        externalSystem.Load();
      }

      var directoryInfo = default(System.IO.DirectoryInfo);
      var path = !phaseActivity.LoadDirectory.IsNull ? phaseActivity.LoadDirectory.Value : string.Empty;
      directoryInfo = default(System.IO.DirectoryInfo);
      // A load directory is passed only when the path is set and exists on disk; otherwise the
      // helper receives null.
      if (!string.IsNullOrEmpty(path) && System.IO.Directory.Exists(path))
      {
        directoryInfo = new System.IO.DirectoryInfo(path);
      }

      // Создать помощника по работе с файлами изображения документа
      ImageHelper = new RImageFileHelper(ImageWorkMode, IsReadOnly, externalSystem,
        !phaseActivity.NeedAcceptToNewFiles.IsNull ? phaseActivity.NeedAcceptToNewFiles.Value.Value : false,
        directoryInfo, phaseActivity.FileMaxSize.IsNull ? default(decimal?) : phaseActivity.FileMaxSize.Value.Value,
        !phaseActivity.AvailableFileExtensions.IsNull ? phaseActivity.AvailableFileExtensions.Value : string.Empty, true);
    }

    /// <summary>
    /// Changing the mode after construction does not rebuild ImageHelper, which keeps the file mode
    /// and read-only flag computed in the constructor.
    /// </summary>
    public DossierDocumentPhaseWorkModes WorkMode
    {
      get { return workMode; }
      set
      {
        workMode = value;
        RaisePropertyChanged(() => WorkMode);
      }
    }

    /// <summary>
    /// Документ
    /// </summary>
    public RDossierDocument Document
    {
      get { return document; }
      set
      {
        document = value;
        RaisePropertyChanged(() => Document);
      }
    }

    /// <summary>
    /// Коллекция типов документов
    /// </summary>
    public List<IMetadataType> DocumentTypes
    {
      get { return documentTypes; }
      set
      {
        documentTypes = value;
        RaisePropertyChanged(() => DocumentTypes);
      }
    }

    /// <summary>
    /// Тип документа
    /// </summary>
    public IMetadataType DocumentType
    {
      get { return documentType; }
      set
      {
        documentType = value;

        RaisePropertyChanged(() => DocumentType);
        // Only in New mode does picking a type create a fresh document, replacing any document
        // built for a previously picked type. Owner must already be set, as OnInitialize does, so
        // that the new document gets it.
        if (WorkMode == DossierDocumentPhaseWorkModes.New &&
          documentType != null)
        {
          Document = new RDossierDocument(true, Convert.ToInt64(documentType.ID));
          Document.Owner = Owner;
          Document.CreationUser = ScriptState.User;
          Document.GenerateNumber(ScriptState.ODDT);

          // AllFiles reads from Document, so bindings are told it changed when the document is
          // replaced.
          RaisePropertyChanged(() => AllFiles);
        }

        // Runs in every mode and also for a null type, so the missing-type error is cleared or
        // added on each change.
        CheckDocument();
      }
    }

    /// <summary>
    /// Владелец документа
    /// </summary>
    public IObject Owner
    {
      get { return owner; }
      set
      {
        owner = value;
        RaisePropertyChanged(() => Owner);
      }
    }

    /// <summary>
    /// Читаемый документ
    /// </summary>
    public bool IsReadOnly
    {
      get
      {
        // New and Edit, and any other mode value, leave the document editable.
        return WorkMode == DossierDocumentPhaseWorkModes.View ||
          WorkMode == DossierDocumentPhaseWorkModes.Delete ||
          WorkMode == DossierDocumentPhaseWorkModes.Controller;
      }
    }

    /// <summary>
    /// Подключенные к документу файлы
    /// </summary>
    public ROwnerFileObjectCollection AllFiles
    {
      get
      {
        if (Document == null) return null;

        return Document.AttachedFiles;
      }
    }

    /// <summary>
    /// Режим работы галереи с файлами
    /// </summary>
    public ImageFilesWorkModes ImageWorkMode
    {
      get
      {
        ImageFilesWorkModes result = ImageFilesWorkModes.View;

        // Controller maps to Verify; View and Delete map to View through IsReadOnly; New and Edit
        // map to Edit.
        if (WorkMode == DossierDocumentPhaseWorkModes.Controller)
          result = ImageFilesWorkModes.Verify;
        else
          result = IsReadOnly ? ImageFilesWorkModes.View : ImageFilesWorkModes.Edit;

        return result;
      }
    }

    /// <summary>
    /// Помощник по работе с файлами изображения документа
    /// </summary>
    public RImageFileHelper ImageHelper { get; private set; }

    protected override void OnInitialize()
    {
      base.OnInitialize();

      try
      {
        // Заполняем входные переменные только для нового документа. В остальных случаях документ должен быть в работе
        if (WorkMode == DossierDocumentPhaseWorkModes.New)
        {
          // Base type, owner ID and owner type are required; a missing one throws and reaches the
          // catch below, which terminates the activity. The tree ID is optional: with it, the
          // offered types are narrowed by tree and owner; without it, every type available under
          // the base type is offered.
          decimal? baseTypeID = default(decimal?);
          decimal? treeID = default(decimal?);

          // Получаем идентификатор базового типа
          if (phaseActivity.BaseTypeID.IsNull)
            throw new RGeneralException("TEXT", "Не задан базовый класс для документа");

          baseTypeID = phaseActivity.BaseTypeID.Value.Value;

          // Получам владельца документа
          if (phaseActivity.OwnerID.IsNull)
            throw new RGeneralException("TEXT", "Не задан идентификатор владельца документа");

          decimal ownerID = phaseActivity.OwnerID.Value.Value;

          // Получаем тип владельца документа
          if (phaseActivity.OwnerTypeID.IsNull)
            throw new RGeneralException("TEXT", "Не задан идентификатор типа владельца документа");

          decimal ownerTypeID = phaseActivity.OwnerTypeID.Value.Value;

          // Получаем идентификатор типового дерева
          if (!phaseActivity.TreeID.IsNull)
            treeID = phaseActivity.TreeID.Value.Value;

          // Получаем коллекцию доступных для выбора типов документов по типовому дереву
          if (treeID != null)
            DocumentTypes = RDossierDocument.GetAvailableDocumentTypesByTree(baseTypeID.Value, treeID.Value, ownerID);
          else
            DocumentTypes = RDossierDocument.GetAvailableDocumentTypes(baseTypeID.Value);

          #region Устанавливаем входные параметры фабрики объектов
          // Получаем владельца документа
          Owner = RBusinessObjectFactory.Current.GetObject(ownerID, ownerTypeID);
          #endregion
        }
        else
        {
          // Получаем строку операции с документом
          if (ScriptState.OperationDocuments.Count != 1)
            throw new RGeneralException("OPERDOC004", ScriptState.OPID.ToString());

          // Получаем документ
          if (ScriptState.OperationDocuments.Count == 1)
          {
            // Идентификатор документа
            decimal documentID = ScriptState.OperationDocuments[0].PrimaryObjectID;
            // Идентификатор типа документа
            long documentTypeID = ScriptState.OperationDocuments[0].PrimaryObjectTypeID;

            // создаем базовый объект, т.к. мы не знаем конкретного типа документа
            Document = RBusinessObjectFactory.Current.CreateObject(documentID, documentTypeID) as RDossierDocument;
            // The factory creates an object for the stored type ID, which is cast to
            // RDossierDocument, and Load fills it from storage.
            Document.Load();

            DocumentTypes = new List<IMetadataType>();
            // The field is set directly rather than through DocumentType, so the setter does not
            // replace the loaded document. The change notice is raised by hand instead, and the
            // list holds only this one type.
            documentType = Document.MetadataObject;
            RaisePropertyChanged(() => DocumentType);
            DocumentTypes.Add(documentType);

            // Получаем владельца документа
            Owner = Document.Owner;
          }
        }

        // Re-runs the check after the type may have been set, which clears the missing-type error
        // for a loaded document; in New mode the error stays until a type is chosen.
        CheckDocument();
      }
      catch (RGeneralException error)
      {
        // Errors are shown and copied to the script state for the parent process, and the activity
        // is terminated, so the phase does not continue without an owner or document.
        ShowErrors(error.ErrorCollection);

        ScriptState.ErrorCollection.AddRange(error.ErrorCollection);
        Activity.Terminate();
      }
    }

    /// <summary>
    /// Создать строку операции
    /// </summary>
    /// <param name="pConnection">Соединение</param>
    private void CreateOperationDocument(IRSaveProvider pConnection)
    {
      ROperationDocument operationDocument = default(ROperationDocument);
      // With no operation row yet, a new one is bound to the current bank operation and the
      // typical operation ID; otherwise the first existing row is reused and updated.
      if (ScriptState.OperationDocuments.Count == 0)
      {
        IBankOperation bankOperation = ScriptState.BankOperation;
        operationDocument = new ROperationDocument(bankOperation);
        // Установим признак создания нового объекта
        operationDocument.New = true;
        operationDocument.TypicalOperationDocumentID = ScriptState.IDTP;
      }
      else
        operationDocument = ScriptState.OperationDocuments[0] as ROperationDocument;

      operationDocument.PrimaryObjectID = Document.ID;
      operationDocument.PrimaryObjectBaseTypeID = Document.TypeID;
      // Saved through the caller's connection, so it commits or rolls back together with the
      // document in the same transaction.
      operationDocument.Save(pConnection);
    }

    /// <summary>
    /// Проверить документ и сохранить
    /// </summary>
    /// <returns>Истина - если документ сохранен без ошибок, Ложь - если ошибки есть</returns>
    private bool SaveDocument()
    {
      // result becomes true only when ShowErrors returns true for the errors of the first attempt;
      // after a clean first commit it stays false and the second block is skipped. isCommit is the
      // value returned.
      bool result = false;
      bool isCommit = false;

      #region На сервере
      try
      {
        // Соединение
        using (var connection = REnvironment.Current.SaveProviderPool.GetProvider())
        {
          // The pooled connection is locked for the whole transaction, so other code that locks
          // the same provider waits until it ends.
          lock (connection)
          {
            try
            {
              // Открываем транзакцию
              connection.BeginTransaction(ScriptState);

              // Если создаем новый документ, то необходимо установить дату создания
              if (Document.New)
                Document.StartDate = REnvironment.Current.SystemPreferences.DBSysdate;

              // Сохраняем документ
              Document.Save(connection);

              // Работаем со строкой операции у документа
              if (WorkMode == DossierDocumentPhaseWorkModes.New)
                CreateOperationDocument(connection);

              // Подтверждаем транзакцию
              connection.Commit();
              isCommit = true;
            }
            catch (RGeneralException e_transactionexception)
            {
              // Any failure rolls back an open transaction and is rethrown as RGeneralException,
              // so the outer catch handles both kinds alike; any other exception is wrapped with
              // its full text.
              if (connection.IsTransactionActive)
                connection.Rollback();
              throw new RGeneralException(e_transactionexception.ErrorCollection);
            }
            catch (Exception e_exception)
            {
              if (connection.IsTransactionActive)
                connection.Rollback();
              throw new RGeneralException(e_exception.ToString());
            }
          }
        }
      }
      catch (RGeneralException e_saveerror)
      {
        // The first attempt's errors are shown here and not rethrown; the value ShowErrors returns
        // decides whether the second save runs.
        result = ShowErrors(e_saveerror.ErrorCollection);
      }
      #endregion

      #region На клиенте
      // Repeats the save and the operation row in a new transaction, without setting StartDate
      // again. Errors other than warnings are rolled back and rethrown to OnOkCommand.
      if (result)
      {
        // Соединение
        using (IRSaveProvider connection = REnvironment.Current.SaveProviderPool.GetProvider())
        {
          lock (connection)
          {
            try
            {
              // Открываем транзакцию
              connection.BeginTransaction(ScriptState);

              // Сохраняем документ
              Document.Save(connection);

              // Работаем со строкой операции у документа
              if (WorkMode == DossierDocumentPhaseWorkModes.New)
                CreateOperationDocument(connection);

              // Подтверждаем транзакцию
              connection.Commit();
              isCommit = true;
            }
            catch (RGeneralException e_clienterror)
            {
              // A failure made only of warnings is committed instead of rolled back, and isCommit
              // records that commit.
              if (e_clienterror.ErrorCollection.ContainsOnlyWarnings)
              {
                connection.Commit();
                isCommit = true;
              }
              else
              {
                if (connection.IsTransactionActive)
                  connection.Rollback();
                throw new RGeneralException(e_clienterror.ErrorCollection);
              }
            }
          }
        }
      }
      #endregion

      // True when either transaction committed; false when the first failed and ShowErrors did not
      // allow the second to run.
      return isCommit;
    }

    /// <summary>
    /// Удалить документ
    /// </summary>
    private void DeleteDocument()
    {
      // A transaction is opened even when nothing is deleted: with an external system in the
      // helper, the document is not removed and an empty transaction is committed.
      using (var connection = REnvironment.Current.SaveProviderPool.GetProvider())
      {
        lock (connection)
        {
          try
          {
            // Открываем транзакцию
            connection.BeginTransaction(ScriptState);

            // Удаляем документ
            if (!ImageHelper.HasExternalSystem)
              Document.Delete(connection);

            // Подтверждаем транзакцию
            connection.Commit();
          }
          catch (RGeneralException error)
          {
            // Rollback and rethrow send the errors to OnOkCommand, which shows them and keeps the
            // phase open.
            if (connection.IsTransactionActive)
              connection.Rollback();
            throw new RGeneralException(error.ErrorCollection);
          }
        }
      }
    }

    protected override void OnOkCommand()
    {
      // Only New, Edit and Delete ask for confirmation; Controller saves without asking, and View
      // just closes through the base command.
      bool confirm = true;

      if (WorkMode == DossierDocumentPhaseWorkModes.New || WorkMode == DossierDocumentPhaseWorkModes.Edit)
      {
        if (MessageBoxResult.Yes != MessageBox.Show("Сохранить документ?", "Внимание",
          MessageBoxButton.YesNo, MessageBoxImage.Question))
          confirm = false;
      }
      else if (WorkMode == DossierDocumentPhaseWorkModes.Delete)
      {
        if (MessageBoxResult.Yes != MessageBox.Show("Удалить документ?", "Внимание",
          MessageBoxButton.YesNo, MessageBoxImage.Question))
          confirm = false;
      }

      // A declined prompt skips both the save and base.OnOkCommand, leaving the phase open.
      if (confirm)
      {
        try
        {
          // Сохраняем документ с проверкой ошибок
          if (WorkMode == DossierDocumentPhaseWorkModes.New
            || WorkMode == DossierDocumentPhaseWorkModes.Edit
            || WorkMode == DossierDocumentPhaseWorkModes.Controller)
          {
            // Подготовка файлов к сохранению
            ImageHelper.PrepareToSave(Document.AttachedFiles);

            // Files are prepared before SaveDocument runs; a false result keeps the phase open, as
            // does any error caught below.
            confirm = SaveDocument();
          }
          else if (WorkMode == DossierDocumentPhaseWorkModes.Delete)
            DeleteDocument();
        }
        catch (RGeneralException e_error)
        {
          confirm = false;
          ShowErrors(e_error.ErrorCollection);
        }
      }

      if (confirm)
        base.OnOkCommand();
    }

    protected override void OnValidate()
    {
      // Validation is skipped while no document exists, as in New mode before a type is chosen.
      // File changes are checked only in New and Edit; file validation runs whenever files and the
      // helper exist, and document validation always runs.
      if (Document != null)
      {
        if ((WorkMode == DossierDocumentPhaseWorkModes.New ||
          WorkMode == DossierDocumentPhaseWorkModes.Edit) &&
          Document.AttachedFiles != null &&
          ImageHelper != null)
        {
          // Проверяем изменения в файлах документа
          ImageHelper.CheckChanges();
        }

        // Объявляем коллекцию ошибок
        RErrorCollection errors = new RErrorCollection();

        // Проверяем файлы документа
        if (Document.AttachedFiles != null && ImageHelper != null) ImageHelper.Validate(Document.AttachedFiles, errors);

        // Проверяем документ
        ErrorCollection.AddRange(errors);
        ErrorCollection.AddRange(Document.Validate());
      }

      base.OnValidate();
    }

    /// <summary>
    /// The script state's error list is cleared first, so in modes other than View only the cancel
    /// error remains for the parent task; in View, closing is not treated as a failure.
    /// </summary>
    protected override void OnCloseCommand()
    {
      // Очищаем список ошибок
      ScriptState.ErrorCollection.Clear();

      // Если мы не в режиме просмотра, то родительская задача должна завершиться с ошибкой - отмена действия пользователя.
      if (WorkMode != DossierDocumentPhaseWorkModes.View)
        ScriptState.AddError("USER_CANCEL", "");

      base.OnCloseCommand();
    }

    /// <summary>
    /// Проверить документ
    /// </summary>
    private void CheckDocument()
    {
      // Called from OnInitialize and on each DocumentType change: errors are cleared first, and
      // the type error is added back only while no type is chosen.
      ClearErrors();

      // Проверяем выбор типа документа
      if (DocumentType == null)
      {
        AddError("DocumentType", "Не задан тип документа");
      }
    }
  }
}
