/*
 * View model for creating, viewing or editing a legal unit, driven by the activity's working mode:
 * New builds a fresh object, any other mode loads an existing one, and Check or View make the view
 * read-only. Agreements are read once from a report and split into a used and an unused table. The
 * add and delete commands move rows between those tables, and saving turns the moves into link
 * saves or link deletes. Card ranges are edited through CurrentCardRange, whose constant prefix
 * and editable tail are derived from the owner's begin and end values and cached until the range
 * or its owner changes. VirtOnSave writes the unit, links, ranges, addresses and contacts through
 * one provider.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Windows.Input;
using QUARATOR.Collection;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Legal.Applications.Activities;
using QUARATOR.Business.Legal;
using QUARATOR.Business.BankTopology;
using QUARATOR.Business.Card;
using QUARATOR.Business.Agree.LegalAgree;
using QUARATOR.Business.Address;
using QUARATOR.BusinessFactory;
using QUARATOR.Controls;
using QUARATOR.ReportGeneration;
using QUARATOR.ViewModel.Core;
using QUARATOR.View.Core;
using QUARATOR.Business.TypeManager.Report;
using QUARATOR.Unity.Core;

namespace QUARATOR.Legal.Applications.ViewModels
{

	public class RLegalUnitViewModel : RBaseEditablePhaseViewModel
	{
		private readonly ViewModelEditMode _workMode;
		private readonly RLegalUnit _currentUnit;
		private readonly RLegalUnitActivity _objActivity;
		private CYDALIXCollection _nouseAgids;
		private RReportContext _reportContextNoUseAgids;
		private CYDALIXCollection _useAgids;
		private RReportContext _reportContextUseAgids;
		private RLegalUnitCardRangesList _cardRangesList;
		private RLegalUnitCardRange _currentCardRange;
		private bool _isMask;
		/// <summary>
		/// Cached length of the prefix shared by the owner's begin and end values; 0 means not
		/// computed yet or no shared prefix, so ConstRangeLen recomputes it.
		/// </summary>
		private int _constRangeLen;
		/// <summary>
		/// Length of the editable tail, written only together with _constRangeLen and read only
		/// through ChangeRangeLen.
		/// </summary>
		private int _changeRangeLen;
		private ICardDataRangeCollection _dataRangeCollection;
		private IMessageBoxService _messageBox;

		public RLegalUnitViewModel(QUARATOR.Activity.Core.IActivity activity) : base(activity)
		{
			_objActivity = (RLegalUnitActivity)activity;
			_workMode = _objActivity.WorkingMode;

			if (_workMode == ViewModelEditMode.New)
			{
				_currentUnit = BusinessFactory.RBusinessObjectFactory.Current.CreateObject(RObjectStandardTypes.LegalUnit) as RLegalUnit;

				if (_currentUnit != null)
				{
					_currentUnit.New = true;
					_currentUnit.Owner = new QUARATOR.Business.Legal.RLegal(_objActivity.UnitId, 99);
					// A new unit starts in the application state with ID 0 from its metadata.
					_currentUnit.State = _currentUnit.MetadataObject.ApplicationStates.FindByApplicationStateID(0);

					Title = "Регистрация нового Подразделения";
				}
			}
			else
			{
				_currentUnit = BusinessFactory.RBusinessObjectFactory.Current.GetObject(_objActivity.UnitId, typeof(RLegalUnit)) as RLegalUnit;

				if (_currentUnit != null)
				{
					_currentUnit.Load();

					// The creator is loaded only when it has a positive ID; if loading throws, a
					// placeholder user named <Unknown> with auto-loading turned off takes its
					// place, so the view still opens.
					if (_currentUnit.Creator.ID > 0)
					{
						try
						{
							_currentUnit.Creator.Load();
						}
						catch (Exception)
						{
							RUser unknownUser = new RUser();

							unknownUser.DisableAutoLoad = true;
							unknownUser.Name = "<Unknown>";

							_currentUnit.Creator = unknownUser;
						}
					}

					Title = _currentUnit.Name + " (" + _currentUnit.ID + ")";
				}
			}
		}

		public bool ReadOnly
		{
			get { return _workMode == ViewModelEditMode.Check || _workMode == ViewModelEditMode.View; }
		}

		public bool ButtonDeleteVisible
		{
			get
			{
				return _workMode == ViewModelEditMode.View;
			}
		}

		public RLegalUnit CurrentLegalUnit
		{
			get { return _currentUnit; }
		}

		public static IStandardCollection AccessTags
		{
			get { return RUserCollectionPull.GetUserCollection(RUserCollectionTypes.CONST_CARD_AC_TAG_COLLECTION); }
		}

		/// <summary>
		/// Fills the agreement report for the unit's owner (JPID) and the unit itself (CMPC), using
		/// the activity's report name or UnitAgreesList when that is null. It then puts each row
		/// into the used table when FLAG is 2 and into the unused table otherwise.
		/// </summary>
		private void Initagids()
		{
			CYDALIXCollection coll = new CYDALIXCollection(CydaLixReport.GetReport(_objActivity.AgreeReportName == null || _objActivity.AgreeReportName.IsNull ? "UnitAgreesList" : _objActivity.AgreeReportName.Value));
			coll.Parameters["JPID"].IsEnabled = true;
			coll.Parameters["JPID"].Value = CurrentLegalUnit.Owner.ID;
			coll.Parameters["CMPC"].IsEnabled = true;
			coll.Parameters["CMPC"].Value = CurrentLegalUnit.ID;
			coll.Fill();

			_useAgids = coll.Clone(false);
			_nouseAgids = coll.Clone(false);

			System.Data.DataTable dataTable = _useAgids.ResultTable;
			Object[] o = new Object[dataTable.Columns.Count];
			foreach (CYDALIXDataRowWrapper wp in coll)
			{
				// One buffer is reused for every row; DataRowCollection.Add copies the values into
				// a new row, so later copies don't change earlier rows.
				Array.Copy(wp.Row.ItemArray, o, o.Length);
				if (Convert.ToInt32(wp["FLAG"]) == 2)
					dataTable.Rows.Add(o);
				else
					_nouseAgids.ResultTable.Rows.Add(o);
			}
		}

		public CYDALIXCollection NoUseAgids
		{
			get
			{
				// Either list getter runs Initagids, which fills both lists, so reading one also
				// prepares the other.
				if (_nouseAgids == null)
					Initagids();
				return _nouseAgids;
			}
		}

		public CYDALIXDataRowWrapper CurrentNoUseAgid
		{
			get;
			set;
		}

		public RReportContext ReportContextNoUseAgids
		{
			// Built on first read and reused for the life of the view model.
			get { return _reportContextNoUseAgids ?? (_reportContextNoUseAgids = new RReportContext { SqlCollection = NoUseAgids, SelectedItem = CurrentNoUseAgid }); }
		}

		public CYDALIXCollection UseAgids
		{
			get
			{
				if (_useAgids == null)
					Initagids();
				return _useAgids;
			}
		}

		public CYDALIXDataRowWrapper CurrentUseAgid
		{
			get;
			set;
		}

		public RReportContext ReportContextUseAgids
		{
			get { return _reportContextUseAgids ?? (_reportContextUseAgids = new RReportContext { SqlCollection = UseAgids, SelectedItem = CurrentUseAgid }); }
		}

		public RLegalUnitCardRangesList CardRangesList
		{
			get { return _cardRangesList ?? (_cardRangesList = new RLegalUnitCardRangesList(CurrentLegalUnit)); }
		}

		public bool BadRange
		{
			// True while any range has no owner; this blocks adding another range until that one
			// is given an owner.
			get { return CardRangesList.Where(p => p.CardRangeOwner == null).Count() != 0; }
		}

		public RLegalUnitCardRange CurrentCardRange
		{
			get { return _currentCardRange; }
			set
			{
				// The handler is detached from the old range before switching, so edits to a range
				// that is no longer selected don't reach _cardRangeChanged.
				if (_currentCardRange != null)
					_currentCardRange.PropertyChanged -= _cardRangeChanged;
				_currentCardRange = value;
				if (_currentCardRange != null)
					_currentCardRange.PropertyChanged += _cardRangeChanged;
				// Clearing the cache makes ConstRangeLen recompute for the new range's owner.
				_constRangeLen = 0;
				if (_currentCardRange != null)
					IsMask = string.IsNullOrEmpty(_currentCardRange.MaxRange);
				_raise();
				RaisePropertyChanged(() => IsCurrentCardRange);
				RaisePropertyChanged(() => CurrentCardRange);
				RaisePropertyChanged(() => CardRangeNew);
			}
		}

		/// <summary>
		/// Notifies every property derived from the selected range's owner and bounds after the
		/// selection or the owner changes.
		/// </summary>
		void _raise()
		{
			RaisePropertyChanged(() => ConstRangeLen);
			RaisePropertyChanged(() => IsCardRangeOwner);
			RaisePropertyChanged(() => ChangeRangeLen);
			RaisePropertyChanged(() => RangeMask);
			RaisePropertyChanged(() => MaskMask);
			RaisePropertyChanged(() => ConstMinRange);
			RaisePropertyChanged(() => ConstMaxRange);
			RaisePropertyChanged(() => ChangeMinRange);
			RaisePropertyChanged(() => ChangeMaxRange);
		}

		/// <summary>
		/// Reacts only to owner changes of the selected range.
		/// </summary>
		private void _cardRangeChanged(object sender, PropertyChangedEventArgs e)
		{
			switch (e.PropertyName)
			{
				case "CardRangeOwner":
					if (IsCurrentCardRange)
					{
						// In mask mode the upper bound is cleared when the owner changes;
						// otherwise it is kept.
						CurrentCardRange.MaxRange = IsMask ? string.Empty : CurrentCardRange.MaxRange;

						// An owner may back only one range in the list: if another range already
						// uses an owner with the same ID, the user is warned and this range's
						// owner is reset to null.
						foreach (var ctNew in CardRangesList)
						{
							if (ctNew.CardRangeOwner != null
								&& CurrentCardRange.CardRangeOwner != null
								&& CurrentCardRange != ctNew
								&& CurrentCardRange.CardRangeOwner.ID == ctNew.CardRangeOwner.ID)
							{
								MessageBox.Show("Повторное использование диапазона " + ctNew.CardRangeOwner.Name, "Предупреждение", MessageBoxServiceButton.OK, MessageBoxServiceImage.Exclamation);
								CurrentCardRange.CardRangeOwner = null;
								break;
							}
						}
					}
					// The owner may have changed, so the cached prefix length is dropped before
					// notifying.
					_constRangeLen = 0;
					_raise();
					break;
			}
		}

		public bool IsMask
		{
			get { return _isMask; }
			set
			{
				// The field always changes, but bounds are adjusted and notifications raised only
				// when a range is selected. Turning mask mode off replaces each underscore in
				// MinRange with 0 (40012_ becomes 400120) and fills an empty MaxRange with the
				// owner's IssBINRangEnd; with no owner, MaxRange becomes empty.
				_isMask = value;
				if (IsCurrentCardRange)
				{
					if (value)
					{
						CurrentCardRange.MaxRange = string.Empty;
					}
					else
					{
						CurrentCardRange.MinRange = CurrentCardRange.MinRange.Replace('_', '0');
						CurrentCardRange.MaxRange = CurrentCardRange.CardRangeOwner == null ? string.Empty
													: CurrentCardRange.MaxRange == string.Empty ?
													CurrentCardRange.CardRangeOwner.IssBINRangEnd : CurrentCardRange.MaxRange;
					}

					RaisePropertyChanged(() => IsMask);
					RaisePropertyChanged(() => RangeMask);
					RaisePropertyChanged(() => MaskMask);
					RaisePropertyChanged(() => ChangeMaxRange);
					RaisePropertyChanged(() => ChangeMinRange);
				}
			}
		}

		public bool IsCurrentCardRange
		{
			get { return CurrentCardRange != null; }
		}

		public bool IsCardRangeOwner
		{
			get { return IsCurrentCardRange && CurrentCardRange.CardRangeOwner != null; }
		}

		/// <summary>
		/// Finds the longest prefix of IssBINRangBegin that IssBINRangEnd starts with, trying
		/// lengths from the end value's length down to 1. Example: begin 400000 and end 400999 give
		/// a = 6; lengths 6, 5 and 4 fail and 3 matches 400, so the constant part is 3 and the tail
		/// is 3. With no common first character both stay 0, and the search runs again on the next
		/// read.
		/// </summary>
		public int ConstRangeLen
		{
			get
			{
				if (_constRangeLen == 0 && IsCardRangeOwner)
				{
					int a = CurrentCardRange.CardRangeOwner.IssBINRangEnd.Length;
					for (int i = a; i > 0; i--)
					{
						if (CurrentCardRange.CardRangeOwner.IssBINRangEnd.StartsWith(CurrentCardRange.CardRangeOwner.IssBINRangBegin.Substring(0, i)))
						{
							_constRangeLen = i;
							_changeRangeLen = a - i;
							break;
						}
					}
				}
				return _constRangeLen;
			}
		}

		public int ChangeRangeLen
		{
			get
			{
				// _changeRangeLen is only meaningful once a prefix has been found, so 0 is
				// returned otherwise.
				if (ConstRangeLen != 0)
					return _changeRangeLen;
				return 0;
			}
		}

		public string RangeMask
		{
			get
			{
				// One N per editable position, e.g. NNN for a tail of 3; empty when nothing is
				// editable.
				if (ChangeRangeLen != 0)
					return new string('N', ChangeRangeLen);
				return string.Empty;
			}
		}

		public string MaskMask
		{
			// Regular expression for the tail: exactly ChangeRangeLen characters, each a digit or
			// X, e.g. ^[\dX]{3}$ for a tail of 3.
			get { return @"^[\dX]{" + ChangeRangeLen + "}$"; }
		}

		public string ConstMinRange
		{
			get
			{
				if (IsCardRangeOwner)
				{
					return CurrentCardRange.CardRangeOwner.IssBINRangBegin.Substring(0, ConstRangeLen);
				}
				return string.Empty;
			}
		}

		/// <summary>
		/// MinRange holds the whole value. The getter drops the constant prefix and the setter puts
		/// it back, so with prefix 400 an input of 12X stores 40012X.
		/// </summary>
		public string ChangeMinRange
		{
			get
			{
				string rtn = !IsCurrentCardRange || CurrentCardRange.MinRange == string.Empty ? string.Empty : CurrentCardRange.MinRange.Substring(ConstRangeLen);

				return rtn;
			}

			set
			{
				CurrentCardRange.MinRange = ConstMinRange + value;
			}
		}

		public string ConstMaxRange
		{
			get
			{
				if (IsCardRangeOwner)
				{
					return CurrentCardRange.CardRangeOwner.IssBINRangEnd.Substring(0, ConstRangeLen);
				}
				return string.Empty;
			}
		}

		/// <summary>
		/// Same split as ChangeMinRange, using the prefix of the owner's end value.
		/// </summary>
		public string ChangeMaxRange
		{
			get
			{
				if (IsCurrentCardRange && CurrentCardRange.MaxRange != string.Empty)
					return CurrentCardRange.MaxRange.Substring(ConstRangeLen);
				return string.Empty;
			}

			set
			{
				CurrentCardRange.MaxRange = ConstMaxRange + value;
			}
		}

		public ICardDataRangeCollection AllRangeCollection
		{
			get
			{
				// Taken once from the card manager in the current environment's preferences and
				// cached.
				if (_dataRangeCollection == null)
				{
					ICardManager manager = REnvironment.Current.SystemPreferences.CardManager;
					_dataRangeCollection = manager.AllCardRanges;
				}
				return _dataRangeCollection;
			}
		}

		public bool CardRangeNew
		{
			// True only for an unsaved range in an editable view.
			get { return !ReadOnly && IsCurrentCardRange && CurrentCardRange.New; }
		}

		public ObservableCollection<Object> CardRangeGridToolBarItems
		{
			get
			{
				// A new collection and new command objects are built on each read.
				ObservableCollection<Object> items = new ObservableCollection<Object>
							{
								new RViewModelMenuItem
									{
										Header = "Добавить",
										Icon = Images.Plus16X16BitmapImage,
										ToolTip = "Добавить",
										ItemCommand = AddCardRangeCommand
									},
								new RViewModelMenuItem
									{
										Header = "Удалить",
										Icon = Images.Delete16X16BitmapImage,
										ToolTip = "Удалить",
										ItemCommand = DeleteCardRangeCommand
									}
							};
				return items;
			}
		}

		public ICommand AddCardRangeCommand
		{
			get { return new RDelegateCommand(AddNewCardRange, AddCardRangeCommandCanExecute); }
		}

		private void AddNewCardRange()
		{
			// The new range is added and then selected, which hooks its change handler through the
			// CurrentCardRange setter.
			var newItem = new RLegalUnitCardRange(CurrentLegalUnit) { New = true };
			CardRangesList.Add(newItem);
			CurrentCardRange = CardRangesList.Last();
			RaisePropertyChanged(() => CardRangesList);
			RaisePropertyChanged(() => CurrentCardRange);
		}

		private bool AddCardRangeCommandCanExecute()
		{
			return !ReadOnly && !BadRange;
		}

		public ICommand DeleteCardRangeCommand
		{
			get { return new RDelegateCommand(DeleteCardRange, DeleteCardRangeCommandCanExecute); }
		}

		private void DeleteCardRange()
		{
			// Ranges never saved are removed outright; saved ones have their Deleted flag toggled,
			// so running the command again restores them.
			if (CurrentCardRange.New)
				CardRangesList.Remove(CurrentCardRange);
			else
				CurrentCardRange.Deleted = !CurrentCardRange.Deleted;
			RaisePropertyChanged(() => CardRangesList);
		}

		private bool DeleteCardRangeCommandCanExecute()
		{
			return IsCurrentCardRange;
		}

		protected IMessageBoxService MessageBox
		{
			get { return _messageBox ?? (_messageBox = ServiceLocator.Instance.Resolve<IMessageBoxService>()); }
		}

		public ICommand DeleteCommand
		{
			get { return new RDelegateCommand(DeleteAgree, CanDeleteAgree); }
		}

		/// <summary>
		/// Moves the selected used agreement to the unused table by copying its values into a new
		/// row there and removing the original; if its FLAG is 2, SaveLink later turns the move
		/// into a link delete.
		/// </summary>
		private void DeleteAgree()
		{
			if (CurrentUseAgid != null)
			{
				System.Data.DataTable dataTable = _nouseAgids.ResultTable;
				Object[] o = new Object[dataTable.Columns.Count];
				Array.Copy(CurrentUseAgid.Row.ItemArray, o, o.Length);
				dataTable.Rows.Add(o);
				_useAgids.ResultTable.Rows.Remove(CurrentUseAgid.Row);

				RaisePropertyChanged(() => UseAgids);
				RaisePropertyChanged(() => NoUseAgids);
			}
		}

		private bool CanDeleteAgree()
		{
			return CurrentUseAgid != null && !ReadOnly;
		}

		public ICommand AddCommand
		{
			get { return new RDelegateCommand(AddAgree, CanAddAgree); }
		}

		/// <summary>
		/// Mirror of DeleteAgree: the selected unused row is copied into the used table and removed
		/// from the unused one.
		/// </summary>
		private void AddAgree()
		{
			if (CurrentNoUseAgid != null)
			{
				System.Data.DataTable dataTable = _useAgids.ResultTable;
				Object[] o = new Object[dataTable.Columns.Count];
				Array.Copy(CurrentNoUseAgid.Row.ItemArray, o, o.Length);
				dataTable.Rows.Add(o);
				_nouseAgids.ResultTable.Rows.Remove(CurrentNoUseAgid.Row);

				RaisePropertyChanged(() => UseAgids);
				RaisePropertyChanged(() => NoUseAgids);
			}
		}

		private bool CanAddAgree()
		{
			return CurrentNoUseAgid != null && !ReadOnly;
		}

		public ICommand DeleteUnitCommand
		{
			get { return new RDelegateCommand(DeleteUnit, CanDeleteUnit); }
		}

		private void DeleteUnit()
		{
			// The unit is deleted in its own transaction. The activity ends only after a commit;
			// on any exception the work is rolled back, the errors are shown and the view stays
			// open.
			using (IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider())
			{
				lock (provider)
				{
					provider.BeginTransaction(ScriptState);
					try
					{
						_currentUnit.Delete(provider);
						provider.Commit();
						_objActivity.Terminate();
					}
					catch (Exception ex)
					{
						provider.Rollback();
						ShowErrors(ex);
					}
				}
			}
		}

		private bool CanDeleteUnit()
		{
			return _workMode == ViewModelEditMode.View;
		}

		/// <summary>
		/// Compares where each row now sits with its FLAG from the report: a FLAG 0 row now in the
		/// used table gets a new link saved, and a FLAG 2 row now in the unused table gets its link
		/// deleted. Rows still where Initagids put them cause no write.
		/// </summary>
		private void SaveLink(IRSaveProvider provider)
		{
			foreach (CYDALIXDataRowWrapper wp in _useAgids)
			{
				if (Convert.ToInt32(wp["FLAG"]) == 0)
				{
					var link = new RAgreeLegalUnitLink(Convert.ToDecimal(wp["AGID"]), _currentUnit.ID);
					link.Save(provider);
				}
			}

			foreach (CYDALIXDataRowWrapper wp in _nouseAgids)
			{
				if (Convert.ToInt32(wp["FLAG"]) == 2)
				{
					var link = new RAgreeLegalUnitLink(Convert.ToDecimal(wp["AGID"]), _currentUnit.ID)
					{
						New = false,
						DisableAutoLoad = true
					};
					link.Delete(provider);
				}
			}
		}

		protected override void VirtOnSave(IRSaveProvider provider, object commandParam)
		{
			// Nothing is written in read-only modes; the unit is saved before its links, card
			// ranges, addresses and contacts.
			if (!ReadOnly)
			{
				_currentUnit.Save(provider);
				SaveLink(provider);
				CardRangesList.Save(provider);

				// Save addresses
				if (_currentUnit.Addresses.Count > 0)
				{
					// Address and contact failures are added to ErrorCollection instead of being
					// thrown, so the later steps still run.
					try
					{
						_currentUnit.Addresses.Save(provider);
					}
					catch (RGeneralException ex)
					{
						ErrorCollection.AddRange(ex.ErrorCollection);
					}
				}

				// Save contacts
				if (_currentUnit.Contacts.Count > 0)
				{
					try
					{
						_currentUnit.Contacts.Save(provider);
					}
					catch (RGeneralException ex)
					{
						ErrorCollection.AddRange(ex.ErrorCollection);
					}
				}
			}

			// The unit ID is handed back to the activity in every mode, read-only ones included.
			_objActivity.OutLegalUnitId = new NumberWrapper(_currentUnit.ID);
			base.VirtOnSave(provider, commandParam);
		}

		protected override bool OnCanOkCommand(object param)
		{
			return !ReadOnly;
		}

		protected override void OnInitialize()
		{
			// Set before base initialization runs.
			UseStandardUserConfirmFramework = true;

			try
			{
				base.OnInitialize();
			}
			catch (RGeneralException ex)
			{
				ShowErrors(ex.ErrorCollection);
				ErrorCollection.AddRange(ex.ErrorCollection);
				Activity.Terminate();
			}
		}

		protected override void OnOkCommand()
		{
			// The OK command only records a USER_CANCEL error; OnCanOkCommand keeps it disabled in
			// read-only modes.
			ErrorCollection.Add(new RError("USER_CANCEL"));
		}
	}
}
