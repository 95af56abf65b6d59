using System;
using System.Collections.Generic;
using System.ComponentModel;
using QUARATOR.ViewModel.Core;
using QUARATOR.Activity.Core;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Business.TypeManager;
using QUARATOR.Business.TypeManager.Reglament;
using System.Windows.Input;
using QUARATOR.Core.Security;
using QUARATOR.ViewModel.Diagram;
using QUARATOR.Core.OperationEngine;

namespace QUARATOR.ViewModel.TypeManager
{
	/// <summary>Вспомогательный класс для ViewModel редактирования типового регламента</summary>
	public class TypicalReglamentEditorViewModel : RBaseEditablePhaseViewModel
	{
		/// <summary>Операция открытия окна с настройками расписания</summary>
		private ITypicalOperation m_SetScheduleOperation;
		/// <summary>Экземпляр типового регламента</summary>
		private RTypicalReglamentNew m_TypicalReglament;
		/// <summary>Обработчик команды расписания</summary>
		private RDelegateCommand m_SetScheduleCommand;

		/// <summary>Конструктор ViewModel редактирования типового регламента</summary>
		/// 
		/// <param name="activity">Активность, которая запустила данного ViewModel</param>
		/// 
		/// <param name="typicalReglamentID">Идентификатор типового регламента</param>
		/// <param name="mode">Режим работы ViewModel (добавление или редактирование)</param>
		public TypicalReglamentEditorViewModel(IActivity activity,
			decimal typicalReglamentID,
			ViewModelEditMode mode)
			: base(activity)
		{
			// Saving always asks for confirmation through the standard framework; the title is
			// replaced below for deletion.
			this.ConfirmQuestionOnOk = true;
			this.UseStandardUserConfirmFramework = true;
			this.QuestionTitleOnOk = "Сохранить типовой регламент?";

			// Only Edit loads the object read-write, so Add and Delete both load it read-only.
			ObjectUsingMode ObjMode = (mode == ViewModelEditMode.Edit ? ObjectUsingMode.ReadWrite : ObjectUsingMode.Read);
			RTypicalReglamentNew reglament = new RTypicalReglamentNew(typicalReglamentID, ObjMode);
			this.TypicalReglament = reglament;
			this.EditMode = mode;

			// A positive ID with Add mode is "copy as new": the stored routine is loaded, then
			// every diagram item is flagged new so the save writes them again instead of updating
			// the source rows.
			if (typicalReglamentID > 0 && mode == ViewModelEditMode.Add)
			{
				//
				// Требуемые для корректной записи пересохранения действия элементов 
				// диаграммы.
				//
				foreach (IDiagramItem nextItem in reglament.Items)
					nextItem.New = true;

				this.EditMode = ViewModelEditMode.Add;
			}

			// For any Add, whether blank or copied, the object is marked new and its ID is reset
			// to 0, so saving creates a record and the source routine is left untouched.
			if (mode == ViewModelEditMode.Add)
			{
				this.TypicalReglament.New = true;
				this.TypicalReglament.ID = 0;
			}

			// Вопрос при удалении.
			if (typicalReglamentID > 0 && mode == ViewModelEditMode.Delete)
			{
				this.QuestionTitleOnOk = "Удалить типовой регламент?";
			}

			// Looked up once per editor; CanExecuteScheduleCommand reads HasRight from it, so it
			// must be set before the command is queried.
			m_SetScheduleOperation = RTypicalOperation.GetOperation(TypicalOperationSystemName.SetScheduleOnDiagNode);
		}

		/// <summary>Типовой регламент</summary>
		public QUARATOR.Business.TypeManager.Reglament.RTypicalReglamentNew TypicalReglament
		{
			get
			{
				return m_TypicalReglament;
			}
			private set
			{
				SetTypicalReglament(value);
			}
		}

		/// <summary>Команда настройки расписания типового регламента</summary>
		public ICommand SetScheduleCommand
		{
			get
			{
				// Created lazily and cached, so the view always binds to the same command
				// instance.
				if (m_SetScheduleCommand == null)
				{
					m_SetScheduleCommand = new RDelegateCommand(
					ExecuteScheduleCommand,
					CanExecuteScheduleCommand);
					m_SetScheduleCommand.Text = "Настроить расписание";
				}

				return m_SetScheduleCommand;
			}
		}

		/// <summary>Может ли быть выполнена команда SetScheduleCommand</summary>
		/// <param name="param">Параметр</param>
		/// <returns>Признак возможности выполнения команды</returns>
		private bool CanExecuteScheduleCommand(object param)
		{
			// Schedule setup is offered only when editing an existing routine and the user holds
			// the right for that operation.
			return this.IsEditObject && m_SetScheduleOperation.HasRight;
		}

		/// <summary>Обработка закрытия регламента. Очистка коллекции ошибок</summary>
		protected override void OnClose()
		{
			this.ErrorCollection.Clear();
			base.OnClose();
		}

		/// <summary>Метод, вызываемый при запросе на доступность команды <see cref="OkCommand"/></summary>
		/// <returns>Признак того, что команда <see cref="OkCommand"/> доступна</returns>
		protected override bool OnCanOkCommand()
		{
			// Delete and Add may always be confirmed, but Edit only once the routine reports
			// unsaved changes.
			return base.OnCanOkCommand() && (this.IsDeleteObject || this.IsNewObject ||
				this.IsEditObject && this.TypicalReglament.NeedToSave);
		}

		/// <summary>Выполнение команды настройки расписания для типового регламента</summary>
		/// <param name="param">Параметр команды</param>
		private void ExecuteScheduleCommand(object param)
		{
			// Checked again because Execute can be invoked directly, bypassing the binding's
			// CanExecute.
			if (CanExecuteScheduleCommand(param))
			{
				// The scheduler counter is raised before the operation starts, and the routine's
				// ID and TypeID are passed as decimals under the names "ObjectId" and
				// "ObjectType".
				TypicalReglament.ShedulersCount++;
				IOperationEngineHelper Helper = REnvironment.Current.OperationEngineHelper;
				RNamedNullableValueList Parameters = new RNamedNullableValueList();
				Parameters.Add(new RNamedNullableValue("ObjectId",
					new NumberWrapper(TypicalReglament.ID)));
				Parameters.Add(new RNamedNullableValue("ObjectType",
					new NumberWrapper((decimal)TypicalReglament.TypeID)));
				Helper.StartServiceBankOperation(this, m_SetScheduleOperation.ID, Parameters);
			}
		}

		/// <summary>Сохранение типового регламента</summary>
		/// <param name="provider">Поставщик сохранения</param>
		/// <param name="commandParam">Параметр команды сохранения. Не используется.</param>
		protected override void VirtOnSave(IRSaveProvider provider, object commandParam)
		{
			// Delete takes priority; a view-only object is neither deleted nor saved.
			if (IsDeleteObject)
			{
				TypicalReglament.Delete(provider);
			}
			else if (!IsViewObject)
			{
				TypicalReglament.Save(provider);
			}
		}

		/// <summary>Установка нового типового регламента</summary>
		private void SetTypicalReglament(RTypicalReglamentNew typicalReglament)
		{
			// Unsubscribing from the previous routine keeps a replaced object from raising events
			// into this view model.
			if (m_TypicalReglament != null)
			{
				m_TypicalReglament.PropertyChanged -= TypicalReglament_PropertyChanged;
			}

			m_TypicalReglament = typicalReglament;

			if (m_TypicalReglament != null)
			{
				m_TypicalReglament.PropertyChanged += TypicalReglament_PropertyChanged;
			}
		}

		/// <summary>Обработка изменения свойства PropertyChanged типового регламента</summary>
		private void TypicalReglament_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// Property names are forwarded unchanged, so bindings on this view model refresh when
			// the routine's matching property changes.
			base.RaisePropertyChanged(e.PropertyName);
		}

		/// <summary>Проверка готовности объекта перед сохранением</summary>
		protected override void OnValidate()
		{
			base.OnValidate();
		}

		/// <summary>Идентификатор типового регламента</summary>
		public long ID
		{
			get
			{
				// The routine's ID is narrowed to long; it is 0 while an object being added is
				// unsaved.
				return (long)TypicalReglament.ID;
			}
		}

		/// <summary>типовая операция</summary>
		public ITypicalOperation TypicalOperation
		{
			get
			{
				return TypicalReglament.TypicalOperation;
			}
			set
			{
				TypicalReglament.TypicalOperation = value;
			}
		}

		/// <summary>Параметры для селектора задачи</summary>
		public RNamedNullableValueListBase ObjectSelectorParameters
		{
			get
			{
				// A new list is built on every read, so the selector receives fresh parameters
				// filtered to tasks with the filter panel hidden.
				RNamedNullableValueList rnvl = new RNamedNullableValueList();
				rnvl.Add(new RNamedNullableValue("FLAGS",
					new NumberWrapper(Convert.ToDecimal(ClassificationOpFlags.Timetable))));
				rnvl.Add(new RNamedNullableValue("ПоказыватьФильтр", new NumberWrapper(Convert.ToDecimal(false))));
				return rnvl;
			}
		}

		/// <summary>Параметры типовой операции</summary>
		public List<RTypicalReglamentParameterValue> Parameters
		{
			get
			{
				return TypicalReglament.Parameters;
			}
		}

		/// <summary>Флаг Подтвердить запуск вручную</summary>
		public bool IsConfirmStart
		{
			get
			{
				return TypicalReglament.IsConfirmStart;
			}
			set
			{
				TypicalReglament.IsConfirmStart = value;
			}
		}

		/// <summary>Временная зона</summary>
		public string DBTimeZone
		{
			get
			{
				return RTypicalReglamentNew.DBTimeZone;
			}
		}

		/// <summary>Период повторения</summary>
		public int RepeatPeriod
		{
			get
			{
				return TypicalReglament.RepeatPeriod;
			}
			set
			{
				TypicalReglament.RepeatPeriod = value;
			}
		}
	}
}
