using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using System.Windows.Input;
using QUARATOR.Activity.Core;
using QUARATOR.Activity.OperationEngine;
using QUARATOR.Business.BankOperation;
using QUARATOR.Business.Core;
using QUARATOR.Business.Payment;
using QUARATOR.Business.PaymentTemplate;
using QUARATOR.Business.TypeManager;
using QUARATOR.Collection;
using QUARATOR.Common;
using QUARATOR.Controls;
using QUARATOR.Core;
using QUARATOR.Payment.DALDAVEL.Applications.Activities;
using QUARATOR.Unity.Core;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.Payment.DALDAVEL.Applications.ViewModels {
	/// <summary>
	/// Модель представления просмотра/редактирования соответствия изменений в на
	/// стороне ИС ЖКХ и на стороне ИС платформы.
	/// </summary>
	class RCommunalPaymentTemplateEditViewModel : RBaseEditablePhaseViewModel {
		/// <summary>
		/// Активность шага.
		/// </summary>
		private RCommunalPaymentTemplateEditActivity phaseActivity;

		/// <summary>
		/// Конструктор модели представления просмотра/редактирования соответствия изменений в на
		/// стороне ИС ЖКХ и на стороне ИС платформы.
		/// </summary>
		/// <param name="activity">Активность, запустившая данный шаг.</param>
		public RCommunalPaymentTemplateEditViewModel(IActivity activity)
			: base(activity) {
			phaseActivity = activity as RCommunalPaymentTemplateEditActivity;
		}

		/// <summary>
		/// Конструктор модели представления только для просмотра заданного шаблона.
		/// </summary>
		/// <param name="activity">Активность, запустившая данный шаг.</param>
		/// <param name="template">Просматриваемый шаблон платежа.</param>
		public RCommunalPaymentTemplateEditViewModel(IActivity activity, RTypicalLegalPaymentTemplate template)
			: base(activity) {
			// With no step activity, OnInitialize skips all its loading, so the template passed in
			// must not be null. The Title line already reads it.
			phaseActivity = null;
			this.WorkMode = RCommunalPaymentTemplateEditActivityWorkMode.ViewObject;
			this.Template = template;
			this.IsReadOnly = true;
			Title = "Просмотр шаблона [" + this.Template.TemplateID + "] " + this.Template.Name;
		}

		/// <summary>
		/// Режим работы с шаблоном.
		/// </summary>
		private RCommunalPaymentTemplateEditActivityWorkMode workMode;
		/// <summary>
		/// Режим работы с шаблоном.
		/// </summary>
		public RCommunalPaymentTemplateEditActivityWorkMode WorkMode {
			get {
				return this.workMode;
			}
			set {
				this.workMode = value;
				RaisePropertyChanged(() => this.WorkMode);
			}
		}

		/// <summary>
		/// Признак только просмотра.
		/// </summary>
		private bool isReadOnly;
		/// <summary>
		/// Признак только просмотра.
		/// </summary>
		public bool IsReadOnly {
			get {
				return this.isReadOnly;
			}
			set {
				this.isReadOnly = value;
				RaisePropertyChanged(() => this.IsReadOnly);
			}
		}

		/// <summary>
		/// Шаблон платежа.
		/// </summary>
		private RTypicalLegalPaymentTemplate template;
		/// <summary>
		/// Шаблон платежа.
		/// </summary>
		public RTypicalLegalPaymentTemplate Template {
			get {
				return this.template;
			}
			set {
				this.template = value;
				RaisePropertyChanged(() => this.Template);
			}
		}

		/// <summary>
		/// Показывать ли правило (маску).
		/// </summary>
		private bool isRuleShow;
		/// <summary>
		/// Показывать ли правило (маску).
		/// </summary>
		public bool IsRuleShow {
			get {
				return this.isRuleShow;
			}
			set {
				this.isRuleShow = value;
				RaisePropertyChanged(() => this.IsRuleShow);
			}
		}

		/// <summary>
		/// Временное правило (маска).
		/// </summary>
		private string tmpRule;
		/// <summary>
		/// Временное правило (маска).
		/// </summary>
		public string TmpRule {
			get {
				return this.tmpRule;
			}
			set {
				this.tmpRule = value;
				RaisePropertyChanged(() => this.TmpRule);
			}
		}

		/// <summary>
		/// Активный параметр шаблона платежа.
		/// </summary>
		private RTypicalLegalPaymentTemplateParameter selectedParameter;
		/// <summary>
		/// Активный параметр шаблона платежа.
		/// </summary>
		public RTypicalLegalPaymentTemplateParameter SelectedParameter {
			get {
				return this.selectedParameter;
			}
			set {
				this.selectedParameter = value;
				RaisePropertyChanged(() => this.SelectedParameter);
			}
		}

		/// <summary>
		/// Активность отображения параметра.
		/// </summary>
		private RCommunalPaymentParametersViewActivity showParameterActivity;
		/// <summary>
		/// Активность отображения параметра.
		/// </summary>
		public RCommunalPaymentParametersViewActivity ShowParameterActivity {
			get {
				if (this.showParameterActivity == null) {
					this.showParameterActivity = new RCommunalPaymentParametersViewActivity();
					this.showParameterActivity.Terminated += this.showParameterActivity_Terminated;
				}
				return showParameterActivity;
			}
		}

		/// <summary>
		/// Параметры шаблона.
		/// </summary>
		private RTypicalLegalPaymentTemplateParameterCollection parameters;
		/// <summary>
		/// Параметры шаблона.
		/// </summary>
		public RTypicalLegalPaymentTemplateParameterCollection Parameters {
			get {
				if (this.parameters == null) {
					// The cached view excludes rows flagged Deleted and is ordered by
					// SequenceNumber. Every edit that changes either of these clears the cache.
					var tmpParameters = Template.Parameters
						.Where(entry => !entry.Deleted)
						.OrderBy(entry => entry.SequenceNumber)
						.Select(entry => entry as RTypicalLegalPaymentTemplateParameter);
					this.parameters = new RTypicalLegalPaymentTemplateParameterCollection(tmpParameters);
				}
				return this.parameters;
			}
		}

		/// <summary>
		/// Типовая операция получения параметра.
		/// </summary>
		private ITypicalOperation getParameterTypicalOperation;
		/// <summary>
		/// Типовая операция получения параметра.
		/// </summary>
		public ITypicalOperation GetParameterTypicalOperation {
			get {
				if (this.getParameterTypicalOperation == null) {
					this.getParameterTypicalOperation = RTypicalOperation.GetOperation(
						TypicalOperationSystemName.VIEW_DICTIONARY_ITEM_COMMUNAL_PAYMENT_PARAMETER);
				}
				return this.getParameterTypicalOperation;
			}
		}

		/// <summary>
		/// Колекция элементов панели инструментов грида параметров.
		/// </summary>
		private ObservableCollection<object> gridToolBarItems;
		/// <summary>
		/// Колекция элементов панели инструментов грида параметров.
		/// </summary>
		public ObservableCollection<object> GridToolBarItems {
			get {
				if (this.gridToolBarItems == null) {
					// The toolbar is built once, on first access. IsReadOnly is read only at that
					// moment, so changing it later does not change the buttons.
					if (IsReadOnly) {
						this.gridToolBarItems = new ObservableCollection<object>() {
							new RViewModelMenuItem() {
								Icon = Images.Information16X16BitmapImage,
								Header = "Описание параметра",
								ToolTip = "Описание параметра",
								ItemCommand = this.ShowParameterCommand
							}
						};
					} else {
						this.gridToolBarItems = new ObservableCollection<object>() {
							new RViewModelMenuItem() {
								Icon = Images.Plus16X16BitmapImage,
								Header = "Добавить параметр",
								ToolTip = "Добавить параметр",
								ItemCommand = this.AddParameterCommand
							},
							new RViewModelMenuItem() {
								Icon = Images.Delete16X16BitmapImage,
								Header = "Удалить параметр",
								ToolTip = "Удалить параметр",
								ItemCommand = this.DeleteParameterCommand
							},
							new RViewModelSeparator(),
							new RViewModelMenuItem() {
								Icon = Images.Up16X16BitmapImage,
								Header = "Поднять",
								ToolTip = "Поднять",
								ItemCommand = this.UpCommand
							},
							new RViewModelMenuItem() {
								Icon = Images.Down16X16BitmapImage,
								Header = "Опустить",
								ToolTip = "Опустить",
								ItemCommand = this.DownCommand
							},
							new RViewModelSeparator(),
							new RViewModelMenuItem() {
								Icon = Images.Information16X16BitmapImage,
								Header = "Описание параметра",
								ToolTip = "Описание параметра",
								ItemCommand = this.ShowParameterCommand
							}
						};
					}
				}
				return this.gridToolBarItems;
			}
		}

		/// <summary>
		/// Словарь имен двухмерных штрих-кодов, из которых можно выбирать и частей имен вводимого параметра.
		/// Ключ содержит идентификатор поля (55), а значение - его Наименование.
		/// </summary>
		private Dictionary<string, string> qRCodes;
		/// <summary>
		/// Словарь имен двухмерных штрих-кодов, из которых можно выбирать и частей имен вводимого параметра.
		/// Ключ содержит идентификатор поля (55), а значение - его Наименование.
		/// </summary>
		public Dictionary<string, string> QRCodes {
			get {
				if (this.qRCodes == null) {
					this.qRCodes = new Dictionary<string, string>();
					foreach (RStandardCollectionItem item in
						RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.QRCODE_FIELD_ID).OrderBy(p=>p.StringID)) {
						// Dictionary.Add throws if the standard collection holds two items with
						// the same StringID. Entries are added in StringID order.
						this.qRCodes.Add(item.StringID, item.StringID +" ("+ item.Name +")");
					}
				}
				return this.qRCodes;
			}
		}

		/// <summary>
		/// Роли вводимого параметра, который могут участвовать в операциях, описанных в типовых структурах данных.
		/// Ключ содержит номер роли, а значение её Наименование.
		/// </summary>
		public IDictionary<RLegalPaymentTemplateParameterRoles, string> Roles {
			get {
				// A new dictionary is built on every read. Callers that read it inside loops pay
				// for that each time.
				return EnumUtility.GetDictionary<RLegalPaymentTemplateParameterRoles>(false);
			}
		}
		
		/// <summary>
		/// Выполнение логики при инициализации шага.
		/// </summary>
		protected override void OnInitialize() {
			try {
				if (phaseActivity != null) {
					this.WorkMode = phaseActivity.WorkMode;
					if (this.WorkMode == RCommunalPaymentTemplateEditActivityWorkMode.NewObject) {
						this.Template = new RTypicalLegalPaymentTemplate(true);
					} else {
						// In every mode except NewObject, the activity must carry a TemplateID.
						// Otherwise the nested Value access fails before loading.
						this.Template = new RTypicalLegalPaymentTemplate(phaseActivity.TemplateID.Value.Value);
						this.Template.Load();
					}
					if (this.WorkMode == RCommunalPaymentTemplateEditActivityWorkMode.ViewObject
						|| this.WorkMode == RCommunalPaymentTemplateEditActivityWorkMode.DeleteObject) {
						this.IsReadOnly = true;
					}
					if (this.WorkMode == RCommunalPaymentTemplateEditActivityWorkMode.EditWithFixNewActionDate) {
						// Parameters are loaded while the object still has its stored identity.
						// Only then is it marked new with ID 0, so saving inserts a new record
						// together with the copied parameters.
						this.Template.Parameters.Load();
						this.Template.New = true;
						this.Template.ID = 0;//не привязывать новый объект к старому
					}
					if (this.WorkMode == RCommunalPaymentTemplateEditActivityWorkMode.CreateNewAsCopy) {
						this.Template.Parameters.Load();
						this.Template.New = true;
						this.Template.ID = 0;//не привязывать новый объект к старому
						// Unlike EditWithFixNewActionDate, a copy also drops TemplateID, so it
						// does not share it with the source template.
						this.Template.TemplateID = 0;//новый ID для копии
					}
					if (this.WorkMode == RCommunalPaymentTemplateEditActivityWorkMode.NewObject) {
						// An owner is set only when both the object ID and its type are given.
						// Otherwise the new template is left without one.
						if (!phaseActivity.ObjectID.IsNull && !phaseActivity.ObjectTypeID.IsNull) {
							RObject owner = new RObject(true);
							owner.ID = phaseActivity.ObjectID.Value.Value;
							owner.TypeID = (long)phaseActivity.ObjectTypeID.Value.Value;
							this.Template.Owner = owner;
						}
					}
					this.Template.SetIsEditMode(true);
					UseStandardUserConfirmFramework = true;
				}
			} catch (RGeneralException gEx) {
				ShowErrors(gEx.ErrorCollection);
				ScriptState.ErrorCollection.AddRange(gEx.ErrorCollection);
				Activity.Terminate();
			}
			base.OnInitialize();
		}

		/// <summary>
		/// Делает правило (маску) видимой для редактирования.
		/// </summary>
		private void ShowRule() {
			// Edits go into TmpRule, so HideRule discards them, and only AcceptRule writes them
			// back into the template.
			TmpRule = Template.Rule;
			IsRuleShow = true;
		}

		/// <summary>
		/// Делает правило (маску) невидимой для редактирования.
		/// </summary>
		private void HideRule() {
			IsRuleShow = false;
		}

		/// <summary>
		/// Принимает изменения.
		/// </summary>
		private void AcceptRule() {
			Template.Rule = TmpRule;
			IsRuleShow = false;
		}

		#region Параметры шаблона

		/// <summary>
		/// Обработчик субактивности отображения параметра.
		/// </summary>
		/// <param name="sender">Активность, вызвавшая событие.</param>
		private void showParameterActivity_Terminated(IActivity sender) {
			this.showParameterActivity.Terminated -= showParameterActivity_Terminated;
			base.IsLongAction = false;
		}

		/// <summary>
		/// Показывает возможность просмотра активного параметра.
		/// </summary>
		/// <returns>True, если просмотр возможен.</returns>
		private bool CanShowParameter() {
			return (SelectedParameter != null && SelectedParameter.TypicalLegalPaymentParameter != null);
		}
		/// <summary>
		/// Просматривает активный параметр.
		/// </summary>
		private void ShowParameter() {
			if (CanShowParameter()) {
				// Clears the cached activity so the getter builds a fresh one with the Terminated
				// handler attached. The handler detaches itself after each run.
				showParameterActivity = null;
				ShowParameterActivity.Parameter = SelectedParameter.TypicalLegalPaymentParameter;
				IsLongAction = true;
				LongActionText = "Просмотр параметра шаблона";
				ShowParameterActivity.Start();
			}
		}

		/// <summary>
		/// Показывает возможность поднятия активного параметра на более высокий ранг упорядочивания.
		/// </summary>
		/// <returns>True, если поднятие возможно.</returns>
		private bool CanUpPriority() {
			return (SelectedParameter != null && this.Parameters.IndexOf(SelectedParameter) != 0);
		}
		/// <summary>
		/// Поднимает активный параметр на более высокий ранг упорядочивания.
		/// </summary>
		private void UpPriority() {
			// Example for the selected index i = 2 of three rows: rows 0..0 get 1, row 1 gets 3,
			// row 2 gets 2, so the selected row and the one above swap places. Rows below i keep
			// their old SequenceNumber. CanUpPriority keeps i from being 0, so i - 1 is a valid
			// index.
			int i = this.Parameters.IndexOf(SelectedParameter);
			for (int j = 0; j < i - 1; j++) {
				this.Parameters[j].SequenceNumber = j + 1;
			}
			this.Parameters[i - 1].SequenceNumber = i + 1;
			this.Parameters[i].SequenceNumber = i;
			// Dropping the cache makes the Parameters getter rebuild the list from
			// Template.Parameters, sorted by the new SequenceNumber values.
			parameters = null;
			RaisePropertyChanged(() => this.Parameters);
		}

		/// <summary>
		/// Показывает возможность опускания активного параметра на более низкий ранг упорядочивания.
		/// </summary>
		/// <returns>True, если опускание возможно.</returns>
		private bool CanDownPriority() {
			return (SelectedParameter != null && !(this.Parameters.IndexOf(SelectedParameter) == this.Parameters.Count - 1));
		}
		/// <summary>
		/// Опускает активный параметр на более низкий ранг упорядочивания.
		/// </summary>
		private void DownPriority() {
			// Example for the selected index i = 1 of three rows: row 0 gets 1, row 1 gets 3, row
			// 2 gets 2, so the selected row moves below its neighbour. CanDownPriority keeps i off
			// the last row, so i + 1 exists.
			int i = this.Parameters.IndexOf(SelectedParameter);
			for (int j = 0; j < i; j++) {
				this.Parameters[j].SequenceNumber = j + 1;
			}
			this.Parameters[i].SequenceNumber = i + 2;
			this.Parameters[i +1].SequenceNumber = i + 1;
			parameters = null;
			RaisePropertyChanged(() => this.Parameters);
		}

		/// <summary>
		/// Добавляет параметр в шаблон.
		/// </summary>
		private void AddParameter() {
			isNewParameterMode = true;
			RunGetParameterOperation();
		}
		/// <summary>
		/// Показывает возможность добавления нового параметра в шаблон.
		/// </summary>
		/// <returns>True, если возможно.</returns>
		private bool CanAddParameter() {
			return true;
		}

		/// <summary>
		/// Удаляет параметр.
		/// </summary>
		private void DeleteParameter() {
			SelectedParameter.Deleted = true;
			this.parameters = null;
			RaisePropertyChanged(() => this.Parameters);
			// Runs after the cache is cleared, so the numbers 1..n are given only to the rows
			// still visible, closing the gap left by the removed row.
			DoResort();
		}
		/// <summary>
		/// Переупорядочение параметров без 
		/// удаленного параметра.
		/// </summary>
		private void DoResort() {
			for (int i = 0; i < this.Parameters.Count; i++) {
				this.Parameters[i].SequenceNumber = i + 1;
			}
		}
		/// <summary>
		/// Показывает возможность удаления параметра.
		/// </summary>
		/// <returns>True, если удаление возможно.</returns>
		private bool CanDeleteParameter() {
			return (SelectedParameter != null);
		}


		/// <summary>
		/// Показывает возможность замены операции ввода параметра в шаблон.
		/// </summary>
		/// <returns>True, если возможно.</returns>
		private bool CanEditParameterOperation() {
			return (GetParameterTypicalOperation != null
				&& SelectedParameter != null);
		}
		/// <summary>
		/// Заменяет операцию ввода параметра в шаблон.
		/// </summary>
		private void EditParameterOperation() {
			isNewParameterMode = false;
			RunGetParameterOperation();
		}
		/// <summary>
		/// Запускает активность ввода параметра шаблона.
		/// </summary>
		private void RunGetParameterOperation() {
			RNamedNullableValueListBase initialInfo = new RNamedNullableValueList();
			RNamedNullableValue valueItem = new RNamedNullableValue("ВыбиратьОбъект", new BoolWrapper(true));
			((List<INamedNullableValue>)initialInfo).Add(valueItem);

			getParameterActivity = ServiceLocator.Instance.Resolve<IOperationEngineActivity>();
			getParameterActivity.Terminated += getParameterActivity_Terminated;
			IsLongAction = true;
			if (isNewParameterMode) {
				LongActionText = "Добавление параметра в шаблон...";
			} else {
				LongActionText = "Изменение параметра шаблона...";
			}
			getParameterActivity.Start(GetParameterTypicalOperation, initialInfo);

		}

		/// <summary>
		/// Активность выбора параметра шаблона.
		/// </summary>
		IOperationEngineActivity getParameterActivity;
		/// <summary>
		/// Режим добавления в шаблон нового параметра (true), иначе - редактирование 
		/// параметра (false).
		/// </summary>
		bool isNewParameterMode = false;
		/// <summary>
		/// Обработчик события отработки операции выбора параметра.
		/// </summary>
		/// <param name="sender">Активность, вызвавшая событие.</param>
		private void getParameterActivity_Terminated(IActivity sender) {
			// Unsubscribes first, because each run of RunGetParameterOperation resolves a new
			// activity and attaches the handler again.
			getParameterActivity.Terminated -= getParameterActivity_Terminated;
			try {
				if (sender.Result.Status == ActivityResultStatus.SUCCESS) {
					// The chosen identifier comes back as the operation's result value. Zero means
					// nothing was picked, and then the template is left untouched.
					decimal parameterID = Convert.ToDecimal(((IBankOperationResult)sender.Result.ResultObject).Value);
					//Параметр выбран, выбор не отменен.
					if (parameterID != 0) {
						RTypicalLegalPaymentParameter templateParameter = new RTypicalLegalPaymentParameter(parameterID);
						templateParameter.Load();
						RTypicalLegalPaymentTemplateParameter parameter = new RTypicalLegalPaymentTemplateParameter(true);
						parameter.IsEditMode = true;
						if (isNewParameterMode) {
							parameter.TypicalLegalPaymentParameter = templateParameter;
							//если активного параметра нет - добавить в конец
							if (SelectedParameter == null) {
								if (Parameters.Count > 0) {
									// Takes the last visible row's number plus one. Because the
									// cached list is sorted by SequenceNumber, that is the largest
									// visible value.
									parameter.SequenceNumber = Parameters[Parameters.Count - 1].SequenceNumber + 1;
								} else {
									parameter.SequenceNumber = 1;
								}
							} else {
								//добавленный параметр вставить после выделенного, остальные - смещивать 
								int sel_pos = Parameters.IndexOf(SelectedParameter);
								// Example: ranks 1, 2, 3 with the first row selected give the new
								// row 2 and shift the others to 3 and 4, so the new row sorts
								// right after the selected one.
								parameter.SequenceNumber = SelectedParameter.SequenceNumber + 1;
								for (int i = sel_pos + 1; i < this.Parameters.Count; i++) {
									Parameters[i].SequenceNumber++;
								}
							}
						} else {
							//перезапись параметров активного
							SelectedParameter.CloneTo(parameter);
							parameter.TypicalLegalPaymentParameter = templateParameter;
							//делаем как будто старый удалили
							SelectedParameter.Deleted = true;
						}
						// Added to the template's own collection, not to the cached view, because
						// the view is rebuilt from the template after the cache is cleared.
						this.Template.Parameters.Add(parameter);
						SelectedParameter = parameter;
						parameters = null;
						RaisePropertyChanged(() => this.Parameters);
					}
				}
			} finally {
				// Resets the busy state even if loading the parameter throws, and also when the
				// operation ends without success.
				IsLongAction = false;
			}
		}

		#endregion

		/// <summary>
		/// Обработчик команды "ОК".
		/// </summary>
		protected override void OnOkCommand() {
			bool stop = false;
			//если не просмотр и не удаление
			if (this.WorkMode != RCommunalPaymentTemplateEditActivityWorkMode.ViewObject &&
				this.WorkMode != RCommunalPaymentTemplateEditActivityWorkMode.DeleteObject) {
				//полнота заполнения (ошибки для сохранения)
				IErrorCollection errors = GetValidateErrors();
				//дополнительная полнота заполнения
				errors.AddRange(this.Template.ValidateAll());
				if (errors.Count == 0) {
					// Warnings are offered only when there are no errors. If the user declines
					// them (ShowErrors returns false), saving stops. Errors alone do not set stop
					// here.
					if (WarningsOnValidate.Count > 0) {
						stop = !base.ShowErrors(WarningsOnValidate);
					}
				}
			}
			if (!stop) {
				//если все пользователь согласен, то стандартное поведение - 
				//результат пользователь, действия - сохранение и закрытие
				base.OnOkCommand();
			}
		}

		/// <summary>
		/// Обработчик команды "Закрыть".
		/// </summary>
		protected override void OnCloseCommand() {
			//Очистка введенных объектов, если закрытие без сохранения
			if (this.WorkMode == RCommunalPaymentTemplateEditActivityWorkMode.NewObject) {
				// Closing a new template without saving clears the identifier, so the caller gets
				// no template. This is reached only with a step activity, because a view-only
				// instance never has NewObject mode.
				phaseActivity.TemplateID.Value = null;
			}
			if (ScriptState != null) {
				ScriptState.ErrorCollection.Clear();
				// The script state always ends with exactly one USER_CANCEL error, and earlier
				// errors are removed.
				ScriptState.ErrorCollection.Add(RError.USER_CANCEL);
			}
			base.OnCloseCommand();
		}

		/// <summary>
		/// Сохранение/удаление объекта фазой действия.
		/// </summary> 
		/// <param name="provider">Провайдер сохренения.</param> 
		/// <param name="okCommandParam">Параметр вызванной команды.</param> 
		protected override void VirtOnSave(IRSaveProvider provider, Object okCommandParam) {
			// ViewObject saves nothing. DeleteObject deletes through the same provider, and every
			// other mode saves.
			if (this.WorkMode != RCommunalPaymentTemplateEditActivityWorkMode.ViewObject) {
				if (this.WorkMode == RCommunalPaymentTemplateEditActivityWorkMode.DeleteObject) {
					this.Template.Delete(provider);
				} else {
					this.Template.Save(provider);
					if (this.WorkMode == RCommunalPaymentTemplateEditActivityWorkMode.NewObject) {
						// Hands the identifier assigned on save back to the step activity, so the
						// caller can find the created template.
						phaseActivity.TemplateID.Value = this.Template.ID;
					}
				}
			}
			base.VirtOnSave(provider, okCommandParam);
		}

		/// <summary>
		/// Предупреждения не блокирующие закрытие окна.
		/// </summary>
		private IErrorCollection warningsOnValidate;
		/// <summary>
		/// Предупреждения не блокирующие закрытие окна.
		/// </summary>
		private IErrorCollection WarningsOnValidate {
			get {
				if (this.warningsOnValidate == null) {
					this.warningsOnValidate = new RErrorCollection();
				}
				return this.warningsOnValidate;
			}
		}

		/// <summary>
		/// Некоторая логика валидации.
		/// </summary>
		private IErrorCollection GetValidateErrors() {
			
			bool anySortOrder = false;
			// Warnings are rebuilt on every validation, so ones left from an earlier pass never
			// reach OnOkCommand.
			this.WarningsOnValidate.Clear();

			IErrorCollection result = new RErrorCollection();

			string typicalLegalPaymentParameterCode;
			string qRCodeName;
			RLegalPaymentTemplateParameterRoles role;
			decimal? sortOrder;

			//Проверка обязательности указания параметра и различных 
			//его тонкостей для каждых двух всех его вхождений в шаблон.
			for (int i = 0; i < Parameters.Count; i++) {
				if (!Parameters[i].Deleted) {
					//Код параметра.
					typicalLegalPaymentParameterCode = Parameters[i].TypicalLegalPaymentParameter.Code;
					//Имя в QRCode.
					qRCodeName = Parameters[i].QRCodeName;
					//Роль.
					role = Parameters[i].Role;
					//Ранг упорядочивания.
					sortOrder = Parameters[i].SortOrder;
					//Ранг упорядочивания задан.
					if (sortOrder != null) {
						anySortOrder = true;
					}
					// Every pair is compared once. A code that occurs three times therefore yields
					// three separate duplicate errors.
					for (int j = i + 1; j < Parameters.Count; j++) {
						if (!Parameters[j].Deleted) {
							//Параметр дублируется.
							if (Parameters[j].TypicalLegalPaymentParameter.Code == typicalLegalPaymentParameterCode) {
								result.Add(new RError("TEXT", "Зарегистрированы два одинаковых параметра в одном шаблоне: " + typicalLegalPaymentParameterCode));
							}
							//частичное имя параметра в QRCode не уникальное, задано и равно
							if (!string.IsNullOrEmpty(qRCodeName)
								&& Parameters[j].QRCodeName == qRCodeName) {
								result.Add(new RError("TEXT", "Зарегистрировано два одинаковых имени параметра в двухмерном штрих-коде в одном шаблоне: " + qRCodeName));
							}
							//роль не является пустой(неизвестной), задана и равна
							if (role != RLegalPaymentTemplateParameterRoles.NoRole
								&& Parameters[j].Role == role) {
								string roleName = string.Empty;
								// If the role has no name in the dictionary, roleName is null, and
								// the message ends after the colon.
								this.Roles.TryGetValue(role, out roleName);
								result.Add(new RError("TEXT", "Зарегистрированы две одинаковых роли параметра в одном шаблоне: " + roleName));
							}
						}
					}
				}
			}
			
			//если заданы ранги упорядочивания то они должны быть заданы у всех 
			if (anySortOrder) {
				for (int i = 0; i < Parameters.Count; i++) {
					if (!Parameters[i].Deleted) {
						if (Parameters[i].SortOrder == null) {
							//отсутствие ранга упорядочивания - предупреждение, а не ошибка
							this.WarningsOnValidate.Add(new RWarning("TEXT", "Не задан ранг упорядочивания для параметра: " + Parameters[i].TypicalLegalPaymentParameter.Code));
						}
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Валидация данных шага.
		/// </summary>
		protected override void OnValidate() {
			//Добавление ошибок из логики валидации
			ErrorCollection.AddRange(GetValidateErrors());
			base.OnValidate();
		}
		
		#region Команды

		/// <summary>
		/// Команде "Показать выражение правила (маски)".
		/// </summary>
		public ICommand ShowRuleCommand {
			get {
				// Each read returns a new command instance. The same holds for the other command
				// properties below.
				return new RDelegateCommand(() => this.ShowRule());
			}
		}

		/// <summary>
		/// Команде "Скрыть выражение правила (маски)".
		/// </summary>
		public ICommand HideRuleCommand {
			get {
				return new RDelegateCommand(() => this.HideRule());
			}
		}

		/// <summary>
		/// Команде "Принять выражение правила (маски)".
		/// </summary>
		public ICommand AcceptRuleCommand {
			get {
				return new RDelegateCommand(() => this.AcceptRule());
			}
		}

		#region Типовые операции шаблона

		#region Параметры шаблона

		/// <summary>
		/// Команде "Показать значение параметра шаблона".
		/// </summary>
		public ICommand ShowParameterCommand {
			get {
				return new RDelegateCommand(() => this.ShowParameter(), () => this.CanShowParameter());
			}
		}

		/// <summary>
		/// Команде "Повысить ранг упорядочивания выбранного параметра шаблона на 1 позицию".
		/// </summary>
		public ICommand UpCommand {
			get {
				return new RDelegateCommand(() => this.UpPriority(), () => this.CanUpPriority());
			}
		}

		/// <summary>
		/// Команде "Понизить ранг упорядочивания выбранного параметра шаблона на 1 позицию".
		/// </summary>
		public ICommand DownCommand {
			get {
				return new RDelegateCommand(() => this.DownPriority(), () => this.CanDownPriority());
			}
		}

		/// <summary>
		/// Команда "Добавить параметр шаблона".
		/// </summary>
		public ICommand AddParameterCommand {
			get {
				return new RDelegateCommand(() => this.AddParameter(), () => this.CanAddParameter());
			}
		}

		/// <summary>
		/// Команда "Удалить параметр шаблона".
		/// </summary>
		public ICommand DeleteParameterCommand {
			get {
				return new RDelegateCommand(() => this.DeleteParameter(), () => this.CanDeleteParameter());
			}
		}

		/// <summary>
		/// Команда "Заменить операцию ввода параметра в шаблоне".
		/// </summary>
		public ICommand EditParameterOperationCommand {
			get {
				return new RDelegateCommand(() => this.EditParameterOperation(), () => this.CanEditParameterOperation());
			}
		}
		#endregion
		#endregion
		#endregion
	}
}
