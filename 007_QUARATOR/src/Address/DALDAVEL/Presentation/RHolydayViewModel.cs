/*
 * Edits a grid of holiday records and saves all changes in one transaction. Items loads on first
 * read. Removing a row that was already stored moves it to DeletedItems so it can be deleted at
 * save time, while a new unsaved row is simply dropped. OnOkCommand validates the list, asks
 * whether to apply the changes to calendars, runs the deletes and saves through one provider, and
 * then closes through the base class.
 */
using System;
using System.Collections.Generic;
using QUARATOR.ViewModel.Core;
using QUARATOR.Activity.Core;
using QUARATOR.Address.DALDAVEL.Presentation;
using QUARATOR.Common;
using QUARATOR.Controls;
using System.Windows.Input;
using QUARATOR.Core;
using QUARATOR.PresentationCore;
using QUARATOR.PresentationCore.ViewModels;
using System.Collections.ObjectModel;

namespace QUARATOR.Address.DALDAVEL.Presentation
{
	internal class RHolydayViewModel : QUARATOR.PresentationCore.ViewModels.ContextMenuViewModel
	{
		public RHolydayViewModel(IActivity activity)
			: base(activity)
		{

		}
		private RHolidaysCollection colHolydays;
		/// <summary>
		/// Created and loaded on first access only; every later read returns the same instance, so
		/// edits to the grid accumulate here until save.
		/// </summary>
		public RHolidaysCollection Items
		{
			get
			{
				if (colHolydays == null)
				{
					colHolydays = new RHolidaysCollection();
					colHolydays.Load();
				}
				return colHolydays;
			}
		}
		private RHolidaysCollection colDeleteHolydays;
		/// <summary>
		/// Collects stored rows removed from Items and keeps them until save so their Delete calls
		/// can run; it starts empty.
		/// </summary>
		public RHolidaysCollection DeletedItems
		{
			get
			{
				if (colDeleteHolydays == null)
				{
					colDeleteHolydays = new RHolidaysCollection();
					colDeleteHolydays.Clear();
				}
				return colDeleteHolydays;
			}
		}

		private RHoliday objCurrentGridItem = null;
		public RHoliday CurrentGridItem
		{
			get { return objCurrentGridItem; }
			set
			{
				objCurrentGridItem = value;
				RaisePropertyChanged(() => CurrentGridItem);
			}
		}

		/// <summary>
		/// Builds a fresh list on every read: a leading separator, then the add and delete buttons,
		/// each bound to its command below.
		/// </summary>
		public ObservableCollection<object> HolydaysGridToolBarItems
		{
			get
			{
				ObservableCollection<object> col = new ObservableCollection<object>();
				col.Add(RViewModelSeparator.Empty);
				var mi = new RViewModelMenuItem()
				{
					Icon = RResourceDictionary.GetImageSource("add16_3"),
					ToolTip = "Добавить",
					ItemCommand = AddElementCommand
				};
				col.Add(mi);
				mi = new RViewModelMenuItem()
				{
					Icon = RResourceDictionary.GetImageSource("Delete1"),
					ToolTip = "Удалить",
					ItemCommand = DeleteElementCommand
				};
				col.Add(mi);

				return col;
			}
		}

		public ICommand AddElementCommand
		{
			get
			{
				return new RDelegateCommand(() => { addNewElement(); }, () => AddElementCommandCanExecute());
			}
		}

		public ICommand DeleteElementCommand
		{
			get
			{
				// The can-execute check ignores its parameter and is false while no grid row is
				// selected.
				return new RDelegateCommand((curItem) => { deleteElement(curItem); }, (curItem) => DeleteElementCommandCanExecute());
			}
		}

		public ICommand СloseFormCommand
		{
			get
			{
				return new RDelegateCommand(() =>
				{
					closeForm();
				});
			}
		}

		private void closeForm()
		{
			OnCloseCommand();
		}

		private void addNewElement()
		{
		
			RHoliday newitem = new RHoliday();
			// The New flag lets deleteElement drop this row outright instead of queuing a stored
			// delete.
			newitem.New = true;
			Items.Add(newitem);
		}

		private Boolean AddElementCommandCanExecute()
		{
			return true;
		}

		private Boolean DeleteElementCommandCanExecute()
		{
			return CurrentGridItem != null;
		}

		private
		void deleteElement(object curItem)
		{

			// Only rows not flagged New exist in storage, so only they are queued and flagged
			// Deleted; any selected row leaves Items.
			if (CurrentGridItem != null)
			{
				if (!CurrentGridItem.New)
				{
					DeletedItems.Add(CurrentGridItem);
					CurrentGridItem.Deleted = true;
				}
				Items.Remove(CurrentGridItem);
			}
		}


		public ICommand SaveCommand
		{
			get
			{
				return new RDelegateCommand(() => 
					{ OnOkCommand(); });
			}
		}


		protected override void OnOkCommand()
		{
			// With nothing edited and nothing deleted, it closes without validating or opening a
			// transaction.
			if (!Items.Changed && DeletedItems.Count == 0)
			{
				base.OnOkCommand();
				return;
			}
			if (!Items.CheckDayAndMonth())
			{
				System.Windows.MessageBox.Show("Некорректно проставлены даты");
				return;
			}
			if (!Items.CheckForNoDoubles())
			{
				System.Windows.MessageBox.Show("Список содержит дублирующиеся элементы");
				return;
			}

			// Answering No leaves ApplyToCalendars at whatever value both collections already
			// hold.
			if (System.Windows.MessageBox.Show("Распространить внесенные изменения в календари?",
				"Сохранение данных",	System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Question) 
				== System.Windows.MessageBoxResult.Yes)
			{
				DeletedItems.ApplyToCalendars = true;
				Items.ApplyToCalendars = true;
			}

			// Deletes run before saves inside a single transaction, which is committed after all
			// of them; the base close runs only after the provider is disposed.
			using (IRSaveProvider sp = REnvironment.Current.SaveProviderPool.GetProvider())
			{
				sp.BeginTransaction(this.ScriptState);
				if (DeletedItems.Count > 0)
				{
					foreach (RHoliday curHoly in DeletedItems)
					{
						curHoly.Delete(sp);
					}
				}

				// Save is called on every row in Items, changed or not; what each call writes
				// depends on RHoliday.
				foreach (RHoliday curHoly in Items)
				{
					curHoly.Save(sp);
				}

				sp.Commit();

			}

			base.OnOkCommand();

		}

		private void bl()
		{this.OnOkCommand();
		}

	}
}
