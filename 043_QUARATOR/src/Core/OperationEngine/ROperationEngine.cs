/*
 * Drives a bank operation's phase lifecycle against the database through service objects run on a
 * shared save provider. It creates an operation with its parameters and documents, takes the
 * current phase into work or rollback, builds the phase's parameter list, and records how
 * execution or rollback ended. ExecutePhase and RollbackPhase store the phase chain element's
 * previous state, user, workstation and department in fields. CompleteExecutingPhase and
 * CompleteRollbackingPhase read those fields back when the work was cancelled, so each Complete
 * call relies on the matching start call made earlier on the same instance. Phase-level database
 * steps lock the provider and run in a transaction that is committed, or rolled back and rethrown.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Text;
using QUARATOR.BankOperation;
using QUARATOR.BankOperation.Service;
using QUARATOR.BankTopology;
using QUARATOR.Business.BankOperation;
using QUARATOR.Business.BankTopology;
using QUARATOR.Business.Core;
using QUARATOR.Business.TypeManager;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Core.OperationEngine.Exceptions;
using QUARATOR.Core.OperationEngine.Internal.Service;
using QUARATOR.Protocol.Core;
using QUARATOR.TypeManager;

namespace QUARATOR.Core.OperationEngine
{
  /// <summary>
  /// R объект "Подсистема выполнения операций"
  /// </summary>
  [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
  internal class ROperationEngine : ROperationEngineBase
  {
    /// <summary>
    /// State of the phase chain element before this engine took it, as reported by the execute or
    /// rollback service. The cancel paths of the Complete methods cast it back to BankPhaseState to
    /// restore the local phase.
    /// </summary>
    private int m_PreviousPhaseState;
    /// <summary>
    /// These three IDs are filled together with m_PreviousPhaseState and handed back to
    /// RPhaseReleaseService, so a cancelled phase returns to its former owner.
    /// </summary>
    private decimal? m_PreviousUserID;
    private decimal? m_PreviousWorkstationID;
    private decimal? m_PreviousDepartmentID;
    /// <summary>
    /// Phase being executed or rolled back. Set by SetExecutePhase or RollbackPhase and read by the
    /// Complete methods through WorkingPhase.
    /// </summary>
    private RBankPhase m_WorkingPhase;
    /// <summary>
    /// Computed phase parameters. They are assigned only through the ParametersList setter and read
    /// by SaveOutputBankOpParameters when a phase finishes.
    /// </summary>
    private List<RExecutingPhaseParam> m_ParametersList;

    /// <summary>
    /// Engine with no operation attached yet; CreateBankOperation throws unless BankOperation is
    /// still null.
    /// </summary>
    public ROperationEngine(IUser user, IWorkstation workstation, IDepartment department)
      : base(user, workstation, department)
    {
    }

    /// <summary>
    /// Engine bound to an existing operation and script state, used for phase execution and
    /// rollback.
    /// </summary>
    public ROperationEngine(ScriptState scriptState, RBankOperation bankOperation, IUser user, IWorkstation workstation, IDepartment department)
      : base(scriptState, bankOperation, user, workstation, department)
    {
    }
    #region Properties

    /// <summary>
    /// Получить выполняемый этап
    /// </summary>
    public RBankPhase WorkingPhase
    {
      get { return m_WorkingPhase; }
    }

    /// <summary>
    /// Получить параметры выполняемого этапа
    /// </summary>
    internal List<RExecutingPhaseParam> ParametersList
    {
      get { return m_ParametersList; }
      set { m_ParametersList = value; }
    }

    /// <summary>
    /// Состояние элемента цепочки этапа до взятия его в работу.
    /// Если -1, то элемент при старте был свободен.
    /// </summary>
    internal int PreviousPhaseState
    {
      get { return m_PreviousPhaseState; }
    }

    /// <summary>
    /// Пользователь, работавший с этапом до взятия его в работу.
    /// </summary>
    internal decimal? PreviousUserID
    {
      get { return m_PreviousUserID; }
    }

    /// <summary>
    /// Рабстанция, с которой работали до этапа до взятия его в работу.
    /// </summary>
    internal decimal? PreviousWorkstationID
    {
      get { return m_PreviousWorkstationID; }
    }

    /// <summary>
    /// Отделение, в котором работали до этапа до взятия его в работу.
    /// </summary>
    internal decimal? PreviousDepartmentID
    {
      get { return m_PreviousDepartmentID; }
    }

    #endregion Properties

    #region Public interface

    /// <summary>
    /// Takes the operation's current phase as the working phase. It also gives that phase to the
    /// script state, so expressions evaluated later in FormParameter see the same phase.
    /// </summary>
    internal void SetExecutePhase()
    {
      RBankOperation bankOperation = BankOperation;
      RBankPhase workingPhase = bankOperation.CurrentPhase as RBankPhase;
      m_WorkingPhase = workingPhase;
      ScriptState.WorkingPhase = workingPhase;
    }

    /// <summary>
    /// Приступить к выполнению этапа
    /// </summary>
    internal void ExecutePhase(IRSaveProvider provider, IUser user, IWorkstation workstation, IDepartment department)
    {
      // Must come first: m_WorkingPhase.OrderNumber, used below, is only valid after this call.
      SetExecutePhase();

      RBankOperation bankOperation = BankOperation;
      // The service identifies the chain element by operation ID and phase order number, and
      // records the acting department, user and workstation.
      RPhaseExecuteService phaseExecutingService = new RPhaseExecuteService();
      {
        phaseExecutingService.OperationID = bankOperation.ID;
        phaseExecutingService.DepartmentID = department.ID;
        phaseExecutingService.UserID = user.ID;
        phaseExecutingService.PhaseNumber = m_WorkingPhase.OrderNumber;
        phaseExecutingService.WorkstationID = workstation.ID;
      }

      // The lock keeps other threads from running their own transactions on the shared provider
      // while this one is open.
      lock (provider)
      {
        provider.BeginTransaction();
        try
        {
          phaseExecutingService.Execute(provider);
          provider.Commit();
        }
        catch (Exception)
        {
          // On failure the transaction is undone and the exception rethrown, so the previous-owner
          // fields and the local phase state below keep their old values.
          provider.Rollback();
          throw;
        }
      }

      // Saved so that CompleteExecutingPhase can hand the element back to its former owner if the
      // user cancels.
      m_PreviousPhaseState = phaseExecutingService.PreviousPhaseState;
      m_PreviousUserID = phaseExecutingService.PreviousUserID;
      m_PreviousWorkstationID = phaseExecutingService.PreviousWorkstationID;
      m_PreviousDepartmentID = phaseExecutingService.PreviousDepartmentID;

      // The in-memory phase is marked Processing only after the database change has committed.
      m_WorkingPhase.State = BankPhaseState.Processing;
    }

    /// <summary>
    /// Откатить выполнение этапа
    /// </summary>
    internal void RollbackPhase(IRSaveProvider provider, IUser user, IWorkstation workstation, IDepartment department)
    {
      RBankOperation bankOperation = BankOperation;
      IBankPhase workingPhase = bankOperation.CurrentPhase;

      // A phase in Ready state has not been started, so the phase to roll back is its predecessor.
      // Example: current phase 3 is Ready with PreviousOrderNumber 2, so phase 2 is rolled back.
      // Any other state rolls back the current phase itself.
      if (workingPhase.State == BankPhaseState.Ready)
      {
        workingPhase = bankOperation.BankPhases.FindByOrderNumber(workingPhase.PreviousOrderNumber);
      }

      m_WorkingPhase = workingPhase as RBankPhase;
      // The script state gets the interface reference, while m_WorkingPhase holds the RBankPhase
      // cast used for OrderNumber and State.
      ScriptState.WorkingPhase = workingPhase;

      // Identified the same way as the execute service, but addressed to the phase chosen above.
      RPhaseRollbackService phaseRollbackService = new RPhaseRollbackService();
      {
        phaseRollbackService.OperationID = bankOperation.ID;
        phaseRollbackService.DepartmentID = department.ID;
        phaseRollbackService.UserID = user.ID;
        phaseRollbackService.PhaseNumber = m_WorkingPhase.OrderNumber;
        phaseRollbackService.WorkstationID = workstation.ID;

        // Same lock-and-transaction pattern as ExecutePhase; a failure rethrows before any field
        // is changed.
        lock (provider)
        {
          provider.BeginTransaction();
          try
          {
            phaseRollbackService.Execute(provider);

            provider.Commit();
          }
          catch (Exception)
          {
            provider.Rollback();
            throw;
          }
        }

        // Saved for the cancel path of CompleteRollbackingPhase, which releases the element back
        // to these values.
        m_PreviousPhaseState = phaseRollbackService.PreviousPhaseState;
        m_PreviousUserID = phaseRollbackService.PreviousUserID;
        m_PreviousWorkstationID = phaseRollbackService.PreviousWorkstationID;
        m_PreviousDepartmentID = phaseRollbackService.PreviousDepartmentID;
      }

      // The local state becomes the raw value -1, the value PreviousPhaseState uses for an element
      // that was free. CompleteRollbackingPhase then replaces it with the state returned by the
      // service.
      m_WorkingPhase.State = (BankPhaseState)(-1);
    }

    /// <summary>
    /// Deletes the attached operation in its own locked transaction. The BankOperation reference on
    /// this engine is not cleared.
    /// </summary>
    internal void DeleteBankOperation(IRSaveProvider provider)
    {
      RBankOperation bankOperation = BankOperation;

      RDeleteBankOperationService deleteBankOperationService;
      lock (provider)
      {
        deleteBankOperationService = new RDeleteBankOperationService();

        provider.BeginTransaction();
        try
        {
          deleteBankOperationService.OperationID = (long)bankOperation.ID;
          deleteBankOperationService.Execute(provider);
          provider.Commit();
        }
        catch
        {
          provider.Rollback();
          throw;
        }
      }
    }

    /// <summary>
    /// Builds one RExecutingPhaseParam per typical phase parameter. Each is paired by position i
    /// with the operation's execution setting at the same index. With rollback set, a Ready phase
    /// is replaced by its predecessor, matching the choice RollbackPhase makes, so the parameters
    /// belong to the phase being rolled back.
    /// </summary>
    internal List<RExecutingPhaseParam> FormInitPhaseParameters(IRSaveProvider provider, bool rollback)
    {
      List<RExecutingPhaseParam> paramList = new List<RExecutingPhaseParam>();

      RBankOperation bankOperation = BankOperation;
      IBankPhase bankPhase = bankOperation.CurrentPhase;

      if (rollback && bankPhase.State == BankPhaseState.Ready)
      {
        bankPhase = bankOperation.BankPhases.FindByOrderNumber(bankPhase.PreviousOrderNumber);
      }

      ITypicalPhase typicalPhase = bankPhase.TypicalPhaseInOperation.TypicalPhase;

      // Parameter counts come from two sources: the typical phase's definition and the operation's
      // per-phase setting.
      int paramCountInPhase = typicalPhase.PhaseParameters.Count;
      // On a mismatch a warning is logged and the loop uses the smaller count. Example: the phase
      // defines 5 parameters but the setting lists 3, so only 3 are built. With 7 settings and 5
      // definitions, 5 are built and the extra settings are ignored.
      if (bankPhase.TypicalPhaseInOperation.ExecutionPhaseParameters.Count != paramCountInPhase)
      {
        RProtocolManager.Current.PutMessage(RProtocolMessageTypes.Warning,
          String.Format(
            "OperationEngine: Несоответствие количества параметров типового этапа и настройки типовой операции\n" +
            "Типовой этап {0} имеет {1} параметров\n" +
            "Типовая операция {2} для этапа {3} имеет {4} параметров",
            typicalPhase.ID, typicalPhase.PhaseParameters.Count,
            bankOperation.TypicalOperationID, bankOperation.CurrentPhaseNumber,
            bankPhase.TypicalPhaseInOperation.ExecutionPhaseParameters.Count
          ));
        if (bankPhase.TypicalPhaseInOperation.ExecutionPhaseParameters.Count < paramCountInPhase)
        {
          paramCountInPhase = bankPhase.TypicalPhaseInOperation.ExecutionPhaseParameters.Count;
        }
      }

      for (int i = 0; i < paramCountInPhase; i++)
      {
        ITypicalPhaseParameter phaseParam = bankPhase.TypicalPhaseInOperation.TypicalPhase.PhaseParameters[i];

        RExecutingPhaseParam paramBox = new RExecutingPhaseParam(phaseParam);
        // Only a direct reference to an operation parameter gets a name below.
        // SaveOutputBankOpParameters writes back only named parameters, so empty or
        // expression-based ones are never saved as outputs.
        paramBox.NameOperParameter = String.Empty;

        //
        // Блок инициализации элементов массива
        // РАСЧЕТНЫХ ПАРАМЕТРОВ ЭТАПА
        //
        ITypicalPhaseParameterInOperation etapParamInOperation = bankPhase.TypicalPhaseInOperation.ExecutionPhaseParameters[i];
        // Three cases: an empty setting gives a typed null, an expression is evaluated by
        // FormParameter, and anything else is the name of an operation parameter whose stored
        // value is read.
        if (!etapParamInOperation.IsEmpty)
        {
          if (etapParamInOperation.IsExpression)
          {
            FormParameter(etapParamInOperation, paramBox, provider);
          }
          else
          {
            paramBox.NameOperParameter = etapParamInOperation.Expression;

            IBankOperationParameter operParam = null;
            // Global names are matched after upper-casing. They are resolved through a new
            // RBankOperationParameter instead of the operation's parameter list.
            if (IsPredefinedParameterName(paramBox.NameOperParameter))
            {
              operParam = GetPredefinedParameterValue(paramBox.NameOperParameter);
            }
            else
            {
              operParam = bankOperation.Parameters.Find(etapParamInOperation.Expression);
            }
            // A missing parameter and an empty stored value both produce a null wrapper of the
            // phase parameter's declared type.
            if (operParam != null && !String.IsNullOrEmpty(operParam.Value))
            {
              paramBox.Value = GetDataTypeWrapper(operParam.Value, phaseParam.Type);
            }
            else
            {
              paramBox.Value = GetDataTypeWrapper(null, phaseParam.Type);
            }
          }
        }
        else
        {
          paramBox.Value = GetDataTypeWrapper(null, phaseParam.Type);
        }
        // The list keeps definition order, so index i in the result matches PhaseParameters[i].
        paramList.Add(paramBox);
      }

      return paramList;
    }

    /// <summary>
    /// Wraps a global name in a parameter object bound to the current operation; the value is
    /// produced by RBankOperationParameter itself.
    /// </summary>
    private IBankOperationParameter GetPredefinedParameterValue(string paramName)
    {
      return new RBankOperationParameter(BankOperation, paramName);
    }

    /// <summary>
    /// True when the upper-cased name equals one of the fixed global parameter names in
    /// OperationGlobalParameters.
    /// </summary>
    private bool IsPredefinedParameterName(string paramName)
    {
      string name = paramName.ToUpper();
      bool isPredefinedPN =
        name == OperationGlobalParameters.GL_DCID ||
        name == OperationGlobalParameters.GL_DCTP ||
        name == OperationGlobalParameters.GL_DWID ||
        name == OperationGlobalParameters.GL_SDID ||
        name == OperationGlobalParameters.GL_SDTP ||
        name == OperationGlobalParameters.GL_SWID ||
        name == OperationGlobalParameters.GL_SEID ||
        name == OperationGlobalParameters.GL_FDID ||
        name == OperationGlobalParameters.GL_DCIDSTAT ||
        name == OperationGlobalParameters.GL_SDIDSTAT;
      return isPredefinedPN;
    }

    /// <summary>
    /// Создать операцию по документации
    /// </summary>
    public void CreateBankOperation(IRSaveProvider provider, IBankOperation parentOperation, DateTime operDate, ITypicalOperation typicalOperation,
        ICollection<IDraftOperationDocument> operDocuments, INamedNullableValueList parameters, StartBankOperationOptions options)
    {
      // One operation per engine: creating while an operation is already attached throws
      // InvalidOperationException.
      if (BankOperation != null)
      {
        throw new InvalidOperationException();
      }
      // A closed typical operation is rejected with error SM017, which carries its ID.
      if (typicalOperation.ApplicationState == TypicalOperationState.Closed)
      {
        throw new RGeneralException(new RError("SM017",
          Convert.ToInt64(typicalOperation.ID).ToString()));
      }

      RBankOperation newBankOperation = null;

      //Заполняем значениями параметры сервиса создания операции
      RCreateBankOperationService createBankOperationService = new RCreateBankOperationService();
      // Option flags are passed to the service as 0 or 1.
      createBankOperationService.AutoStart = Convert.ToInt16(options.HasFlag(StartBankOperationOptions.AutoStart));
      createBankOperationService.ProcessOperationDocumentsWithoutTerminating = Convert.ToInt16(options.HasFlag(StartBankOperationOptions.ProcessOperationDocumentsWithoutTerminating));
      createBankOperationService.DepartmentID = (long)Department.ID;
      createBankOperationService.OperDate = operDate;
      // With no parent operation, parent ID and phase number are sent as 0. CompleteExecutingPhase
      // uses that same 0 parent ID to recognise a standalone operation.
      if (parentOperation != null)
      {
        createBankOperationService.ParentOperationID = (long)parentOperation.ID;
        createBankOperationService.ParentPhaseNumber = parentOperation.CurrentPhaseNumber;
      }
      else
      {
        createBankOperationService.ParentOperationID = 0;
        createBankOperationService.ParentPhaseNumber = 0;
      }
      createBankOperationService.TypicalOperationDocumentID = (long)typicalOperation.TypicalOperationDocument.ID;
      createBankOperationService.TypicalOperationID = (long)typicalOperation.ID;
      createBankOperationService.UserID = (long)User.ID;
      createBankOperationService.WorkplaceID = (long)Workstation.ID;

      // Unlike the phase methods, no lock or transaction is taken here. The create, error-handler
      // flag, parameter, document and count services run on the provider one after another.
      createBankOperationService.Execute(provider);

      // Only with the ErrorHandler option is the new operation, identified by the ID the create
      // service returned, marked with the error-handler flag.
      if (options.HasFlag(StartBankOperationOptions.ErrorHandler))
      {
        RSetOperationErrorHandlerFlagService setOperationErrorHandlerFlagService = new RSetOperationErrorHandlerFlagService();
        {
          setOperationErrorHandlerFlagService.OperationID = createBankOperationService.OperationID;
          setOperationErrorHandlerFlagService.Execute(provider);
        }
      }

      //Получаем рекорд созданной операции
      newBankOperation = new RBankOperation(createBankOperationService.OperationID);

      // Сохраняем операционные параметры
      if (parameters != null)
      {
        // Operation parameters are stored at phase 0, meaning operation level rather than tied to
        // a phase.
        FillParametersToN14(provider, createBankOperationService.OperationID, 0, parameters);
      }
      // Сохраняем операционные документы
      if (operDocuments != null)
      {
        // Documents are stored at phase 0. The typical operation's exclusive-mode flag becomes the
        // mono flag of the bulk PL/SQL call.
        FillOperDocumentsToN02(provider, createBankOperationService.OperationID, 0, typicalOperation.IsWorkingInExclusiveMode, operDocuments);
      }
      //
      // Если операция НЕ технологическая и есть операционные документы,
      // получить коллекцию цепочек, определить первичный документ, включить
      // его в операцию, определить кол-во документов в операции, проверить исполнение принципа моно.
      //
      if (!typicalOperation.IsTechnologicalOperation && operDocuments != null && operDocuments.Count > 0)
      {
        // Output fields are zeroed before the call. The service returns the single document ID and
        // the document count, which are copied onto the new operation object.
        RRefreshOperationDocumentsCountService refreshOperationDocumentsCountService = new RRefreshOperationDocumentsCountService();
        {
          refreshOperationDocumentsCountService.OperationID = newBankOperation.ID;
          refreshOperationDocumentsCountService.OperationDocumentID = 0;
          refreshOperationDocumentsCountService.OperationDocumentsCount = 0;
          refreshOperationDocumentsCountService.Execute(provider);

          newBankOperation.SingleOperationDocumentID = refreshOperationDocumentsCountService.OperationDocumentID;
          newBankOperation.OpDocumentCount = Convert.ToInt32(refreshOperationDocumentsCountService.OperationDocumentsCount);
        }
      }

      // The engine takes the new operation only after every step succeeds; if any service throws,
      // BankOperation stays null.
      BankOperation = newBankOperation;
    }

    #endregion

    #region Internal members

    /// <summary>
    /// Converts named values into three parallel lists: name, type code, and serialized value.
    /// Numbers and booleans get type "N", dates "D", strings "S", and null values an empty type.
    /// Entries whose serialized text is empty are dropped, and nothing is saved if none remain.
    /// </summary>
    private void FillParametersToN14(IRSaveProvider provider, long opid, int phid, INamedNullableValueList parameters)
    {
      // Сохраняем операционные параметры
      if (parameters.Count > 0)
      {
        List<string> BPPRNM = new List<string>(parameters.Count);
        List<string> BPPRTP = new List<string>(parameters.Count);
        List<string> BPPRVL = new List<string>(parameters.Count);

        foreach (RNamedNullableValue namedValue in parameters)
        {
          string valueParam = String.Empty;
          string valueType = String.Empty;

          // Serialize is called before the null check, so an entry is kept whenever its serialized
          // text is non-empty, even if its value is null and its type code stays empty.
          valueParam = namedValue.Value.Serialize();
          if (!namedValue.Value.IsNull)
          {
            if (namedValue.Value.IsNumber) valueType = "N";
            else if (namedValue.Value.IsBoolean) valueType = "N";
            else if (namedValue.Value.IsDate) valueType = "D";
            else if (namedValue.Value.IsString) valueType = "S";
          }

          if (!String.IsNullOrEmpty(valueParam))
          {
            BPPRNM.Add(namedValue.Name);
            BPPRTP.Add(valueType);
            BPPRVL.Add(valueParam);
          }
        }

        if (BPPRNM.Count > 0)
        {
          // A null document-ID list makes BulkSaveParametersToN14 choose the operation-level save
          // service.
          BulkSaveParametersToN14(provider, opid, phid, null, BPPRNM, BPPRTP, BPPRVL);
        }
      }
    }

    /// <summary>
    /// Saves all draft documents in one PL/SQL call. Each document takes one slot in a set of
    /// column arrays, in enumeration order. Each document's parameters are then saved with that
    /// document's generated execution ID. Nothing happens for a null or empty collection.
    /// </summary>
    private void FillOperDocumentsToN02(IRSaveProvider provider, long opid, int phid, bool isMono, ICollection<IDraftOperationDocument> operDocuments)
    {
      // Сохраняем операционные документы
      if (operDocuments != null && operDocuments.Count > 0)
      {
        // Each flag starts true and is cleared once any document has a nonzero value in that
        // column. A column still flagged at the end is replaced by an empty array and left
        // unbound. Example: three documents with SDID 0, 0, 0 keep setSDID true, so narrSDID is
        // never bound and arrSDID stays unassigned. DCID has no flag and is always bound.
        bool setPSID = true, setFDID = true, setIDTP = true, setDCTP = true,
          setDWID = true, setSDID = true, setSDTP = true, setSWID = true;

        // Receives one generated execution ID per document. The document at position index is
        // paired with DNSEID[index]. If the reader returns fewer rows, the remaining entries stay
        // 0.
        long[] DNSEID = new long[operDocuments.Count];

        decimal?[] PSID = new decimal?[operDocuments.Count];
        decimal[] FDID = new decimal[operDocuments.Count];
        decimal[] IDTP = new decimal[operDocuments.Count];
        decimal[] DCID = new decimal[operDocuments.Count];
        decimal[] DCTP = new decimal[operDocuments.Count];
        decimal[] DWID = new decimal[operDocuments.Count];
        decimal[] SDID = new decimal[operDocuments.Count];
        decimal[] SDTP = new decimal[operDocuments.Count];
        decimal[] SWID = new decimal[operDocuments.Count];

        List<long> BPSEID = new List<long>();
        List<string> BPPRNM = new List<string>();
        List<string> BPPRTP = new List<string>();
        List<string> BPPRVL = new List<string>();

        // Получаем список прототипов выполнения ID для документов,
        // которые помечены для авторазвертывания по док-ции
        RGenerateSEIDCollectionService generateSEIDCollectionService = new RGenerateSEIDCollectionService(operDocuments.Count);

        // The reader is disposed when the block ends, before the documents are processed.
        using (IRDataReader reader = generateSEIDCollectionService.GetDataReader(provider))
        {
          int i = 0;
          while (reader.Read())
          {
            DNSEID[i] = reader.GetInt64(0);
            i++;
          }
        }

        int index = 0;
        // index ties every column array, and DNSEID, to the order in which operDocuments
        // enumerates.
        foreach (IDraftOperationDocument DOperationDocument in operDocuments)
        {
          PSID[index] = DOperationDocument.ParentDocumentID;
          FDID[index] = DOperationDocument.SourceDocumentID;
          IDTP[index] = DOperationDocument.TypicalOperationDocumentID;
          DCID[index] = DOperationDocument.PrimaryObjectID;
          DCTP[index] = DOperationDocument.PrimaryObjectBaseTypeID;
          DWID[index] = DOperationDocument.PrimaryObjectDivisionID;
          SDID[index] = DOperationDocument.SecondaryObjectID;
          SDTP[index] = DOperationDocument.SecondaryObjectBaseTypeID;
          SWID[index] = DOperationDocument.SecondaryObjectDivisionID;

          // PSID is nullable, so a column counts as set only when it has a value and that value is
          // nonzero.
          if (setPSID && PSID[index].HasValue && PSID[index].Value != 0)
          {
            setPSID = false;
          }
          if (setDCTP && DCTP[index] != 0)
          {
            setDCTP = false;
          }
          if (setDWID && DWID[index] != 0)
          {
            setDWID = false;
          }
          if (setSDID && SDID[index] != 0)
          {
            setSDID = false;
          }
          if (setSDTP && SDTP[index] != 0)
          {
            setSDTP = false;
          }
          if (setSWID && SWID[index] != 0)
          {
            setSWID = false;
          }
          if (setFDID && FDID[index] != 0)
          {
            setFDID = false;
          }
          if (setIDTP && IDTP[index] != 0)
          {
            setIDTP = false;
          }

          // Document parameters are serialized by type: numbers through OracleToChar, booleans as
          // "1" or "0" with type N, dates in yyyyMMddHHmmss form with type D, and strings as they
          // are with type S. Example: true becomes value "1", type "N".
          foreach (INamedNullableValue namedValue in DOperationDocument.Parameters)
          {
            string valueParam = String.Empty;
            string valueType = String.Empty;

            if (!namedValue.Value.IsNull)
            {
              if (namedValue.Value.IsNumber)
              {
                decimal? v = (namedValue.Value as NumberWrapper).Value;
                valueParam = v.Value.OracleToChar();
                valueType = "N";
              }
              else if (namedValue.Value.IsBoolean)
              {
                bool? v = (namedValue.Value as BoolWrapper).Value;
                valueParam = Convert.ToString(v.Value ? 1 : 0);
                valueType = "N";
              }
              else if (namedValue.Value.IsDate)
              {
                DateTime? v = (namedValue.Value as DateWrapper).Value;
                valueParam = v.Value.ToString("yyyyMMddHHmmss");
                valueType = "D";
              }
              else if (namedValue.Value.IsString)
              {
                valueParam = (namedValue.Value as StringWrapper).Value;
                valueType = "S";
              }
            }

            // Null values and empty strings are dropped. Each kept parameter is tagged with its
            // document's execution ID, so the four lists stay the same length and stay aligned.
            if (!String.IsNullOrEmpty(valueParam))
            {
              BPSEID.Add(DNSEID[index]);
              BPPRNM.Add(namedValue.Name);
              BPPRTP.Add(valueType);
              BPPRVL.Add(valueParam);
            }
          }
          index++;
        }

        // Columns left all-zero are emptied here; the Length checks below then skip both the
        // binding and the PL/SQL assignment for them.
        if (setPSID)
        {
          PSID = new decimal?[0];
        }
        if (setFDID)
        {
          FDID = new decimal[0];
        }
        if (setIDTP)
        {
          IDTP = new decimal[0];
        }
        if (setDCTP)
        {
          DCTP = new decimal[0];
        }
        if (setDWID)
        {
          DWID = new decimal[0];
        }
        if (setSDID)
        {
          SDID = new decimal[0];
        }
        if (setSDTP)
        {
          SDTP = new decimal[0];
        }
        if (setSWID)
        {
          SWID = new decimal[0];
        }

        //
        // Передаем сгенерированные данные в хран. процедуру
        // SERV.BULK_CREATE_DOCUMENTS
        //
        StringBuilder sbPlSqlExecService = new StringBuilder(200);
        // Builds an anonymous PL/SQL block. It declares one SERV.NUMBER_ARRAY per column, assigns
        // only the columns that are bound, then appends the bulk-create body.
        sbPlSqlExecService.AppendLine("declare");

        sbPlSqlExecService.Append("arrPSID"); sbPlSqlExecService.AppendLine(" SERV.NUMBER_ARRAY;");
        sbPlSqlExecService.Append("arrFDID"); sbPlSqlExecService.AppendLine(" SERV.NUMBER_ARRAY;");
        sbPlSqlExecService.Append("arrIDTP"); sbPlSqlExecService.AppendLine(" SERV.NUMBER_ARRAY;");
        sbPlSqlExecService.Append("arrDCID"); sbPlSqlExecService.AppendLine(" SERV.NUMBER_ARRAY;");
        sbPlSqlExecService.Append("arrDCTP"); sbPlSqlExecService.AppendLine(" SERV.NUMBER_ARRAY;");
        sbPlSqlExecService.Append("arrDWID"); sbPlSqlExecService.AppendLine(" SERV.NUMBER_ARRAY;");
        sbPlSqlExecService.Append("arrSDID"); sbPlSqlExecService.AppendLine(" SERV.NUMBER_ARRAY;");
        sbPlSqlExecService.Append("arrSDTP"); sbPlSqlExecService.AppendLine(" SERV.NUMBER_ARRAY;");
        sbPlSqlExecService.Append("arrSWID"); sbPlSqlExecService.AppendLine(" SERV.NUMBER_ARRAY;");

        sbPlSqlExecService.AppendLine("begin");

        {
          RSavedParamCollection parameterCollection = new RSavedParamCollection();
          // Operation ID, phase number, mono flag and execution IDs are always bound, whatever
          // columns are emptied.
          parameterCollection.Add(new RSavedParam("nOPID", DbParameterType.Number, opid));
          parameterCollection.Add(new RSavedParam("nPHID", phid));
          // The boolean mono flag is passed as 1 or 0.
          parameterCollection.Add(new RSavedParam("nMono", (isMono) ? 1 : 0));
          parameterCollection.Add(new RSavedParam("narrSEID", DbParameterType.Number, DNSEID));

          if (PSID.Length > 0)
          {
            parameterCollection.Add(new RSavedParam("narrPSID", DbParameterType.Number, PSID));
            sbPlSqlExecService.AppendLine("arrPSID := :narrPSID;");
          }
          if (FDID.Length > 0)
          {
            parameterCollection.Add(new RSavedParam("narrFDID", DbParameterType.Number, FDID));
            sbPlSqlExecService.AppendLine("arrFDID := :narrFDID;");
          }
          if (IDTP.Length > 0)
          {
            parameterCollection.Add(new RSavedParam("narrIDTP", DbParameterType.Number, IDTP));
            sbPlSqlExecService.AppendLine("arrIDTP := :narrIDTP;");
          }
          // DCID is never emptied above, so this check always passes for a non-empty document set.
          if (DCID.Length > 0)
          {
            parameterCollection.Add(new RSavedParam("narrDCID", DbParameterType.Number, DCID));
            sbPlSqlExecService.AppendLine("arrDCID := :narrDCID;");
          }
          if (DCTP.Length > 0)
          {
            parameterCollection.Add(new RSavedParam("narrDCTP", DbParameterType.Number, DCTP));
            sbPlSqlExecService.AppendLine("arrDCTP := :narrDCTP;");
          }
          if (DWID.Length > 0)
          {
            parameterCollection.Add(new RSavedParam("narrDWID", DbParameterType.Number, DWID));
            sbPlSqlExecService.AppendLine("arrDWID := :narrDWID;");
          }
          if (SDID.Length > 0)
          {
            parameterCollection.Add(new RSavedParam("narrSDID", DbParameterType.Number, SDID));
            sbPlSqlExecService.AppendLine("arrSDID := :narrSDID;");
          }
          if (SDTP.Length > 0)
          {
            parameterCollection.Add(new RSavedParam("narrSDTP", DbParameterType.Number, SDTP));
            sbPlSqlExecService.AppendLine("arrSDTP := :narrSDTP;");
          }
          if (SWID.Length > 0)
          {
            parameterCollection.Add(new RSavedParam("narrSWID", DbParameterType.Number, SWID));
            sbPlSqlExecService.AppendLine("arrSWID := :narrSWID;");
          }

          // The bulk-create body is loaded from a resource string and placed after the assignments
          // and before the closing end.
          sbPlSqlExecService.Append(GetResourceString(ResourceCodes.SQL_BULKCREATEDOCUMENTS));            
          sbPlSqlExecService.Append("end;");

          // Output parameters with room for 32000 characters, initialised empty. After execution,
          // a non-empty p_ERROR raises RGeneralException with p_ERROR_PARAM as its parameter text.
          RSavedParam p_ERROR = new RSavedParam("p_ERROR", DbParameterType.String, 32000, ParameterDirection.Output);
          p_ERROR.Value = String.Empty;
          parameterCollection.Add(p_ERROR);

          RSavedParam p_ERROR_PARAM = new RSavedParam("p_ERROR_PARAM", DbParameterType.String, 32000, ParameterDirection.Output);
          p_ERROR_PARAM.Value = String.Empty;
          parameterCollection.Add(p_ERROR_PARAM);

          provider.ExecuteDml(sbPlSqlExecService.ToString(), parameterCollection);

          if (p_ERROR.Value != null && p_ERROR.Value != DBNull.Value)
          {
            string error = Convert.ToString(p_ERROR.Value);
            string errorParam = Convert.ToString(p_ERROR_PARAM.Value);
            if (!String.IsNullOrEmpty(error))
              throw new RGeneralException(error, errorParam);
          }
        }

        // Сохраняем операционные параметры документов
        if (BPSEID.Count > 0)
        {
          // Document parameters are saved only after the documents themselves, and each is bound
          // to its document through its execution ID.
          BulkSaveParametersToN14(provider, opid, phid, BPSEID, BPPRNM, BPPRTP, BPPRVL);
        }
      }
    }

    /// <summary>
    /// Copies the lists into arrays and picks the save service. A non-empty ID list selects the
    /// document variant, which ties each parameter to a document; a null or empty list selects the
    /// operation-level service. Nothing runs when there are no names.
    /// </summary>
    private void BulkSaveParametersToN14(IRSaveProvider provider, long opid, int phid,
        List<long> collSEID, List<string> collPRNM, List<string> collPRTP, List<string> collPRVL)
    {
      if (collSEID == null)
      {
        collSEID = new List<long>();
      }
      if (collPRNM.Count > 0)
      {
        // Each array is sized from its own list; the callers keep all lists the same length.
        long[] BPSEID = new long[collSEID.Count];
        string[] BPPRNM = new string[collPRNM.Count];
        string[] BPPRTP = new string[collPRTP.Count];
        string[] BPPRVL = new string[collPRVL.Count];

        collSEID.CopyTo(BPSEID);
        collPRNM.CopyTo(BPPRNM);
        collPRTP.CopyTo(BPPRTP);
        collPRVL.CopyTo(BPPRVL);

        RFillOperationN14Service fillOperationN14Service = null;

        if (BPSEID.Length > 0)
        {
          fillOperationN14Service = new RFillOperationDocumentsN14Service(opid, phid, BPSEID, BPPRNM, BPPRTP, BPPRVL);
        }
        else
        {
          fillOperationN14Service = new RFillOperationN14Service(opid, phid, BPPRNM, BPPRTP, BPPRVL);
        }

        fillOperationN14Service.Execute(provider);
      }
    }
    /// <summary>
    /// Evaluates a parameter expression with ValueReturner according to its script language. PL/SQL
    /// runs through the provider, and C# or Cxx script runs without it, both with ScriptState. Any
    /// other language throws with the typical operation ID, the phase's ID in the operation and the
    /// parameter name.
    /// </summary>
    private void FormParameter(ITypicalPhaseParameterInOperation phaseParamInOperation, RExecutingPhaseParam phaseBox, IRSaveProvider provider)
    {
      if (!phaseParamInOperation.IsEmpty)
      {
        ValueReturner valueReturner = new ValueReturner();
        if (phaseParamInOperation.Language == LanguagesOfScript.PLSQL)
        {
          phaseBox.Value = valueReturner.GetPLSQLResult(phaseParamInOperation, phaseBox.Type, ScriptState, provider);
        }
        else if (phaseParamInOperation.Language == LanguagesOfScript.CSScript || phaseParamInOperation.Language == LanguagesOfScript.CxxScript)
        {
          phaseBox.Value = valueReturner.GetCSharpResult(phaseParamInOperation, phaseBox.Type, ScriptState);
        }
        else
        {
          throw new RParameterExpressionScriptLanguageException(
            phaseParamInOperation.OriginalLanguage,
            phaseParamInOperation.TypicalPhaseInOperation.TypicalOperation.ID,
            phaseParamInOperation.TypicalPhaseInOperation.IdInOperation,
            phaseParamInOperation.TypicalPhaseParameter.Name);
        }
      }
    }

    /// <summary>
    /// Обработка завершения этапа
    /// </summary>
    internal bool CompleteExecutingPhase(IRSaveProvider provider, IErrorCollection errColl)
    {
      // Finishes work on WorkingPhase and returns whether the next phase should start. A cancelled
      // or never-executed phase is released back to the saved previous owner and state. Otherwise
      // the completion service stores the errors. If the phase is Finished, output parameters are
      // saved and either the next phase is created or the operation is finished, all in one
      // transaction.
      bool doStartBankPhase = false, bPhaseReleased = false;
      RBankOperation bankOperation = BankOperation;
      RBankPhase bankPhase = WorkingPhase;

      string error = errColl.Errors;
      string errorParams = errColl.ErrorParams;

      // Сервис отката блокировки элемента ЦЭ */
      RPhaseReleaseService phaseReleaseService = null;

      // Сервис сохранения состояния элемента ЦЭ
      RPhaseCompleteExecuteService phaseCompleteExecuteService = null;

      // USER_CANCEL - пользователь прервал взятие этапа в работу
      // PHASE_NOT_EXECUTED - неуспешное взятие этапа в работу (после EXECUTE_PHASE выполнения не было)
      if (error.Contains(RError.USER_CANCEL.Code) || error.Contains("PHASE_NOT_EXECUTED"))
      {
        // Both codes are matched as substrings of the combined error text, so either one anywhere
        // in the collection selects the release path.
        bPhaseReleased = true;

        phaseReleaseService = new RPhaseReleaseService();
        {
          phaseReleaseService.OperationID = bankOperation.ID;
          phaseReleaseService.PhaseNumber = bankPhase.OrderNumber;
          phaseReleaseService.PreviousDepartmentID = m_PreviousDepartmentID;
          phaseReleaseService.PreviousIUserID = m_PreviousUserID;
          phaseReleaseService.PreviousWorkstationID = m_PreviousWorkstationID;
          phaseReleaseService.PreviousPhaseState = m_PreviousPhaseState;
        }
      }
      else
      {
        // The full error text and its parameters go to the completion service, which decides the
        // new phase state.
        phaseCompleteExecuteService = new RPhaseCompleteExecuteService();
        {
          phaseCompleteExecuteService.OperationID = bankOperation.ID;
          phaseCompleteExecuteService.PhaseNumber = bankPhase.OrderNumber;
          phaseCompleteExecuteService.Error = error;
          phaseCompleteExecuteService.ErrorParams = errorParams;
        }
      }

      // All work for the chosen path runs in one transaction; any exception inside it goes to the
      // recovery block below.
      lock (provider)
      {
        bool bOperationFinished;
        bool bPhaseCreated;

        provider.BeginTransaction();
        try
        {
          if (bPhaseReleased)
          {
            phaseReleaseService.Execute(provider);

            // Restores the in-memory state from m_PreviousPhaseState, which the release service
            // has just reinstated in the database.
            bankPhase.State = (BankPhaseState)m_PreviousPhaseState;

            // Если это самостоятельная операция которая начата с первого шага, отменена и у нее нет предыдущего шага
            // (как в случае отмены нажатием кнопки Cancel нового этапа с темой на старте)
            // то удаляем эту операцию. Если первый шаг этапа не был взят в работу и нажата Cancel, то хвост операции остается висеть без этапов
            if (bankOperation.ParentOperationID == 0 &&
                        bankPhase.State == BankPhaseState.Ready &&
                        bankPhase.PreviousOrderNumber == 0)
            {
              // A standalone operation (parent ID 0) whose phase is back to Ready with no
              // predecessor is deleted in the same transaction. The release and the deletion
              // therefore commit together.
              RDeleteBankOperationService deleteBankOperationService = new RDeleteBankOperationService();
              {
                deleteBankOperationService.OperationID = (long)bankOperation.ID;
                deleteBankOperationService.Execute(provider);
              }
            }
            provider.Commit();
          }
          else
          {
            phaseCompleteExecuteService.Execute(provider);

            // The service returns the new state and flag mask, which are applied to the local
            // phase.
            bankPhase.State = (BankPhaseState)phaseCompleteExecuteService.NewPhaseState;
            bankPhase.IntBankPhaseMask = (RBankPhase.BankPhaseFlags)phaseCompleteExecuteService.NewPhaseMask;

            bOperationFinished = false;

            if (bankPhase.State == BankPhaseState.Finished)
            {
              // Output parameters are written back only for a Finished phase, and before the next
              // phase is created.
              SaveOutputBankOpParameters(provider);
              
              // перемещаем позицию выполнения операции в первый выполненный этап
              // текущим этапом операции может быть только тот, который сейчас выполняется или тот, что после последнего выполненного
              if (phaseCompleteExecuteService.PhaseNumber < BankOperation.CurrentPhaseNumber)
                BankOperation.CurrentPhaseNumber = phaseCompleteExecuteService.PhaseNumber;

              // If a next phase was created, the StartPhase setting decides whether it starts. If
              // none was created, the operation itself is finished.
              bPhaseCreated = CreateNextBankPhase(provider, phaseCompleteExecuteService.PhaseNumber);
              if (bPhaseCreated)
              {
                doStartBankPhase = StartPhase;
              }
              else
              {
                FinishBankOperation(provider);
                bOperationFinished = true;
              }
            }
            provider.Commit();

            // The document count and single-document ID are refreshed only while the operation
            // remains open.
            if (!bOperationFinished)
            {
              bankOperation.OpDocumentCount = phaseCompleteExecuteService.OperationDocumentsCount;
              bankOperation.SingleOperationDocumentID = phaseCompleteExecuteService.OperationalDocumentID;
            }
          }
        }
        catch (Exception ex)
        {
          // On any failure: roll back, append the exception to errColl, then in a new transaction
          // record the combined error through the completion service. A service is created if the
          // release path was taken. The returned state is then applied. A failure of this second
          // attempt is rolled back and propagates, and no start is requested.
          provider.Rollback();
          doStartBankPhase = false;

          errColl.AddRange(new RErrorCollection(ex));
          error = errColl.Errors;
          errorParams = errColl.ErrorParams;

          provider.BeginTransaction();
          try
          {
            if (phaseCompleteExecuteService == null)
            {
              phaseCompleteExecuteService = new RPhaseCompleteExecuteService();
              phaseCompleteExecuteService.OperationID = bankOperation.ID;
              phaseCompleteExecuteService.PhaseNumber = bankPhase.OrderNumber;
            }
            phaseCompleteExecuteService.Error = error;
            phaseCompleteExecuteService.ErrorParams = errorParams;
            phaseCompleteExecuteService.Execute(provider);

            provider.Commit();
          }
          catch (Exception)
          {
            provider.Rollback();
            throw;
          }

          bankPhase.State = (BankPhaseState)phaseCompleteExecuteService.NewPhaseState;
          bankPhase.IntBankPhaseMask = (RBankPhase.BankPhaseFlags)phaseCompleteExecuteService.NewPhaseMask;
          bankOperation.OpDocumentCount = phaseCompleteExecuteService.OperationDocumentsCount;
          bankOperation.SingleOperationDocumentID = phaseCompleteExecuteService.OperationalDocumentID;
        }
      }
      return doStartBankPhase;
    }

    /// <summary>
    /// Обработка завершения отката этапа
    /// </summary>
    internal bool CompleteRollbackingPhase(IRSaveProvider provider, IErrorCollection errColl, RollbackOptions rollbackOptions)
    {
      // Mirrors CompleteExecutingPhase for rollback: release on cancel, otherwise record
      // completion, with the same error recovery. Here the commit comes before the local state is
      // updated. After the lock, a phase that ends Ready decides auto-start by rollbackOptions.
      bool doStartBankPhase = false, bPhaseReleased = false;
      RBankOperation bankOperation = BankOperation;
      IBankPhase bankPhase = WorkingPhase;
      IBankPhase prevPhase = null;
      string error = errColl.Errors;
      string errorParams = errColl.ErrorParams;

      // Сервис сохранения состояния элемента ЦЭ
      RPhaseCompleteRollbackService phaseCompleteRollbackService = null;

      // Сервис отката блокировки элемента ЦЭ
      RPhaseReleaseService phaseReleaseService = null;

      // USER_CANCEL - пользователь прервал взятие этапа в работу
      // PHASE_NOT_EXECUTED - неуспешное взятие этапа в работу (после EXECUTE_PHASE выполнения не было)
      if (error.Contains(RError.USER_CANCEL.Code) || error.Contains("PHASE_NOT_EXECUTED"))
      {
        // Same cancel test as CompleteExecutingPhase; the release service returns the element to
        // the values RollbackPhase saved.
        bPhaseReleased = true;

        phaseReleaseService = new RPhaseReleaseService();
        {
          phaseReleaseService.OperationID = bankOperation.ID;
          phaseReleaseService.PhaseNumber = bankPhase.OrderNumber;
          phaseReleaseService.PreviousDepartmentID = m_PreviousDepartmentID;
          phaseReleaseService.PreviousIUserID = m_PreviousUserID;
          phaseReleaseService.PreviousWorkstationID = m_PreviousWorkstationID;
          phaseReleaseService.PreviousPhaseState = m_PreviousPhaseState;
        }
      }
      else
      {
        phaseCompleteRollbackService = new RPhaseCompleteRollbackService();
        {
          phaseCompleteRollbackService.OperationID = bankOperation.ID;
          phaseCompleteRollbackService.PhaseNumber = bankPhase.OrderNumber;
          phaseCompleteRollbackService.Error = error;
          phaseCompleteRollbackService.ErrorParams = errorParams;
        }
      }

      lock (provider)
      {
        provider.BeginTransaction();

        try
        {
          if (bPhaseReleased)
          {
            // The local state is restored only after the release has committed.
            phaseReleaseService.Execute(provider);
            provider.Commit();
            (bankPhase as RBankPhase).State = (BankPhaseState)m_PreviousPhaseState;
          }
          else
          {
            phaseCompleteRollbackService.Execute(provider);
            provider.Commit();

            (bankPhase as RBankPhase).State = (BankPhaseState)phaseCompleteRollbackService.NewPhaseState;
            bankOperation.OpDocumentCount = phaseCompleteRollbackService.OperationDocumentsCount;
            bankOperation.SingleOperationDocumentID = phaseCompleteRollbackService.OperationalDocumentID;
          }
        }
        catch (Exception ex)
        {
          // Failure handling matches CompleteExecutingPhase: the error is added to errColl and
          // recorded through a completion-rollback service in a second transaction, and a failure
          // there propagates.
          provider.Rollback();
          doStartBankPhase = false;

          errColl.AddRange(new RErrorCollection(ex));
          error = errColl.Errors;
          errorParams = errColl.ErrorParams;

          provider.BeginTransaction();
          try
          {
            if (phaseCompleteRollbackService == null)
            {
              phaseCompleteRollbackService = new RPhaseCompleteRollbackService();
              phaseCompleteRollbackService.OperationID = bankOperation.ID;
              phaseCompleteRollbackService.PhaseNumber = bankPhase.OrderNumber;
            }
            phaseCompleteRollbackService.Error = error;
            phaseCompleteRollbackService.ErrorParams = errorParams;
            phaseCompleteRollbackService.Execute(provider);

            provider.Commit();

            (bankPhase as RBankPhase).State = (BankPhaseState)phaseCompleteRollbackService.NewPhaseState;
            bankOperation.OpDocumentCount = phaseCompleteRollbackService.OperationDocumentsCount;
            bankOperation.SingleOperationDocumentID = phaseCompleteRollbackService.OperationalDocumentID;
          }
          catch (Exception)
          {
            provider.Rollback();
            throw;
          }
        }
      }

      // Auto-start is decided only when the rolled-back phase is Ready. The starting value is the
      // service's IsAutoStart, which is false on the release path because no completion service
      // exists there.
      if (bankPhase.State == BankPhaseState.Ready)
      {
        // Если автостарт задана в этапе, то установить состояние флага
        doStartBankPhase = phaseCompleteRollbackService != null && phaseCompleteRollbackService.IsAutoStart;

        switch (rollbackOptions)
        {
          // ChangePhasePosition cancels auto-start if the phase has a predecessor and begins a new
          // group. It also cancels it if the predecessor's setting denies automatic rollback.
          case RollbackOptions.ChangePhasePosition:
            {
              //
              // Определение состояния флага продолжения
              //
              if (doStartBankPhase)
              {
                // Если предыдущий этап текущий и он новая тема, то больше не стартуем
                if (bankPhase.PreviousOrderNumber > 0 && bankPhase.IsNewGroup)
                {
                  doStartBankPhase = false;
                }

                // Определение авторизации выполнения этапа
                if (doStartBankPhase)
                {

                  prevPhase = bankOperation.BankPhases.FindByOrderNumber(bankPhase.PreviousOrderNumber);

                  if (prevPhase.TypicalPhaseInOperation.IsAutomaticalRollbackDenied)
                  {
                    doStartBankPhase = false;
                  }
                }
              }
              break;
            }

          // ReturnTheme forces a start when the phase has no predecessor (PreviousOrderNumber 0),
          // whatever IsAutoStart said; otherwise it keeps the IsAutoStart result.
          case RollbackOptions.ReturnTheme:
            {
              if (bankPhase.PreviousOrderNumber == 0)
                doStartBankPhase = true;
              break;
            }
        }
      }
      // For any other option, the IsAutoStart result is returned unchanged.
      return doStartBankPhase;
    }

    /// <summary>
    /// Сохранить выходные параметры операции
    /// </summary>
    private void SaveOutputBankOpParameters(IRSaveProvider provider)
    {
      // Writes each output parameter that carries an operation parameter name back to the
      // operation. Only direct references get a name in FormInitPhaseParameters. This runs inside
      // the completion transaction of CompleteExecutingPhase.
      RBankOperation bankOperation = BankOperation;

      bool isSaved = false;

      foreach (RExecutingPhaseParam p in ParametersList)
      {
        if ((!String.IsNullOrWhiteSpace(p.NameOperParameter)) && (p.IsOutput))
        {
          RSetParamValueUniversalService setParamService = new RSetParamValueUniversalService(bankOperation, p.NameOperParameter, p.Value);
          setParamService.Execute(provider);
          isSaved = true;
        }
      }

      // The operation's cached parameters are reset only if at least one value was written, so
      // later reads come from the stored values.
      if (isSaved)
      {
        bankOperation.ResetParameters();
      }
    }

    /// <summary>
    /// Marks the operation finished in the database through the finish service, then sets its
    /// in-memory state to Finished; it runs inside the caller's transaction.
    /// </summary>
    private void FinishBankOperation(IRSaveProvider provider)
    {
      RBankOperation bankOperation = BankOperation;

      RFinishBankOperationService finishBankOperationService = new RFinishBankOperationService();
      {
        finishBankOperationService.OperationID = (long)bankOperation.ID;
        finishBankOperationService.Execute(provider);
      }
      bankOperation.State = BankOperationState.Finished;
    }

    #endregion

  }
}
