using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows;
using System.Windows.Input;

using QUARATOR.Activity.Core;
using QUARATOR.Activity.Documents;
using QUARATOR.Business.BankOperation;
using QUARATOR.Business.Client;
using QUARATOR.Business.Client.CommandParams;
using QUARATOR.Business.Core;
using QUARATOR.Business.Core.AdditionalInfo;
using QUARATOR.Business.Document;
using QUARATOR.Business.Migration;
using QUARATOR.Business.TypeManager;
using QUARATOR.BusinessFactory;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.FinancialMonitoring;
using QUARATOR.ViewModel.Core;
namespace QUARATOR.ViewModel.Documents
{
	/// <summary>
	/// Представляет форму создания и редактирования документа "Снятие ареста/арестов и иных ограничений распоряжения имуществом"
	/// </summary>
	public class CancelArrestEditorViewModel : RBaseEditablePhaseViewModel
	{
		/// <summary>
		/// Документ "Снятие ареста/арестов и иных ограничений распоряжения имуществом"
		/// </summary>
		private RCancelDocument m_CancelDocument = null;

		/// <summary>
		/// Команда для выбора ОСП
		/// </summary>
		private RDelegateCommand m_SelectOSPCommand = null;

		/// <summary>
		/// Команда для выбора судебного пристава-исполнителя
		/// </summary>
		private RDelegateCommand m_SelectBailiffCommand = null;

		/// <summary>
		/// Команда для создания нового судебного пристава-исполнителя
		/// </summary>
		private RDelegateCommand m_CreateBailiffCommand = null;

		/// <summary>
		/// Операция выбора ФЛ
		/// </summary>
		private ITypicalOperation m_SelectNaturalOperation = null;

		/// <summary>
		/// Право на операцию выбора ФЛ
		/// </summary>
		private bool m_bSelectNaturalOperationHasRight = false;

		/// <summary>
		/// Операция создания ФЛ
		/// </summary>
		private ITypicalOperation m_CreateNaturalOperation = null;

		/// <summary>
		/// Право на операцию создания ФЛ
		/// </summary>
		private bool m_bCreateNaturalOperationHasRight = false;

		/// <summary>
		/// Операция выбора ОСП
		/// </summary>
		private ITypicalOperation m_SelectOSPOperation = null;

		/// <summary>
		/// Последняя открытая сервисная операция
		/// </summary>
		private IBankOperation m_LastBankOperation = null;

		/// <summary>
		/// Тип запущенной сервисной операции
		/// </summary>
		private ServiceOperationStarted m_LastServiceStarted;

		
		//==========================================================================================
		// CancelArrestEditorViewModel.ctor
		//==========================================================================================
		/// <summary>
		/// Инициализирует новый экземпляр класса <see cref="CancelArrestEditorViewModel" />
		/// </summary>
		/// <param name="activity">Ссылка на текущий контекст действия.</param>
		/// <param name="cancelID">Идентификатор отмены. Равен нулю, если создается новая отмена.</param>
		/// <param name="editMode">Режим работы редактора.</param>
		/// <param name="ownerID">Идентификатор документа-основания.</param>
		/// <param name="ownerTypeID">Тип документа-основания.</param>
		public CancelArrestEditorViewModel(IActivity activity, decimal cancelID, ViewModelEditMode editMode, decimal? ownerID, decimal? ownerTypeID)
			: base (activity)
		{
			this.UseStandardUserConfirmFramework = true;
			this.ConfirmQuestionOnOk = false;

			//
			// Загружаем документ
			IObject ownerDocument = null;
			RCancelDocument cancelDocument = new RCancelDocument(cancelID, ObjectUsingMode.Edit);
			this.EditMode = editMode;

			//
			// Если передали id документа-отмены, определяем режим работы с объектом.
			if (cancelID > 0 && editMode == ViewModelEditMode.Insert)
			{
				//
				// Если создаётся новый объект - документ-отмена помечается как новый.
				this.EditMode = ViewModelEditMode.Insert;
			}

			//
			// Для добавления нового объекта нужно определить основание 
			// для документа и установить необходимые поля.
			if (this.EditMode == ViewModelEditMode.Insert)
			{
				//
				// Помечает документ как новый.
				cancelDocument.New = true;
				// In Insert mode the start date comes from ScriptState.ODDT.
				cancelDocument.StartDate = this.ScriptState.ODDT;

				// ownerTypeID is read only when ownerID has a value. An ownerID without an
				// ownerTypeID throws InvalidOperationException from .Value.
				if (ownerID.HasValue)
				{
					//
					// Загружает объект основания из фабрики.
					ownerDocument = RBusinessObjectFactory.Current.GetObject(ownerID.Value, (long)ownerTypeID.Value, ObjectUsingMode.Default);
				}
			}

			//
			// Инициализация объектов модели
			if (null != ownerDocument)
			{
				// Загрузка связанного документа - документа 
				((IBaseObject)ownerDocument).Load();

				//особая обработка для взысканий
				if (ownerDocument is ICollectDocument)
				{
					// Any owner that is an ICollectDocument forces the cancel document's TypeID to
					// 1216. Other owners leave TypeID as it was loaded.
					cancelDocument.TypeID = 1216;
				}

				((IBaseObject)ownerDocument).NeedUserValidate = false;

				//
				// Вставка документа - основания для создания документа снятия ареста.
				cancelDocument.OwnerDocument = (IBusinessObject)ownerDocument;
			}

			//
			// Инициализация встроенного объекта для связи с деревом
			this.CancelDocument = cancelDocument;
		}


		protected override void OnInitialize()
		{
			this.m_SelectNaturalOperation = REnvironment.Current.SystemPreferences.TypicalOperationManager.GetTypicalOperation(TypicalOperationSystemName.SelectNaturalClient);
			// A missing typical operation counts as no right. The can-execute checks also test the
			// operation itself for null.
			this.m_bSelectNaturalOperationHasRight = (null != this.m_SelectNaturalOperation ? this.m_SelectNaturalOperation.HasRight : false);

			this.m_CreateNaturalOperation = REnvironment.Current.SystemPreferences.TypicalOperationManager.GetTypicalOperation(TypicalOperationSystemName.NaturalClientCard);
			this.m_bCreateNaturalOperationHasRight = (null != this.m_CreateNaturalOperation ? this.m_CreateNaturalOperation.HasRight : false);

			// No right flag is cached for OSP selection. CanExecuteSelectOSPCommand reads HasRight
			// on every call.
			this.m_SelectOSPOperation = REnvironment.Current.SystemPreferences.TypicalOperationManager.GetTypicalOperation(TypicalOperationSystemName.OSP_RECORD_LIST);

			base.OnInitialize();
		}

		/// <summary>
		/// Получает или задает документ "Снятие ареста/арестов и иных ограничений распоряжения имуществом".
		/// </summary>
		public RCancelDocument CancelDocument
		{
			get
			{
				return this.m_CancelDocument;
			}
			private set
			{
				SetCancelDocument(value);
			}
		}

		/// <summary>
		/// Устанавливает задает документ "Снятие ареста/арестов и иных ограничений распоряжения имуществом".
		/// </summary>
		/// <param name="cancelDocument">Документ "Снятие ареста/арестов и иных ограничений распоряжения имуществом".</param>
		private void SetCancelDocument(RCancelDocument cancelDocument)
		{
			this.m_CancelDocument = cancelDocument;
		}

		/// <summary>
		/// Списка типов документов основания
		/// </summary>
		public IEnumerable<string> OrderTypes
		{
			get
			{
				List<string> orderTypes = new List<string>();
				// The two arrest-specific order types are offered only when the owner is an
				// RArrestDocument. Every other owner, including a null one, gets the collection
				// variant. The last entry is always added, so the list is never empty.
				if (IsArrest)
				{
					orderTypes.Add("Постановление СПИ о снятии ареста");
					orderTypes.Add("Постановление СПИ о снятии ареста и обращении взыскания");
				}
				else
				{
					orderTypes.Add("Постановление СПИ об отмене мер по обращению взыскания");										
				}
				orderTypes.Add("Заявление взыскателя о возврате исполнительного листа");
				return orderTypes;
			}
		}
		#region Overrides of RBaseViewModel

		protected override void VirtOnSave(IRSaveProvider provider, object okCommandParam)
		{
			// Сохраняетм основной документ-отмена
			if (this.EditMode != ViewModelEditMode.None)
			{
				// Delete mode removes the document instead of saving it. With EditMode None
				// nothing is written, and only the base save runs.
				if (this.EditMode == ViewModelEditMode.Delete)
				{
					this.CancelDocument.Delete(provider);
				}
				else
				{
					// Сохранение документа
					this.CancelDocument.Save(provider);

					// Если документ - новый, обновляем параметр главной сущности в активности EditorActivity
					if (this.IsNewObject)
					{
						CancelArrestEditorActivity activity = this.Activity as CancelArrestEditorActivity;
						if (null != activity)
						{
							activity.CancelArrestID = new NumberWrapper(this.CancelDocument.ID);
						}
					}
				}
			}

			base.VirtOnSave(provider, okCommandParam);
		}

		#region Command and dependency methods

		protected override void OnOkCommand()
		{
			base.OnOkCommand();
		}

		protected override void OnCloseCommand()
		{
			// Closing replaces any pending errors with USER_CANCEL, so the caller sees a
			// cancellation rather than earlier validation errors.
			this.ScriptState.ErrorCollection.Clear();
			this.ScriptState.ErrorCollection.Add(RError.USER_CANCEL);
			base.OnCloseCommand();
		}

		protected override bool OnCanOkCommand()
		{
			// OK is enabled in Delete mode even if the document is unchanged. Otherwise it is
			// enabled only when the document reports unsaved changes.
			return base.OnCanOkCommand() && (this.EditMode == ViewModelEditMode.Delete || this.CancelDocument.NeedToSave);
		}

		/// <summary>
		/// Получает должность судебного пристава-исполнителя, выбранного в документе
		/// </summary>		
		public string BailiffWorkPost
		{
			get
			{
				string bailiffWorkPost = null;
				// Returns null when there is no bailiff, or when the Position attribute is absent
				// or null.
				if (CancelDocument.IsBailiffPresent)
				{
					INatural bailiff = CancelDocument.Bailiff;
                    if (null != bailiff)
					{
                        IAttributeValue attrValue = null;
                        if(bailiff.TryGetValue(AttributeSystemName.WORK_POST, out attrValue) && null != attrValue.Value)
						{
                            bailiffWorkPost = Convert.ToString(attrValue.Value);
						}
					}
				}
				return bailiffWorkPost;
			}
		}

		/// <summary>
		/// Получает наименование отдела судебного пристава-исполнителя, выбранного в документе
		/// </summary>
		public string BailiffDepartmentName
		{
			get
			{
				string bailiffDepartmentName = null;
				// Returns null when there is no bailiff, or when the Department attribute is
				// absent or null.
				if (CancelDocument.IsBailiffPresent)
				{
					INatural bailiff = CancelDocument.Bailiff;
					if (null != bailiff)
					{
                        IAttributeValue attrValue = null;
                        if (bailiff.TryGetValue(AttributeSystemName.WORK_PLACE, out attrValue) && null != attrValue.Value)
						{
                            bailiffDepartmentName = Convert.ToString(attrValue.Value);
						}
					}
				}
				return bailiffDepartmentName;
			}
		}

		/// <summary>
		/// Определяет, является ли должником физическое лицо
		/// </summary>
		public bool IsDebtorNatural
		{
			get
			{
				// This property is hard-wired to true, so DebtorNaturalVisibility is always
				// Visible and DebtorLegalVisibility is always Collapsed.
				return true;
			}

		}

		/// <summary>
		/// Получает видимость элементов интерфейса, зависящих от типа должника (физическое или юридическое лицо)
		/// </summary>
		public Visibility DebtorNaturalVisibility
		{
			get
			{
				return (IsDebtorNatural) ? Visibility.Visible : Visibility.Collapsed;
			}
		} 

		/// <summary>
		/// Получает видимость элементов интерфейса, зависящих от типа должника (физическое или юридическое лицо)
		/// </summary>
		public Visibility DebtorLegalVisibility
		{
			get
			{
				return (!IsDebtorNatural) ? Visibility.Visible : Visibility.Collapsed;
			}
		} 
		
		#region Methods for the overloads

		protected override void ValidateCommands()
		{
			base.ValidateCommands();

			// The commands are created lazily by their getters, so they may still be null if the
			// view has not bound them yet.
			if (m_SelectBailiffCommand != null)
			{
				m_SelectBailiffCommand.RaiseCanExecuteChanged();
			}

			if (m_CreateBailiffCommand != null)
			{
				m_CreateBailiffCommand.RaiseCanExecuteChanged();
			}
		}


		#endregion

		/// <summary>
		/// Получает команду выбора судебного пристава-исполнителя
		/// </summary>
		public ICommand SelectBailiffCommand
		{
			get
			{
				if (null == m_SelectBailiffCommand)
				{
					m_SelectBailiffCommand = new RDelegateCommand(
						ExecuteSelectBailiffCommand,
						CanExecuteSelectBailiffCommand
						);
				}
				return m_SelectBailiffCommand;
			}
		}


		/// <summary>
		/// Определяет, доступна ли команда выбора судебного пристава-исполнителя
		/// </summary>
		/// <returns></returns>
		private bool CanExecuteSelectBailiffCommand()
		{
			// Both bailiff commands are also disabled when the document reports no bailiff
			// (IsBailiffPresent).
			return m_SelectNaturalOperation != null
				   && this.m_bSelectNaturalOperationHasRight
				   && this.CancelDocument.IsBailiffPresent;
		}

		/// <summary>
		/// Вызов выбора ФЛ - судебного пристава-исполнителя 
		/// </summary>
		private void ExecuteSelectBailiffCommand()
		{
			// Execute re-checks the guard because it can be invoked without going through
			// CanExecute.
			if (this.CanExecuteSelectBailiffCommand())
			{
				// Инициализируем параметры сервисной операции
				RNamedNullableValueList namedValueList = new RNamedNullableValueList();

				// The "~" prefix before the numeric client type is passed as the filter text for
				// the ТипКлиента parameter.
				namedValueList.Add("ТипКлиента", string.Format("~{0}", (int)ClientType.CreditOrganisation));

				namedValueList.Add("autosearch", "N");
                m_LastServiceStarted = ServiceOperationStarted.SelectBailiff;
                this.m_LastBankOperation = this.OperationEngineHelper.StartServiceBankOperation(this, this.m_SelectNaturalOperation.ID, namedValueList);
			}
		}

		/// <summary>
		/// Получает команду для выбора ОСП
		/// </summary>
		public ICommand SelectOSPCommand
		{
			get
			{
				if (null == m_SelectOSPCommand)
				{
					m_SelectOSPCommand = new RDelegateCommand(
						ExecuteSelectOSPCommand,
						CanExecuteSelectOSPCommand
						);
				}

				return this.m_SelectOSPCommand;
			}
		}

		/// <summary>
		/// Определяет, доступна ли команда для выбора ОСП
		/// </summary>
		/// <returns></returns>
		private bool CanExecuteSelectOSPCommand()
		{
			return this.m_SelectOSPOperation != null && this.m_SelectOSPOperation.HasRight;
		}

		/// <summary>
		/// Показывает выбор ОСП
		/// </summary>
		private void ExecuteSelectOSPCommand()
		{
			if (this.CanExecuteSelectOSPCommand())
			{
				// Инициализируем параметры сервисной операции
				RNamedNullableValueList namedValueList = new RNamedNullableValueList();

				// The values 0m and 1m are passed as the service operation's parameter values.
				namedValueList.Add("СтатусЗаписи", 0m);
				namedValueList.Add("ВыбиратьОбъект", 1m);
                m_LastServiceStarted = ServiceOperationStarted.SelectOSP;
                this.m_LastBankOperation = this.OperationEngineHelper.StartServiceBankOperation(this, this.m_SelectOSPOperation.ID, namedValueList);
			}
		}

		/// <summary>
		/// Определяет, является ли документ документом об аресте
		/// </summary>
		public bool IsArrest
		{
			get
			{
				// IsArrest is false when the owner is null. A null CancelDocument would throw
				// here.
				return CancelDocument.OwnerDocument is RArrestDocument;
			}
		}

		/// <summary>
		/// Наименование для таба в зависимости от типа документа
		/// </summary>
		public string TabItemHeader
		{
			get
			{
				if (!IsArrest)
				{
					return "Взыскание";
				}
				return "Арест";
			}
		}

		/// <summary>
		/// Получает команду для создания нового судебного пристава-исполнителя
		/// </summary>
		public ICommand CreateBailiffCommand
		{
			get
			{
				if (null == m_CreateBailiffCommand)
				{
					m_CreateBailiffCommand = new RDelegateCommand(
						ExecuteCreateBailiffCommand,
						CanExecuteCreateBailiffCommand
						);
				}
				return m_CreateBailiffCommand;
			}
		}

		/// <summary>
		/// Определяет доступность команды создания ФЛ - судебного пристава-исполнителя 
		/// </summary>
		/// <returns>Возвращает булево false, если пристава создать нельзя</returns>
		private bool CanExecuteCreateBailiffCommand()
		{
			return this.m_CreateNaturalOperation != null
				   && this.m_bCreateNaturalOperationHasRight
				   && this.CancelDocument.IsBailiffPresent;
		}

		/// <summary>
		/// Вызов создания ФЛ - судебного пристава-исполнителя 
		/// </summary>
		private void ExecuteCreateBailiffCommand()
		{
			if (this.CanExecuteCreateBailiffCommand())
			{
				// Инициализируем параметры сервисной операции
				RNamedNullableValueList namedValueList = new RNamedNullableValueList();

				// Here the client type is passed as a decimal, unlike the "~"-prefixed string used
				// in the bailiff selection.
				namedValueList.Add("ТипКлиента", (decimal)ClientType.CreditOrganisation);
                m_LastServiceStarted = ServiceOperationStarted.CreateBailiff;
                this.m_LastBankOperation = this.OperationEngineHelper.StartServiceBankOperation(this, this.m_CreateNaturalOperation.ID, namedValueList);
			}
		}

		#endregion

		#region Overrides of RBaseEditableViewModel

		protected override void OnChildModalActivityTerminate(IActivity activity)
		{
			try
			{
                // Interlocked.Exchange takes the pending operation and clears the field in one
                // step, so a child activity's result is applied at most once. Any later
                // termination finds null and changes nothing.
                IBankOperation startedOperation = Interlocked.Exchange(ref this.m_LastBankOperation, null);
				if (startedOperation != null)
				{
					IActivityResult activityResult = activity.Result;
					if (activityResult.Status == ActivityResultStatus.Ok)
					{
						IBankOperationResult bankOperationResult = activityResult.ResultObject as IBankOperationResult;
						if (bankOperationResult != null && bankOperationResult.Value != null)
						{
							// Последняя запущенная операция
							decimal naturalId;
							INatural natural = null;
														
							// Тип запущенной операции
						    switch (m_LastServiceStarted)
						    {
						        case ServiceOperationStarted.SelectBailiff:
						            // The service operation returns the chosen natural person's ID
						            // as its Value. Convert.ToDecimal throws if that value cannot
						            // be converted, and the catch below reports it through
						            // ShowErrors.
						            naturalId = Convert.ToDecimal(bankOperationResult.Value);
						            natural = RBusinessObjectFactory.Current.GetObject<INatural>(naturalId);
						            CancelDocument.Bailiff = natural;

						            // Both bailiff properties are computed from the bailiff's
						            // attributes and have no setters, so the view learns of the
						            // new bailiff only through these notifications.
						            RaisePropertyChanged(() => BailiffDepartmentName);
						            RaisePropertyChanged(() => BailiffWorkPost);
						            break;

						        case ServiceOperationStarted.CreateBailiff:
						            naturalId = Convert.ToDecimal(bankOperationResult.Value);
						            natural = RBusinessObjectFactory.Current.GetObject<INatural>(naturalId);
						            CancelDocument.Bailiff = natural;
						            
						            RaisePropertyChanged(() => BailiffDepartmentName);
						            RaisePropertyChanged(() => BailiffWorkPost);
						            break;

						        case ServiceOperationStarted.SelectOSP:
						            {
						                // Получение экземпляра ОСП
						                naturalId = Convert.ToDecimal(bankOperationResult.Value);
						                // The department is loaded here, before it is assigned to
						                // the document, unlike the bailiff case, which assigns the
						                // object straight from the factory.
						                IOSPEntry bailiffDepartment = RBusinessObjectFactory.Current.GetObject<IOSPEntry>(naturalId);
						                ((IBaseObject)bailiffDepartment).Load();

						                this.CancelDocument.BailiffDepartment = bailiffDepartment;

						                break;
						            }
						    }
						}
					}
				}
			}
			catch (Exception e)
			{
				this.ShowErrors(e);
			}

			// ValidateCommands runs even after an exception or a cancelled child, so the bailiff
			// commands' CanExecute is always re-evaluated once a child activity ends.
			this.ValidateCommands();

			base.OnChildModalActivityTerminate(activity);
		}

		/// <summary>
		/// Тип запущенной сервисной операции
		/// </summary>
		private enum ServiceOperationStarted
		{
			/// <summary>
			/// Выбор судебного пристава-исполнителя
			/// </summary>
			SelectBailiff,

			/// <summary>
			/// Создание судебного пристава-исполнителя
			/// </summary>
			CreateBailiff,

			/// <summary>
			/// Выбор ОСП
			/// </summary>
			SelectOSP
		}

		#endregion

		#endregion
	}
}
