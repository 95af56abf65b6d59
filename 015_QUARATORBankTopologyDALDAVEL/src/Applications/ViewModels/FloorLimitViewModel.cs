/*
 * Provides a view model for viewing and editing FloorLimit groups of one payment system, chosen
 * through PaySys. GroupCollection loads the groups for the current PaySys on demand, and
 * GroupCollectionView exposes them with groups marked Deleted filtered out. The add and delete
 * commands change that collection and raise change notifications so bound views rebuild. OK is
 * enabled only when the loaded collection reports unsaved changes; saving writes the groups
 * through the supplied provider before the base save runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using QUARATOR.Common;
using QUARATOR.Activity.Core;
using QUARATOR.Business.Money;
using System.Windows.Input;
using QUARATOR.ViewModel.Core;
using QUARATOR.Business.BankTopology;
using System.ComponentModel;
using QUARATOR.Core;

namespace QUARATOR.BankTopology.DALDAVEL.Applications.ViewModels
{
	public class FloorLimitViewModel : RBaseEditablePhaseViewModel
	{
		public FloorLimitViewModel(IActivity activity)
			: base(activity)
		{
			// The window title comes from the current operation's name, and OK asks the user to
			// confirm before saving.
			Title = ScriptState.BankOperation.TypicalOperation.Name;
			ErrorCollection.Clear();
			UseStandardUserConfirmFramework = true;
			ConfirmQuestionOnOk = true;
			QuestionTitleOnOk = @"Сохранить изменения в Группах FloorLimit?";
		}

		public bool IsDebugMode { get { return REnvironment.Current.IsDebug; } }

		public enum WorkModesFLoorLimit
		{
			[DisplayString("Просмотр")]
			Readed,
			[DisplayString("Редактирование")]
			Edited
		}

		private WorkModesFLoorLimit _workMode;

		public WorkModesFLoorLimit WorkMode
		{
			get
			{
				return _workMode;
			}
			set
			{
				_workMode = value;
			}
		}

		/// <summary>
		/// Returns an empty string for any mode other than the two handled below.
		/// </summary>
		public string Caption
		{
			get
			{
				StringBuilder resultRow = new StringBuilder();
				switch (WorkMode)
				{
					case WorkModesFLoorLimit.Edited:
						resultRow.Append("Редактирование Групп FloorLimit. ");
						break;
					case WorkModesFLoorLimit.Readed:
						resultRow.Append("Просмотр Групп FloorLimit. ");
						break;
					default:
						break;
				}
				return resultRow.ToString();
			}
		}

        public bool IsReadOnly
        {
            get
            {
                return WorkMode == WorkModesFLoorLimit.Readed;
            }
        }

		private string _paySys = string.Empty;

		private RFloorLimitGroup _selectGroup;
		public RFloorLimitGroup SelectGroup
		{
			get
			{
				return _selectGroup;
			}
			set
			{
				if (_selectGroup != value)
				{
					_selectGroup = value;
					NotifyPropertyChanged(() => SelectGroup);
				}
			}
		}

		public string PaySys
		{
			get
			{
				return _paySys;
			}
			set
			{
				_paySys = value;
				NotifyPropertyChanged(() => PaySys);
			}
		}

		/// <summary>
		/// Cached collection for the PaySys it was loaded with; the getter replaces it whenever
		/// PaySys changes.
		/// </summary>
		RFloorLimitGroupCollection _groupCollection;
		public RFloorLimitGroupCollection GroupCollection
		{
			get
			{
				// Example: after PaySys goes from "A" to "B", the next read builds and loads a new
				// collection for "B", so the field no longer holds any unsaved edits made under
				// "A".
				if (string.IsNullOrEmpty(PaySys))
				{
					_groupCollection = null;
				}
				else if (_groupCollection == null || _groupCollection.PaySystem != PaySys)
				{
					_groupCollection = new RFloorLimitGroupCollection(PaySys);
					_groupCollection.Load();
				}

				return _groupCollection;
			}
		}



		Predicate<object> _oldFilter;
		public ICollectionView GroupCollectionView
		{
			get
			{
				// The view's existing filter is kept in _oldFilter before CustomFilter replaces
				// it.
				var res = GroupCollection.CreateView();
				_oldFilter = res.Filter;
				res.Filter = CustomFilter;
				return res;
			}
		}

		private bool CustomFilter(object o)
		{
			bool isOk = true;
			if (_oldFilter != null)
				isOk = _oldFilter(o);

			var row = o as RFloorLimitGroup;
			// Only non-null groups not flagged Deleted are shown, which hides existing groups
			// removed by DeleteGroupRow.
			isOk = row != null && !row.Deleted;
			return isOk;
		}


		public QUARATOR.Business.Money.RCurrencyCollection CurrencyList
		{
			get
			{
				return QUARATOR.Business.Money.RCurrencyCollection.CurrencyServicingCollection;
			}
		}

		protected override bool OnCanOkCommand()
		{
			var res = base.OnCanOkCommand();
			// Reads the field, not GroupCollection, so this check never triggers a load.
			res = res && _groupCollection != null && _groupCollection.NeedToSave;
			return res;
		}

		protected override void VirtOnSave(QUARATOR.Common.IRSaveProvider provider, object okCommandParam)
		{
			if (_groupCollection != null)
			{
				// Groups are saved with the same provider before the base save runs.
				_groupCollection.Save(provider);
			}
			base.VirtOnSave(provider, okCommandParam);
		}

		protected override void OnOkCommand()
		{
			ErrorCollection.Clear();
			base.OnOkCommand();
		}

		protected override void OnCloseCommand()
		{
			ErrorCollection.Clear();
			// Closing records a user cancel as the only error, after clearing earlier ones.
			ErrorCollection.Add(RError.USER_CANCEL);
			base.OnCloseCommand();
		}
		#region AddGroupRow
		ICommand m_AddGroupRow;
		public ICommand AddGroupRow
		{
			get
			{
				if (m_AddGroupRow == null)
					m_AddGroupRow = new RDelegateCommand(() => AddGroupRowExecute(),
														() => AddGroupRowCanExecute());
				return m_AddGroupRow;
			}
		}

		private bool AddGroupRowCanExecute()
		{
			var res = GroupCollection != null;

			return res;
		}

		private object AddGroupRowExecute()
		{
			// A new group starts with an empty name, the current PaySys and zero limits in the
			// resident currency; the New flag lets DeleteGroupRow drop it outright.
			var floorLimitGroup = new RFloorLimitGroup(string.Empty, PaySys);
            floorLimitGroup.New = true;
			floorLimitGroup.SystemLimit = new RSum(RCurrency.ResidentCurrency, 0);
			floorLimitGroup.StandartLimit = new RSum(RCurrency.ResidentCurrency, 0);
			_groupCollection.Add(floorLimitGroup);
            NotifyPropertyChanged(() => GroupCollection);
            // Raising this makes bindings re-read the view, which picks up the added row.
            NotifyPropertyChanged(() => GroupCollectionView);
			SelectGroup = floorLimitGroup;
			return floorLimitGroup;
		}
		#endregion AddGroupRow 
	
		#region DeleteGroupRow
		ICommand m_DeleteGroupRow;
		public ICommand DeleteGroupRow
		{
			get
			{
				if (m_DeleteGroupRow == null)
					m_DeleteGroupRow = new RDelegateCommand(() => DeleteGroupRowExecute(),
														() => DeleteGroupRowCanExecute());
				return m_DeleteGroupRow;
			}
		}

		private bool DeleteGroupRowCanExecute()
		{
			// Groups flagged IsUsed cannot be deleted.
			var res = GroupCollection != null && SelectGroup != null && !SelectGroup.IsUsed;
			
			return res;
		}

		private object DeleteGroupRowExecute()
		{
			SelectGroup.Deleted = true;
            // Only new groups are removed from the collection; existing ones stay in it with
            // Deleted set.
            if (SelectGroup.New)
            {
                _groupCollection.Remove(SelectGroup);
            }
			NotifyPropertyChanged(() => GroupCollection);
            NotifyPropertyChanged(() => GroupCollectionView);
			return null;
		} 
		#endregion DeleteGroupRow 
	}
}
