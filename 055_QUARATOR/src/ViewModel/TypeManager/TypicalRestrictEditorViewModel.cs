using System.ComponentModel;
using QUARATOR.ViewModel.Core;
using QUARATOR.Activity.Core;
using QUARATOR.Common;
using QUARATOR.Business.Core;

namespace QUARATOR.ViewModel.TypeManager
{
	/// <summary>ViewModel редактирования/удаления типового ограничения</summary>
	public class TypicalRestrictEditorViewModel : RBaseEditablePhaseViewModel
	{
		/// <summary>Экземпляр типового ограничения</summary>
		private RTypicalRestrict m_TypicalRestrict;

		/// <summary>Конструктор ViewModel редактирования типового ограничения</summary>
		/// <param name="activity">Активность, которая запустила данного ViewModel</param>
		/// <param name="typicalRestrictID">Идентификатор типового ограничения</param>
		/// <param name="mode">Режим работы ViewModel (добавление, редактирование или удаление)</param>
		public TypicalRestrictEditorViewModel(IActivity activity, long typicalRestrictID, ViewModelEditMode mode)
			: base(activity)
		{
			this.ConfirmQuestionOnOk = true;
			this.UseStandardUserConfirmFramework = true;
			this.QuestionTitleOnOk = "Сохранить типовое ограничение?";
			// Only Edit loads the object read-write; Add and Delete load it read-only.
			ObjectUsingMode objMode = (mode == ViewModelEditMode.Edit ? ObjectUsingMode.ReadWrite : ObjectUsingMode.Read);
			this.TypicalRestrict = new RTypicalRestrict(typicalRestrictID, objMode);
			this.EditMode = mode;
			// Adding saves a new record, also when a stored restriction was opened as its source.
			if (mode == ViewModelEditMode.Add)
			{
				this.TypicalRestrict.New = true;
				this.TypicalRestrict.ID = 0;
			}
			if (typicalRestrictID > 0 && mode == ViewModelEditMode.Delete)
			{
				this.QuestionTitleOnOk = "Удалить типовое ограничение?";
			}
		}

		/// <summary>Типовое ограничение</summary>
		public RTypicalRestrict TypicalRestrict
		{
			get
			{
				return m_TypicalRestrict;
			}
			private set
			{
				if (m_TypicalRestrict != null)
				{
					m_TypicalRestrict.PropertyChanged -= TypicalRestrict_PropertyChanged;
				}
				m_TypicalRestrict = value;
				if (m_TypicalRestrict != null)
				{
					m_TypicalRestrict.PropertyChanged += TypicalRestrict_PropertyChanged;
				}
			}
		}

		/// <summary>Идентификатор типового ограничения</summary>
		public long ID
		{
			get
			{
				return (long)TypicalRestrict.ID;
			}
		}

		/// <summary>Обработка закрытия. Очистка коллекции ошибок</summary>
		protected override void OnClose()
		{
			this.ErrorCollection.Clear();
			base.OnClose();
		}

		/// <summary>Команда OK доступна для удаления и добавления, а для редактирования - после изменений</summary>
		protected override bool OnCanOkCommand()
		{
			return base.OnCanOkCommand() && (this.IsDeleteObject || this.IsNewObject ||
				this.IsEditObject && this.TypicalRestrict.NeedToSave);
		}

		/// <summary>Сохранение или удаление типового ограничения</summary>
		/// <param name="provider">Поставщик сохранения</param>
		/// <param name="commandParam">Параметр команды сохранения. Не используется.</param>
		protected override void VirtOnSave(IRSaveProvider provider, object commandParam)
		{
			if (IsDeleteObject)
			{
				TypicalRestrict.Delete(provider);
			}
			else if (!IsViewObject)
			{
				TypicalRestrict.Save(provider);
			}
		}

		/// <summary>Свойства ограничения передаются представлению под теми же именами</summary>
		private void TypicalRestrict_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			base.RaisePropertyChanged(e.PropertyName);
		}
	}
}
