/*
 * Starts a child bank operation from a parent operation as a long-running activity. Each property
 * is an activity parameter that can also be supplied under the alternative name in its attribute.
 * The parent and typical operation IDs are required; every other parameter may be null or hold no
 * value, and Process then gives it a fixed default. Process validates and converts the wrapped
 * values into enums, flags and integers, loads the typical operation and the parent operation, and
 * hands everything to the operation engine helper. It then stores the collection that the helper
 * returns as an Ok result.
 */
using System; 
 
using QUARATOR.Core; 
using QUARATOR.Activity.Core; 
using QUARATOR.Core.OperationEngine; 
using QUARATOR.View.OperationEngine; 
using QUARATOR.Common; 
using QUARATOR.Business.TypeManager;
using QUARATOR.Business.BankOperation;

namespace QUARATOR.Activity.OperationEngine
{  
  /// <summary>
  /// Активность запуска дочерних операций
  /// </summary>
  internal class RStartChildOperationActivity : RLongActionActivity
	{  

		private NumberWrapper m_ParentOperationID;

		private NumberWrapper m_TypicalOperationID;

		private NumberWrapper m_OperationDocumentCopyingMode;

		private BoolWrapper m_CopyOnlyMarkedOperationDocuments;

		/// <summary>
		/// Holds either a defined RChildIDTPSettingMode value or, when the number matches no
		/// member, a concrete IDTP id (see Process).
		/// </summary>
		private NumberWrapper m_IDTPSettingMode;

		private NumberWrapper m_OperDateSettingMode;

		private NumberWrapper m_CopyParameters;

		private BoolWrapper m_SaveSourceDocumentID;

		private BoolWrapper m_LinkChildOperationToParent;

    private BoolWrapper m_UnLinkDenied;

    /// <summary>
    /// Backing field of ChildOperationMode; when it is null or empty, Process uses
    /// ChildOperationStartMode.OnlyOneChildOperation.
    /// </summary>
    private NumberWrapper m_OnlyOneChildOperation;

    private NumberWrapper m_ShiftOperDate;

    /// <summary>
    /// A number rather than a flag: Process turns it into a bool with Convert.ToBoolean.
    /// </summary>
    private NumberWrapper m_WaitFinish;

		/// <summary>
		/// Инициализация
		/// </summary>
		public RStartChildOperationActivity(long parentOperationID)
		{
			// Only the parent ID is set at construction; every other parameter starts null and
			// takes its default in Process.
			ParentOperationID = new NumberWrapper(parentOperationID);
		}

		/// <summary>
		/// Идентификатор родительской операции
		/// </summary>
		[ActivityParameter(AlternativeName = "ИдентификаторРодительскойОперации")]
		public NumberWrapper ParentOperationID
		{
			get { return m_ParentOperationID; }
			set { m_ParentOperationID = value; }
		} 

    /// <summary>
    /// Запрет отвязки от родительской операции
    /// </summary>
    [ActivityParameter(AlternativeName = "ЗапретОтвязкиОтРодительской")]
    public BoolWrapper UnLinkDenied
    {
      get { return m_UnLinkDenied; }
      set { m_UnLinkDenied = value; }
    }

		/// <summary>
		/// Идентификатор дочерней типовой операции
		/// </summary>
    [ActivityParameter(AlternativeName = "ТиповаяОперация")]
    public NumberWrapper TypicalOperationID
		{
			get { return m_TypicalOperationID; }
			set { m_TypicalOperationID = value; }
		} 

		/// <summary>
		/// Режим копирования ОперДокументов родительской операции дочерней операции
		/// </summary>
    [ActivityParameter(AlternativeName = "КопироватьОперДокументыРодителя")]
    public NumberWrapper OperationDocumentCopyingMode
		{
			get { return m_OperationDocumentCopyingMode; }
			set { m_OperationDocumentCopyingMode = value; }
		}

		/// <summary>
		/// Копировать только маркированные документы
		/// </summary>
    [ActivityParameter(AlternativeName = "ТолькоМаркированныеДокументы")]
    public BoolWrapper CopyOnlyMarkedOperationDocuments
		{
			get { return m_CopyOnlyMarkedOperationDocuments; }
			set { m_CopyOnlyMarkedOperationDocuments = value; }
		}

		/// <summary>
		/// Режим установки типа ОперДокумента дочерней операции
		/// </summary>
    [ActivityParameter(AlternativeName = "ТипОперДокумента")]
    public NumberWrapper IDTPSettingMode
		{
			get { return m_IDTPSettingMode; }
			set { m_IDTPSettingMode = value; }
		}

    /// <summary>
    /// Режим установки ОпернДня дочерней операции
    /// </summary>
    [ActivityParameter(AlternativeName = "РежимОпердня")]
    public NumberWrapper OperDateSettingMode
		{
			get { return m_OperDateSettingMode; }
			set { m_OperDateSettingMode = value; }
		}

    /// <summary>
    /// Смещение операционного дня
    /// </summary>
    [ActivityParameter(AlternativeName = "СмещениеОпердня")]
    public NumberWrapper ShiftOperDate
    {
      get { return m_ShiftOperDate; }
      set { m_ShiftOperDate = value; }
    }

    /// <summary>
    /// Режим копирования параметров дочерней операции
    /// </summary>
    [ActivityParameter(AlternativeName = "КопироватьПараметры")]
    public NumberWrapper CopyParameters
		{
			get { return m_CopyParameters; }
			set { m_CopyParameters = value; }
		}

		/// <summary>
		/// Способ формирования ссылки на исходную операцию в дочерней операции
		/// </summary>
    [ActivityParameter(AlternativeName = "СохранитьСсылкуНаИсходныйДокументОтРодительской")]
    public BoolWrapper SaveSourceDocumentID
		{
			get { return m_SaveSourceDocumentID; }
			set { m_SaveSourceDocumentID = value; }
		}

		/// <summary>
		/// Способ формирования связи исходной операции с дочерней операцией
		/// </summary>
    [ActivityParameter(AlternativeName="СвязатьСРодительской")]
		public BoolWrapper LinkChildOperationToParent
		{
			get { return m_LinkChildOperationToParent; }
			set { m_LinkChildOperationToParent = value; }
		}

    /// <summary>
    /// Режим создания дочерней операции
    /// </summary>
    [ActivityParameter(AlternativeName = "РежимСозданияДочернейОперации")]
    public NumberWrapper ChildOperationMode
    {
      get { return m_OnlyOneChildOperation; }
      set { m_OnlyOneChildOperation = value; }
    }

    /// <summary>
    /// Ожидать завершения
    /// </summary>
    [ActivityParameter(AlternativeName = "ОжидатьЗавершения")]
    public NumberWrapper WaitFinish
    {
      get { return m_WaitFinish; }
      set { m_WaitFinish = value; }
    }

		/// <summary>
		/// Обработка метода активности
		/// </summary>
    protected override void Process(IActivityParameters parameters)
		{
			#region Проверка параметров ввода

			//Проверяем идентификатор родительскй операции
			if (ParentOperationID == null || ParentOperationID.IsNull)
				throw new RParameterException("ParentOperationID");

			//Проверяем идентификатор типовой операции
			if (TypicalOperationID == null || TypicalOperationID.IsNull)
				throw new RParameterException("TypicalOperationID");

      //Режим копирования ОперДокументов
			RChildOperationDocumentCopyingMode operationDocumentCopyingMode =
				RChildOperationDocumentCopyingMode.NOTHING;
			// When the value is null or empty, the mode stays NOTHING. Otherwise the decimal goes
			// through Convert.ToInt32, which rounds to the nearest integer with ties to even, so
			// 2.5 becomes 2 before the cast to the enum.
			if (OperationDocumentCopyingMode != null && !OperationDocumentCopyingMode.IsNull)
				operationDocumentCopyingMode =
					(RChildOperationDocumentCopyingMode)Convert.ToInt32(OperationDocumentCopyingMode.Value.Value);
			// A cast to an enum accepts any integer, so this check is what rejects a number that
			// matches no member. It also runs on the default, which always passes.
			if (!Enum.IsDefined(typeof(RChildOperationDocumentCopyingMode), 
                          operationDocumentCopyingMode))
				throw new RParameterException("OperationDocumentCopyingMode");

			// The mode and the IDTP id are derived together. A defined member is used as the mode
			// with id 0, and any other number is taken as the IDTP id itself.
			RChildIDTPSettingMode idtpSettingMode;
			long idtpID;
			if (IDTPSettingMode == null || IDTPSettingMode.IsNull)
				idtpSettingMode = RChildIDTPSettingMode.OPERATION;
			else
				idtpSettingMode = (RChildIDTPSettingMode)Convert.ToInt32(IDTPSettingMode.Value.Value);

			// Example: if the parameter holds 1234 and no member has that value, idtpID becomes
			// 1234 and the mode becomes REALIDTP. Because of this, this parameter is never
			// rejected as out of range.
			if (!Enum.IsDefined(typeof(RChildIDTPSettingMode), idtpSettingMode))
			{
				idtpID = (Int32)idtpSettingMode;
				idtpSettingMode = RChildIDTPSettingMode.REALIDTP;
			}
			else
				idtpID = 0;

			//Режим установки операционного дня
			RChildOperDateSettingMode operDateSettingMode;
			// Unlike the IDTP mode, an undefined number here raises RParameterException naming
			// OperDateSettingMode.
			if (OperDateSettingMode == null || OperDateSettingMode.IsNull)
				operDateSettingMode = RChildOperDateSettingMode.ParentOperationOperDate;
			else
				operDateSettingMode = (RChildOperDateSettingMode)Convert.ToInt32(OperDateSettingMode.Value.Value);
			if (!Enum.IsDefined(typeof(RChildOperDateSettingMode), operDateSettingMode))
				throw new RParameterException("OperDateSettingMode");

			//Режим копирования параметров
			ParametersCopyMode copyParameters;
			// Only null or empty gives None; any other number is cast and passed on as it is.
			if (CopyParameters == null || CopyParameters.IsNull)
				copyParameters = ParametersCopyMode.None;
			else
				copyParameters = (ParametersCopyMode)Convert.ToInt32(CopyParameters.Value.Value);

			//Способ формирования ссылки на исходную операцию
			bool saveSourceDocumentID;
			if (SaveSourceDocumentID == null || SaveSourceDocumentID.IsNull)
				saveSourceDocumentID = false;
			else
				saveSourceDocumentID = SaveSourceDocumentID.Value.Value;

			//Способ формирования связи исходной операции с дочерней операцией
			bool linkChildOperationToParent;
			// Linking is on by default; only an explicit false turns it off.
			if (LinkChildOperationToParent == null || LinkChildOperationToParent.IsNull)
				linkChildOperationToParent = true;
			else
				linkChildOperationToParent = LinkChildOperationToParent.Value.Value;

      ChildOperationStartMode onlyOneChildOperation;
      // The decimal is rounded by Convert.ToInt32 and cast to ChildOperationStartMode without a
      // range check.
      if (ChildOperationMode == null || ChildOperationMode.IsNull)
        onlyOneChildOperation = ChildOperationStartMode.OnlyOneChildOperation;
      else
        onlyOneChildOperation = (ChildOperationStartMode)Convert.ToInt32(ChildOperationMode.Value.Value);

      //Копировать только маркированные документы
      bool copyonlymarked;
      if (CopyOnlyMarkedOperationDocuments == null || CopyOnlyMarkedOperationDocuments.IsNull)
        copyonlymarked = false;
      else
        copyonlymarked = CopyOnlyMarkedOperationDocuments.Value.Value;

      //дожидаться завершения дочерней операции
      bool WaitOperationFinish;
      // Waiting is the default. A stored number goes through Convert.ToBoolean, so 0 gives false
      // and any non-zero value, for example 2, gives true.
      if (WaitFinish == null || WaitFinish.IsNull)
        WaitOperationFinish = true;
      else
        WaitOperationFinish = Convert.ToBoolean(WaitFinish.Value.Value); 

			#endregion

      // Both IDs passed the checks above, so they hold values here. The explicit decimal-to-Int64
      // cast drops any fraction toward zero, so 15.9 becomes 15.
      decimal dopid = ParentOperationID.Value.Value;
			Int64 parentOperationID = (Int64)dopid;
      decimal dtoid = TypicalOperationID.Value.Value;
			Int64 typicalOperationID = (Int64)dtoid;

      int ShiftOperDateValue = 0;
      // The shift defaults to 0 when null or empty; a stored decimal is rounded by
      // Convert.ToInt32.
      if (ShiftOperDate != null && !ShiftOperDate.IsNull)
        ShiftOperDateValue = Convert.ToInt32(ShiftOperDate.Value.Value);

      // Unlinking stays allowed unless the parameter holds true.
      bool denyunlink = false;
      if (UnLinkDenied != null && !UnLinkDenied.IsNull)
        denyunlink = UnLinkDenied.Value.Value;

			#region Старт дочерней операции

			// The helper comes from the current environment; the cast throws InvalidCastException
			// if it is a different implementation.
			ROperationEngineHelper engineHelper =
				(ROperationEngineHelper)REnvironment.Current.OperationEngineHelper;

			ITypicalOperation typicalOperation =
				QUARATOR.Business.TypeManager.RTypicalOperation.GetOperation(typicalOperationID);


			// The parent operation is loaded by the ID checked above; it and the typical operation
			// are passed to the helper together with every derived setting.
			IBankOperation pOperation = QUARATOR.BankOperation.RBankOperation.GetOperation(parentOperationID);

			//уходим на дальнейшее выполнение
			IBankOperationCollection retVal =
				engineHelper.StartChildBankOperation(pOperation, 
                                             typicalOperation, 
                                             operationDocumentCopyingMode, 
                                             copyonlymarked, 
                                             idtpSettingMode, 
                                             idtpID, 
                                             operDateSettingMode, 
                                             copyParameters, 
                                             saveSourceDocumentID, 
                                             linkChildOperationToParent, 
                                             onlyOneChildOperation,
                                             ShiftOperDateValue,
                                             denyunlink, 
                                             WaitOperationFinish);

			// The result carries the collection that the helper returned, so the caller receives
			// the operations it started.
			RActivityResult result = new RActivityResult(ActivityResultStatus.Ok, retVal);

			#endregion

			// This line is reached only when every check and the start call finish without an
			// exception.
			SetResult(result);
		}     
	} 
} 
