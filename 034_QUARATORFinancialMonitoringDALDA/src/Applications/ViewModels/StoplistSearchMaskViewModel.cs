using System.Collections.Generic;
using System.Text;
using QUARATOR.Core;
using System.Windows.Input;
using QUARATOR.Common;
using QUARATOR.FinancialMonitoring.DALDAVEL.Presentation.Converters;
using QUARATOR.FinancialMonitoring.DALDAVEL.Applications.Activities;
using QUARATOR.Activity.Core;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.FinancialMonitoring.DALDAVEL.Applications.ViewModels
{
	/// <summary>
	/// Base view model for one stop-list search mask; validates that a bit mask is set and reports
	/// errors through IDataErrorInfo for binding.
	/// </summary>
	public abstract class StoplistSearchMaskViewModel : ObservableObject, System.ComponentModel.IDataErrorInfo
	{
		#region Private Property

		QUARATOR.Activity.Core.IActivity m_StoplistSearchMaskEditActivity;
		QUARATOR.Activity.Core.IActivity StoplistSearchMaskEditActivity
		{
			get
			{
				// Reuses the cached activity only while it is in the Runnig state; otherwise a
				// fresh one is requested from the subclass.
				if (m_StoplistSearchMaskEditActivity == null || m_StoplistSearchMaskEditActivity.State != QUARATOR.Activity.Core.ActivityState.Started)
				{
					m_StoplistSearchMaskEditActivity = this.OnGetEditActivity();
					// A subclass returning null from OnGetEditActivity makes opening the editor
					// throw instead of failing later on a null call.
					if (m_StoplistSearchMaskEditActivity == null)
						throw new RGeneralException("Не определена Activity для редактирования маски поиска");
				}
				return m_StoplistSearchMaskEditActivity;
			}
		}
		/// <summary>
		/// Заполнение списка ошибок, ключ(Свойства) - значение(текст ошибки)
		/// </summary>
		private Dictionary<string, string> m_ErrorDictionary = new Dictionary<string, string>();

		#endregion

		public StoplistSearchMaskViewModel(QUARATOR.FinancialMonitoring.RStoplistSearchMask mask, RBaseEditablePhaseViewModel parentViewModel)
		{
			// Goes through the Mask setter so validation runs and bindings refresh before the
			// constructor ends; ParentViewModel is not yet set at that point.
			this.Mask = mask;
			ParentViewModel = parentViewModel;
		}

		/// <summary>
		/// Callback для получения activity для редактирования маски поиска
		/// </summary>
		/// <returns>Activity для редактирования маски поиска</returns>
		protected abstract QUARATOR.Activity.Core.IActivity OnGetEditActivity();

		private QUARATOR.FinancialMonitoring.RStoplistSearchMask m_Mask;

		/// <summary>
		/// Mask
		/// </summary>
		protected QUARATOR.FinancialMonitoring.RStoplistSearchMask Mask
		{
			get { return m_Mask; }
			set
			{
				m_Mask = value;

				// Validation runs before the change notifications so bound views read the updated
				// error state.
				this.CheckProperty();

				this.RaisePropertyChanged(() => this.MaskTextView);
				this.RaisePropertyChanged(() => this.MaskPriority);
			}
		}

		/// <summary>
		/// тип объекта назначения маски
		/// </summary>
		public QUARATOR.Core.RObjectStandardTypes DestinationObjectType
		{
			get
			{
				// Throws if the mask was passed in as null, like the other members that read Mask.
				return this.Mask.DestinationObjectType;
			}
		}

		#region priority

		/// <summary>
		/// приоритет маски
		/// </summary>
		public int MaskPriority
		{
			get { return this.Mask.Priority; }
			set
			{
				this.Mask.Priority = value;
				this.RaisePropertyChanged(() => this.MaskPriority);
			}
		}

		#endregion

		#region Text маски

		/// <summary>
		/// Битовая маска
		/// </summary>
		public decimal BitMask
		{
			get
			{
				return Mask.BitMask;
			}
			set
			{
				Mask.BitMask = value;
				// Validation comes before notification so a zero mask is flagged in the same
				// update.
				this.CheckProperty();
				this.RaisePropertyChanged(() => this.BitMask);
				this.RaisePropertyChanged(() => this.MaskTextView);
			}
		}

		/// <summary>
		/// Текстовое представление маски
		/// </summary>
		public string MaskTextView
		{
			get
			{
				// Computed from BitMask on every read, so any BitMask change must raise
				// MaskTextView too.
				return StoplistMaskHelper.GetMaskTextRepresentation(Mask.DestinationObjectType, Mask.BitMask);
			}
			set
			{
				// The assigned value is ignored; only validation and notification happen.
				this.CheckProperty();
			}
		}

		#endregion

		#region IsEnabled

		/// <summary>
		/// можно ли редактировать маску
		/// </summary>
		public bool IsEnabled
		{
			get { return ParentViewModel.IsCanEditObject; }
		}

		#endregion

		#region Заполнение маски

		/// <summary>
		/// Команда изменения mask
		/// </summary>
		ICommand m_ChangeMaskCommand;

		/// <summary>
		/// ViewModel объекта, который содержит в себе данные маски.
		/// Необходимо для определения режима работы со стоплистоном
		/// </summary>
		RBaseEditablePhaseViewModel ParentViewModel { get; set; }

		/// <summary>
		/// выполнение изменения маски
		/// </summary>
		private void ChangeMaskCommandExecute()
		{
			QUARATOR.Activity.Core.IActivityParameters parametrs = new ActivityParameters();

			//запускаем Activity редактирования маски
			this.StoplistSearchMaskEditActivity.Start(parametrs, (this.ParentViewModel.Activity as IVisualActivity), "Ожидание завершения редактирования параметров маски поиска");
		}

		/// <summary>
		/// Editing is always allowed by the command; IsEnabled is exposed separately for the view.
		/// </summary>
		private bool ChangeMaskCommandCanExecute()
		{
			return true;
		}

		/// <summary>
		/// Команда изменения mask
		/// </summary>
		public ICommand ChangeMaskCommand
		{
			get
			{
				if (m_ChangeMaskCommand == null)
					m_ChangeMaskCommand = new RDelegateCommand(() => this.ChangeMaskCommandExecute(), () => this.ChangeMaskCommandCanExecute());
				return m_ChangeMaskCommand;
			}
		}

		#endregion

		/// <summary>
		/// копирование данных из источника в свою маску. Для стоплиста необходимо копировать параметры маски.
		/// </summary>
		/// <param name="sourceMask">Источник</param>
		public void CopyMaskParameters(QUARATOR.FinancialMonitoring.RStoplistSearchMask sourceMask)
		{
			this.Mask.FuzzyMatchSameLanguageCoefficient = sourceMask.FuzzyMatchSameLanguageCoefficient;
			this.Mask.FuzzyMatchWithTransliterationCoefficient = sourceMask.FuzzyMatchWithTransliterationCoefficient;
			// BitMask is copied through the underlying mask, so CheckProperty is called by hand to
			// update errors.
			this.Mask.BitMask = sourceMask.BitMask;
			this.CheckProperty();
			// Only Mask is raised, not BitMask or MaskTextView.
			this.RaisePropertyChanged(() => this.Mask);
		}

		/// <summary>
		/// возвращает маску
		/// </summary>
		/// <returns></returns>
		public QUARATOR.FinancialMonitoring.RStoplistSearchMask GetMask()
		{
			return this.Mask;
		}

		#region Методы для работы со списком ошибок

		/// <summary>
		/// добавление ошибки. ключ(имя свойства) и значение(Text)
		/// </summary>
		/// <param name="sPropertyName"></param>
		/// <param name="sErrorText"></param>
		protected void AddError(string sPropertyName, string sErrorText)
		{
			// A duplicate key keeps the first text and raises no notification.
			if (!m_ErrorDictionary.ContainsKey(sPropertyName))
			{
				m_ErrorDictionary.Add(sPropertyName, sErrorText);
				this.RaisePropertyChanged(() => this.Error);
				this.RaisePropertyChanged(sPropertyName);
			}
		}

		/// <summary>
		/// удаление ошибки
		/// </summary>
		/// <param name="sPropertyName"></param>
		protected void RemoveError(string sPropertyName)
		{
			// Notifies even when no error existed for the property.
			m_ErrorDictionary.Remove(sPropertyName);
			this.RaisePropertyChanged(() => this.Error);
			this.RaisePropertyChanged(sPropertyName);
		}

		#endregion

		#region Проверка данных

		/// <summary>
		/// проверка
		/// </summary>
		protected virtual void CheckProperty()
		{
			// Zero means no mask chosen; both the raw value and its text view carry the error so
			// either bound control shows it.
			if (BitMask == 0)
			{
				this.AddError("BitMask", "Не задана маска");
				this.AddError("MaskTextView", "Не задана маска");
			}
			else
			{
				this.RemoveError("BitMask");
				this.RemoveError("MaskTextView");
			}
		}

		#endregion

		#region IDataErrorInfo Members

		/// <summary>
		/// Общая ошибка.
		/// </summary>
		public string Error
		{
			get
			{
                StringBuilder sbBuilder = new StringBuilder();
				// One "key=text" line per error; empty when there are no errors.
				foreach (string key in m_ErrorDictionary.Keys)
				{
                    sbBuilder.AppendLine(string.Format("{0}={1}", key, m_ErrorDictionary[key]));
				}
				return sbBuilder.ToString();
			}
		}

		/// <summary>
		/// Ошибка для конкретной проперти
		/// </summary>
		/// <param name="columnName"></param>
		/// <returns></returns>
		public string this[string columnName]
		{
			get
			{
				// Properties without an error give an empty string, which binding treats as valid.
				string sError = string.Empty;

				string sTempError;
				if (m_ErrorDictionary.TryGetValue(columnName, out sTempError))
				{
					sError = sTempError;
				}

				return sError;
			}
		}

		#endregion

	}
}
