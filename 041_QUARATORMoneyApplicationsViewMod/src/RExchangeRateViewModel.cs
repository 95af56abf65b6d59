/*
 * Edits a single exchange rate record: its name, the currency pairs it lists and the departments
 * it applies to. The constructor reads the record id and the new, delete and save-as-copy flags
 * from the activity, and CurrentItem loads the record on first read. Currency pair rows are
 * RVisualExchCurrencyPair wrappers that write straight into the business objects. Removed pairs
 * and replaced department links are queued as Deleted objects. saveItem then writes the rate,
 * these deletions, the pair rows and the department links in one transaction on a single save
 * provider, and rolls everything back on any exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QUARATOR.Activity.Core;
using QUARATOR.ViewModel.Core;
using System.Windows.Input;
using QUARATOR.Core;
using QUARATOR.Business.Money;
using System.Collections.ObjectModel;
using QUARATOR.Business.BankTopology;
using System.Collections;
using QUARATOR.Common;
using QUARATOR.Collection;
using QUARATOR.BusinessFactory;
using System.Linq.Expressions;
using System.Windows;
using QUARATOR.Money.Applications.Activities;

namespace QUARATOR.Money.Applications.ViewModels
{
	public class RExchangeRateViewModel : RBaseEditablePhaseViewModel
	{
		/// <summary>
		/// Taken from the provider pool once in the constructor; deleteItem and saveItem both
		/// begin, commit and roll back their transactions on it.
		/// </summary>
		IRSaveProvider m_provider;

		bool m_DeleteMode, m_IsSaveAsCopyMode, m_NewMode;

		/// <summary>
		/// Id passed to the business object factory by CurrentItem; -1 when the activity carries no
		/// id.
		/// </summary>
		decimal m_itemId;

		RExchangeRate m_CurrentItem;
		RCurrencyPair m_CurrentPair;
		RVisualExchCurrencyPair m_CurrentVisualExchPair;
		/// <summary>
		/// Rate chosen as the source for addFromAnotherGroup.
		/// </summary>
		RExchangeRate m_ParentForPairsCurrenciesAddFrom;
		/// <summary>
		/// Rate chosen as the source for setDepartmentsLikeInGroup; the command that uses it is
		/// disabled while it is null.
		/// </summary>
		RExchangeRate m_ParentForDepartmentsGroupFrom;
		/// <summary>
		/// Full list of currency pairs, loaded once by the CurrencyPairsCollection getter.
		/// CurrentPair reads this field directly, so that getter must have run first.
		/// </summary>
		RAllCurrencyPairsCollection m_CurrencyPairsCollection;
		RVisualCurrencyPairsCollection m_CurrentItemVisualCurrencyPairsCollection;
		RExchangeRatesCollection m_OtherExchangeRates;

		RDepartmentCollection m_Departments;
		RVisualValidDepartmentsCollection m_VisualDepartments;

		/// <summary>
		/// Pending deletions: Deleted-marked pair and department objects that saveItem writes and
		/// clears after a commit. While either list is non-empty, CanSave returns true.
		/// </summary>
		ObservableCollection<RExchangeRateCurrencyPair> m_DeletePairCollection;
		ObservableCollection<RExchangeRateForDepartment> m_DeleteDepartmentsCollection;

		RVisualValidDepartment m_CurrentDepartment;

		#region constructor
		public RExchangeRateViewModel(IActivity activity)
			: base(activity)
		{
			m_DeletePairCollection = new ObservableCollection<RExchangeRateCurrencyPair>();
			m_DeleteDepartmentsCollection = new ObservableCollection<RExchangeRateForDepartment>();

			m_provider = REnvironment.Current.SaveProviderPool.GetProvider();
			RExchangeRateActivity act = (RExchangeRateActivity)Activity;

			// Each activity field is a wrapper whose Value is nullable. A missing wrapper and an
			// empty value both give -1.
			if (act.IdExchangeRate == null || !act.IdExchangeRate.Value.HasValue)
				m_itemId = -1;
			else
				m_itemId = act.IdExchangeRate.Value.Value;

			// A mode counts as on only when its value is above zero, so missing, zero and negative
			// values all leave it off.
			decimal deleteMode = (act.DeleteMode != null && act.DeleteMode.Value.HasValue) ? act.DeleteMode.Value.Value : -1;
			decimal newMode = (act.NewMode != null && act.NewMode.Value.HasValue) ? act.NewMode.Value.Value : -1;
			decimal saveAsCopyMode = (act.SaveAsCopyMode != null && act.SaveAsCopyMode.Value.HasValue) ? act.SaveAsCopyMode.Value.Value : -1;

			IsSaveAsCopyMode = saveAsCopyMode > 0;
			DeleteMode = deleteMode > 0;
			IsNewMode = newMode > 0;

			// The mode flags are set above, before the first CurrentItem read, because that getter
			// marks the loaded object New only when IsNewMode is already true. For an existing
			// record with id 42 the title gets ` - "Name" (42)` appended.
			Title = ScriptState.BankOperation.TypicalOperation.Name;
			if (!IsNewMode && !IsSaveAsCopyMode)
			{
				this.Title += " - \"" + CurrentItem.Name + "\"";
				this.Title += " (" + (long)(m_itemId) + ")";
			}

			ErrorCollection.Clear();
		}
		#endregion

		#region properties
		public string CurrentItemName
		{
			get
			{
				return CurrentItem.Name;
			}
			set
			{
				CurrentItem.Name = value;
				this.RaisePropertyChanged(() => CurrentItemName);
			}
		}

		public bool DeleteMode
		{
			get
			{
				return m_DeleteMode;
			}
			set
			{
				m_DeleteMode = value;
				this.RaisePropertyChanged("DeleteMode");
			}
		}

		public bool IsSaveAsCopyMode
		{
			get
			{
				return m_IsSaveAsCopyMode;
			}
			set
			{
				m_IsSaveAsCopyMode = value;
				this.RaisePropertyChanged("IsSaveAsCopyMode");
			}
		}

		public bool IsNewMode
		{
			get
			{
				return m_NewMode;
			}
			set
			{
				m_NewMode = value;
				this.RaisePropertyChanged("NewMode");
			}
		}

		public RExchangeRate CurrentItem
		{
			get
			{
				// Loads the record on first read. With id -1 in new mode the object is flagged
				// New.
				if (m_CurrentItem == null)
				{
					m_CurrentItem = RBusinessObjectFactory.Current.GetObject(m_itemId, typeof(RExchangeRate)) as RExchangeRate;

					if (IsNewMode)
						m_CurrentItem.New = true;
				}
				return m_CurrentItem;
			}
			set
			{
				m_CurrentItem = value;
				RaisePropertyChanged("CurrentItem");
				RaisePropertyChanged("CurrentExchPair");
			}
		}

		public RVisualExchCurrencyPair CurrentVisualExchPair
		{
			get { return m_CurrentVisualExchPair; }
			// CurrentPair and CurrencyPairsCollection are both computed from the selected row, so
			// they are re-notified too.
			set
			{
				m_CurrentVisualExchPair = value;
				this.RaisePropertyChanged(() => CurrentVisualExchPair);
                this.RaisePropertyChanged(() => CurrentPair);
                this.RaisePropertyChanged(() => CurrencyPairsCollection);
			}
		}

		public RCurrencyPair CurrentPair
		{
			get
			{
				// Finds, in the cached full list, the pair whose base and second currency ids
				// match the selected row's pair. Returns null when no row is selected or the row
				// has no pair yet.
				return m_CurrencyPairsCollection.FirstOrDefault(cur => m_CurrentVisualExchPair != null && m_CurrentVisualExchPair.CurrencyPair != null && cur.IdSecondCurrency == m_CurrentVisualExchPair.CurrencyPair.SecondCurrency.ID && cur.IdBaseCurrency == m_CurrentVisualExchPair.CurrencyPair.BaseCurrency.ID);
			}
			set
			{
				// With no selected row the value is dropped and only the notification is raised.
				if (m_CurrentVisualExchPair != null)
				{
					CurrentVisualExchPair.CurrencyPair = value;//Для того, чтобы случилась отправка нотификации.
				}
				RaisePropertyChanged(() => CurrentPair);
			}
		}

		public RExchangeRatesCollection OtherExchangeRates
		{
			get
			{
				if (m_OtherExchangeRates == null)
				{
					// Loads all rates, then rebuilds the list without the record being edited, so
					// a rate can't be chosen as its own source. The result is cached for later
					// reads.
					m_OtherExchangeRates = new RExchangeRatesCollection();
					m_OtherExchangeRates.Load();

					IEnumerable<RExchangeRate> result = from cur in m_OtherExchangeRates
														where cur.ID != this.CurrentItem.ID
														select cur;

					RExchangeRatesCollection newExchRates = new RExchangeRatesCollection();
					foreach (var el in result)
						newExchRates.Add(el);

					m_OtherExchangeRates = newExchRates;
				}
				return m_OtherExchangeRates;
			}
		}

		public RExchangeRate ParentForDepartmentsGroupFrom
		{
			get { return m_ParentForDepartmentsGroupFrom; }
			set
			{
				m_ParentForDepartmentsGroupFrom = value;
				this.RaisePropertyChanged(() => ParentForDepartmentsGroupFrom);
			}
		}

		public RExchangeRate ParentForPairsCurrenciesAddFrom
		{
			get { return m_ParentForPairsCurrenciesAddFrom; }
			set
			{
				m_ParentForPairsCurrenciesAddFrom = value;
				this.RaisePropertyChanged(() => ParentForPairsCurrenciesAddFrom);
			}
		}

		public RAllCurrencyPairsCollection CurrencyPairsCollection
		{
			get
			{
				// The full list is loaded only once, but every read of this getter builds and
				// returns a new filtered and sorted collection.
				if (m_CurrencyPairsCollection == null)
				{
					m_CurrencyPairsCollection = new RAllCurrencyPairsCollection();
					m_CurrencyPairsCollection.Load();
				}

				IEnumerable<RCurrencyPair> result = null;
                RAllCurrencyPairsCollection newCurrPairsColl = new RAllCurrencyPairsCollection();

				// A row that already has a pair sees only that pair. Otherwise only pairs used by
				// no row of the current item are offered: if rows hold A/B and C/D, every pair
				// except those two remains.
				if (m_CurrentVisualExchPair != null && m_CurrentVisualExchPair.CurrencyPair != null)
				{
					result = from cur in m_CurrencyPairsCollection
                             where cur.IdBaseCurrency == this.CurrentPair.IdBaseCurrency && cur.IdSecondCurrency == this.CurrentPair.IdSecondCurrency
                             select cur;
                    if (result != null)
                    {
                        foreach (var el in result)
                            newCurrPairsColl.Add(el);
                    }
                        
				}
				else
				{
					bool isFound = false;
					foreach (var el in m_CurrencyPairsCollection)
					{
						isFound = false;
						// Reads the field, not the property, so
						// CurrentItemVisualCurrencyPairsCollection must have been read before this
						// branch runs.
						foreach (var currPair in m_CurrentItemVisualCurrencyPairsCollection)
						{
							if (currPair.CurrencyPair != null && currPair.CurrencyPair.IdSecondCurrency == el.IdSecondCurrency && currPair.CurrencyPair.IdBaseCurrency == el.IdBaseCurrency)
							{
								isFound = true;
								break;
							}
						}
						if(!isFound)
							newCurrPairsColl.Add(el);
					}
				}

				// Orders by the same "(short) name" text that the row wrappers display, second
				// currency first and then base currency.
				result = from pair in newCurrPairsColl
						 orderby "(" + pair.SecondCurrency.ShortName + ") " + pair.SecondCurrency.Name + " в (" + pair.BaseCurrency.ShortName + ") " + pair.BaseCurrency.Name
						 select pair;

                RAllCurrencyPairsCollection sortedPairs = new RAllCurrencyPairsCollection();
                foreach (var el in result)
                    sortedPairs.Add(el);

				return sortedPairs;
			}
			// The assigned value is ignored; assigning only makes bindings read the getter again.
			set
			{
				RaisePropertyChanged(() => CurrencyPairsCollection);
			}
		}

		public RVisualCurrencyPairsCollection CurrentItemVisualCurrencyPairsCollection
		{
			get
			{
				// Wraps the record's own pair collection once; rows are added and removed through
				// this wrapper from then on.
				if (m_CurrentItemVisualCurrencyPairsCollection == null)
					m_CurrentItemVisualCurrencyPairsCollection = new RVisualCurrencyPairsCollection(CurrentItem.CurrencyPairsCollection);

				return m_CurrentItemVisualCurrencyPairsCollection;
			}
			set
			{
				m_CurrentItemVisualCurrencyPairsCollection = value;
				this.RaisePropertyChanged(() => CurrentItemVisualCurrencyPairsCollection);
			}
		}

		public RVisualValidDepartmentsCollection VisualDepartments
		{
			get
			{
				// Built from the record, the full department list and the record's current
				// department links. setDepartmentsLikeInGroup replaces it with a collection built
				// from another rate's links.
				if (m_VisualDepartments == null)
					m_VisualDepartments = new RVisualValidDepartmentsCollection(CurrentItem, this.Departments, CurrentItem.Departments);

				return m_VisualDepartments;
			}
			set
			{
				m_VisualDepartments = value;
				this.RaisePropertyChanged(() => VisualDepartments);
			}
		}

		public RDepartmentCollection Departments
		{
			get
			{
				if (m_Departments == null)
				{
					m_Departments = new RDepartmentCollection();
					m_Departments.Load();
				}

				return m_Departments;
			}
		}

		public RVisualValidDepartment CurrentDepartment
		{
			get { return m_CurrentDepartment; }
			set
			{
				m_CurrentDepartment = value;
				this.RaisePropertyChanged(() => CurrentDepartment);
			}
		}

		public bool IsBaseExchangeRate
		{
			// A record whose ID is zero is treated as the base rate.
			get { return this.CurrentItem.ID == 0; }
		}
		#endregion

		#region commands
		#region Закрытие формы
		/// <summary>
		/// Every command getter builds a new RDelegateCommand on each read.
		/// </summary>
		public ICommand СloseFormCommand
		{
			get
			{
				return new RDelegateCommand(
					new Action(() =>
					{
						base.OnCloseCommand();
					}));
			}
		}
		#endregion

		#region DeleteCommand
		public ICommand DeleteCommand
		{
			get
			{
				return new RDelegateCommand(
					new Action<object>((curItem) =>
					{
						deleteItem(curItem);
					})
				);
			}
		}
		#endregion

		#region SaveCommand
		/// <summary>
		/// Runs OnOkCommand, which this class overrides to call saveItem; CanSave decides whether
		/// the command is enabled.
		/// </summary>
		public ICommand SaveCommand
		{
			get
			{
				return new RDelegateCommand(
					new Action<object>((obj) =>
					{
						OnOkCommand();
					}),
					(obj) =>
					{
						return CanSave(obj);
					}
				);
			}
		}
		#endregion

		#region AddElementCommand
		public ICommand AddElementCommand
		{
			get
			{
				return new RDelegateCommand(
					new Action<object>((curItem) =>
					{
						addNewElement(curItem);
					})
				);
			}
		}
		#endregion

		#region DeleteElementCommand
		public ICommand DeleteElementCommand
		{
			get
			{
				return new RDelegateCommand(
					new Action<object>((curItem) =>
					{
						deleteElement();
					}),
					(curItem) =>
					{
						return canDeleteElement(curItem);
					}
				);
			}
		}
		#endregion

		#region AddFromAnotherGroupCommand
		public ICommand AddFromAnotherGroupCommand
		{
			get
			{
				return new RDelegateCommand(
					new Action<object>((curItem) =>
					{
						addFromAnotherGroup();
					})
				);
			}
		}
		#endregion

		#region SetDepartmentsLikeInGroupCommand
		public ICommand SetDepartmentsLikeInGroupCommand
		{
			get
			{
				return new RDelegateCommand(
					new Action<object>((curItem) =>
					{
						setDepartmentsLikeInGroup();
					}),
					(curItem) =>
					{
						return canSetDepartmentsLikeInGroup(curItem);
					}
				);
			}
		}
		#endregion
		#endregion

		#region private methods
		private void closeForm()
		{
			base.OnCloseCommand();
		}

		/// <summary>
		/// Deletes the whole record in its own transaction. On success it calls base.OnOkCommand,
		/// not the override, so no save runs. On any exception it rolls back, shows the error and
		/// keeps the form open.
		/// </summary>
		private void deleteItem(object curItem)
		{
			m_provider.BeginTransaction(this.ScriptState);
			try
			{
				this.CurrentItem.Delete(m_provider);
				m_provider.Commit();
				base.OnOkCommand();
			}
			catch (Exception e)
			{
				m_provider.Rollback();
				this.ShowErrors(e);
			}
		}

		/// <summary>
		/// True when the record, any pair row that has a pair or any department link needs saving,
		/// or when deletions are pending. Rows with no pair chosen don't count.
		/// </summary>
		private bool CanSave(object obj)
		{
			bool needToSaveNestedElementsCurr = false;
			foreach (var el in CurrentItemVisualCurrencyPairsCollection)
			{
				if (el.CurrencyPair != null && el.ExchCurrencyPair.NeedToSave)
				{
					needToSaveNestedElementsCurr = true;
					break;
				}
			}

			bool needToSaveNestedElementsDep = false;
			foreach (var el in VisualDepartments)
			{
				if (el.ExchangeRateForDepartment != null && el.ExchangeRateForDepartment.NeedToSave)
				{
					needToSaveNestedElementsDep = true;
					break;
				}
			}

			return this.CurrentItem.NeedToSave || needToSaveNestedElementsCurr || needToSaveNestedElementsDep || this.m_DeletePairCollection.Count > 0 || this.m_DeleteDepartmentsCollection.Count > 0;
		}

		private void saveItem()
		{
			try
			{
				// Save-as-copy flags the record New with ID -1, so the Save below writes a new
				// record. The children below take m_CurrentItem.ID as read after that Save.
				if (IsSaveAsCopyMode)
				{
					CurrentItem.New = true;
					this.CurrentItem.ID = -1;
				}

				m_provider.BeginTransaction(this.ScriptState);
								
				// Only the rate itself is saved here; its pairs and department links are saved one
				// by one below, inside the same transaction.
				this.CurrentItem.IsSaveExchangeRateOnly = true;
				this.CurrentItem.Save(m_provider);

				// Order inside the transaction: rate, deleted pairs, current pair rows, deleted
				// department links, current department links. If any step throws, everything rolls
				// back and the pending lists and mode flags stay as they were, so the save can be
				// repeated.
				foreach (var el in this.m_DeletePairCollection)
				{
					// A deleted pair is written only when both currency ids are above zero, and
					// deleteElement queues only such pairs.
					if (el.IdBaseCurrency > 0 && el.IdSecondCurrency > 0)
						el.Save(m_provider);
				}

				foreach (RVisualExchCurrencyPair el in this.m_CurrentItemVisualCurrencyPairsCollection)
				{
                    // Rows with no pair or with a zero currency id are not written. Each written
                    // row is first pointed at the rate's ID.
                    if (el.CurrencyPair != null && el.CurrencyPair.IdSecondCurrency > 0 && el.CurrencyPair.IdBaseCurrency > 0)
                    {
                        el.ExchCurrencyPair.IdExchangeRate = this.m_CurrentItem.ID;
                        el.ExchCurrencyPair.Save(m_provider);
                    }
					
				}

				foreach (var el in this.m_DeleteDepartmentsCollection)
					el.Save(m_provider);

				// Reads the field directly, so VisualDepartments must have been built; CanSave,
				// which reads the property, does that.
				foreach (var el in this.m_VisualDepartments)
					if (el.ExchangeRateForDepartment != null)
					{
						el.ExchangeRateForDepartment.IdExchangeRate = this.m_CurrentItem.ID;
						el.ExchangeRateForDepartment.Save(m_provider);
					}
					
					

				m_provider.Commit();
				
				// Reset after the commit so a later save updates the same record instead of
				// copying it again.
				this.IsNewMode = false;
				this.IsSaveAsCopyMode = false;

				m_DeletePairCollection.Clear();
				m_DeleteDepartmentsCollection.Clear();
			}
			catch (Exception e)
			{
				m_provider.Rollback();
				this.ShowErrors(e);
			}
		}

		protected override void OnOkCommand()
		{
            saveItem();
		}

		protected override void OnCloseCommand()
		{
			closeForm();
		}

		private void addNewElement(object curItem)
		{
			// A new row starts with zero currency ids and is flagged New. saveItem skips it until
			// a pair is chosen. It is selected at once so the grid moves to it.
			RExchangeRateCurrencyPair pair = new RExchangeRateCurrencyPair(this.CurrentItem.ID, 0, 0);
			pair.New = true;
			RVisualExchCurrencyPair visPair = new RVisualExchCurrencyPair(pair);
			CurrentItemVisualCurrencyPairsCollection.Add(visPair);
			CurrentVisualExchPair = visPair;
		}

		private bool canDeleteElement(object curItem)
		{
			return CurrentVisualExchPair != null;
		}

		private void deleteElement()
		{
			if (m_CurrentVisualExchPair != null)
			{
				// Only a row whose currencies are both set gets a Deleted copy queued; a row still
				// at zero is just removed.
				if (m_CurrentVisualExchPair.ExchCurrencyPair.IdBaseCurrency > 0 && m_CurrentVisualExchPair.ExchCurrencyPair.IdSecondCurrency > 0)
				{
					RExchangeRateCurrencyPair pair = new RExchangeRateCurrencyPair(m_CurrentVisualExchPair.ExchCurrencyPair.IdExchangeRate, m_CurrentVisualExchPair.ExchCurrencyPair.IdBaseCurrency, m_CurrentVisualExchPair.ExchCurrencyPair.IdSecondCurrency);
					pair.Deleted = true;

					m_DeletePairCollection.Add(pair);
				}

				int index = m_CurrentItemVisualCurrencyPairsCollection.IndexOf(CurrentVisualExchPair);
				m_CurrentItemVisualCurrencyPairsCollection.Remove(m_CurrentVisualExchPair);

				// Selection moves to the row before the removed one: removing index 3 selects the
				// row now at index 2. Removing row 0 leaves the selection unchanged here.
				if (index > 0)
					CurrentVisualExchPair = m_CurrentItemVisualCurrencyPairsCollection[index - 1];
			}
		}

		private void addFromAnotherGroup()
		{
			// Copies each pair of the source rate whose base and second currency ids aren't
			// already in a row. Each copy is a new pair owned by the current record, carrying the
			// source's formulas, count and currencies. Pairs already present are skipped, so
			// running the command twice adds nothing the second time.
			if (this.ParentForPairsCurrenciesAddFrom != null)
			{
				bool isFound = false;
				RExchangeRateCurrencyPair currPair;
				foreach (RExchangeRateCurrencyPair el in this.ParentForPairsCurrenciesAddFrom.CurrencyPairsCollection)
				{
					isFound = false;
					foreach (RVisualExchCurrencyPair innerEl in this.CurrentItemVisualCurrencyPairsCollection)
					{
						if (innerEl.CurrencyPair != null && innerEl.CurrencyPair.IdBaseCurrency == el.CurrencyPair.IdBaseCurrency && innerEl.CurrencyPair.IdSecondCurrency == el.CurrencyPair.IdSecondCurrency)
						{
							isFound = true;
							break;
						}
					}

					if (!isFound)
					{
						currPair = new RExchangeRateCurrencyPair(this.CurrentItem.ID, el.IdBaseCurrency, el.IdSecondCurrency);
						currPair.New = true;

						currPair.BaseCurrency = el.BaseCurrency;
						currPair.CountOfIdSecondCurrency = el.CountOfIdSecondCurrency;
						currPair.CurrencyPair = el.CurrencyPair;
						currPair.FormulCurrRate = el.FormulCurrRate;
						currPair.FormulFromBaseCurrRate = el.FormulFromBaseCurrRate;
						currPair.FormulToBaseCurrRate = el.FormulToBaseCurrRate;
						currPair.IdBaseCurrency = el.IdBaseCurrency;
						currPair.IdSecondCurrency = el.IdSecondCurrency;
						currPair.SecondCurrency = el.SecondCurrency;

						CurrentItemVisualCurrencyPairsCollection.Add(new RVisualExchCurrencyPair(currPair));
					}
				}

				// Selects the last row, which is the last pair added, if any was added.
				if (CurrentItemVisualCurrencyPairsCollection.Count > 0)
				{
					CurrentVisualExchPair = CurrentItemVisualCurrencyPairsCollection[CurrentItemVisualCurrencyPairsCollection.Count - 1];
				}
			}
		}

		private bool canSetDepartmentsLikeInGroup(object obj)
		{
			return this.ParentForDepartmentsGroupFrom != null;
		}

		/// <summary>
		/// Marks each current department link Deleted and queues it for saveItem. The visual list
		/// is then rebuilt from the source rate's links, and saveItem stores those links under the
		/// current record's ID.
		/// </summary>
		private void setDepartmentsLikeInGroup()
		{
			foreach (var el in CurrentItem.Departments)
			{
				el.Deleted = true;
				m_DeleteDepartmentsCollection.Add(el);
			}

			VisualDepartments = new RVisualValidDepartmentsCollection(CurrentItem, this.Departments, this.ParentForDepartmentsGroupFrom.Departments);
		}
		#endregion
	}

	/// <summary>
	/// Wraps one rate currency pair for display. Edits go straight into the wrapped pair, which
	/// saveItem and CanSave reach through ExchCurrencyPair.
	/// </summary>
	public class RVisualExchCurrencyPair : ObservableObject
	{
		RExchangeRateCurrencyPair m_pair;

		public RVisualExchCurrencyPair(RExchangeRateCurrencyPair pair)
		{
			m_pair = pair;
		}

		public decimal CountOfIdSecondCurrency
		{
			get
			{
				return m_pair.CountOfIdSecondCurrency;
			}
			set
			{
				m_pair.CountOfIdSecondCurrency = value;
				this.RaisePropertyChanged(() => CountOfIdSecondCurrency);
			}
		}

		public CurrencyFactor FactorCountOfIdSecondCurrency
		{
			get
			{
				return m_pair.FactorCountOfIdSecondCurrency;
			}
			set
			{
				m_pair.FactorCountOfIdSecondCurrency = value;
				this.RaisePropertyChanged(() => FactorCountOfIdSecondCurrency);
			}
		}

		public string SecondCurrencyShortName
		{
			get
			{
				// Shows empty text until a pair is chosen for the row.
				if (m_pair.CurrencyPair == null)
					return string.Empty;
				return "(" + m_pair.SecondCurrency.ShortName + ") " + m_pair.SecondCurrency.Name;
			}
		}

		public string BaseCurrencyShortName
		{
			get
			{
				if (m_pair.CurrencyPair == null)
					return string.Empty;
				return "(" + m_pair.BaseCurrency.ShortName + ") " + m_pair.BaseCurrency.Name;
			}
		}

		public string FormulToBaseCurrRate
		{
			get
			{
				return m_pair.FormulToBaseCurrRate;
			}
			set
			{
				m_pair.FormulToBaseCurrRate = value;
				this.RaisePropertyChanged(() => FormulToBaseCurrRate);
			}
		}

		public string FormulCurrRate
		{
			get
			{
				return m_pair.FormulCurrRate;
			}
			set
			{
				m_pair.FormulCurrRate = value;
				this.RaisePropertyChanged(() => FormulCurrRate);
			}
		}

		public string FormulFromBaseCurrRate
		{
			get
			{
				return m_pair.FormulFromBaseCurrRate;
			}
			set
			{
				m_pair.FormulFromBaseCurrRate = value;
				this.RaisePropertyChanged(() => FormulFromBaseCurrRate);
			}
		}

		public RCurrencyPair CurrencyPair
		{
			get { return m_pair.CurrencyPair; }
			set
			{
				// Copies the chosen pair's currencies and factor into the row, replacing a factor
				// of 0 with CurrencyFactor.One. It then re-notifies the display names and the
				// factor, which depend on the pair. The value must not be null, because its
				// members are read.
				m_pair.CurrencyPair = value;
				m_pair.SecondCurrency = value.SecondCurrency;
				m_pair.BaseCurrency = value.BaseCurrency;
				m_pair.FactorCountOfIdSecondCurrency = value.FactorCountOfIdSecondCurrency == 0 ? CurrencyFactor.One : value.FactorCountOfIdSecondCurrency;
				this.RaisePropertyChanged(() => CurrencyPair);
				this.RaisePropertyChanged(() => BaseCurrencyShortName);
				this.RaisePropertyChanged(() => SecondCurrencyShortName);
				this.RaisePropertyChanged(() => FactorCountOfIdSecondCurrency);
			}
		}

		public RExchangeRateCurrencyPair ExchCurrencyPair
		{
			get
			{
				return m_pair;
			}
		}
	}
}
