/*
 * Lets the user mark objects of one chosen type as audited or not. Choosing a type loads all its
 * objects with their current flag into PlacesCollection, and the filter properties narrow them
 * into FinalObjectsCollection for display. Both collections hold the same item instances, so flags
 * changed through the displayed items are what a save writes. Every filter setter reruns
 * filterObjectCollection, which rebuilds the displayed list and resets the mark-all toggle.
 * Setting AuditType clears the text filters, resets the state and reloads the places before
 * filtering again.
 */
using System;
using System.Activities;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using QUARATOR.Activity.Core;
using QUARATOR.Business.Core;
using QUARATOR.Business.TypeManager;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.PresentationCore;
using QUARATOR.PresentationCore.ViewModels;
using QUARATOR.ReportGeneration;
using QUARATOR.Utility;
using QUARATOR.BankTopology;
using QUARATOR.Interfaces;
using QUARATOR.TypeManager.DALDAVEL.Applications.Activities;
using System.Text.RegularExpressions;
using QUARATOR.Business.BankTopology;

namespace QUARATOR.TypeManager.DALDAVEL.Applications.ViewModels
{
	public class AuditablePlacesViewModel : ContextMenuViewModel
	{
		private RAuditablePlacesWithFlagCollection m_PlacesCollection;
		private decimal m_CurrentTypeID;
		private RAuditablePlaceWithFlag m_CurrentAuditablePlace;
		private string m_ObjectName;
		private RAuditablePlacesWithFlagCollection m_FinalObjectsCollection;
		private decimal m_AuditableFilterFlag;
		/// <summary>
		/// Эталонный признак для 'Отметить все как контролируемые'
		/// </summary>
		private bool m_EthalonAuditFlag = true;
		private IType m_CurrentType;
		private IState m_CurrentState;
		private bool m_IsSaveEnabled;
		private string m_ObjectShortName;
		private string m_ObjectID;

		public AuditablePlacesViewModel(IActivity activity)
			: base(activity)
		{
			AuditablePlacesActivity act = (AuditablePlacesActivity)Activity;
			this.Title = ScriptState.BankOperation.TypicalOperation.Name;
			ErrorCollection.Clear();
		}

		public RAuditablePlacesWithFlagCollection PlacesCollection
		{
			// Loaded on first read: the collection is created for the current type ID and loaded
			// only when that ID is positive. A load failure here propagates, whereas
			// reformPlacesCollection catches RGeneralException and shows it.
			get
			{
				if (this.m_PlacesCollection == null)
				{
					this.m_PlacesCollection = new RAuditablePlacesWithFlagCollection(CurrentTypeID);
					if (CurrentTypeID > 0)
					{
						this.m_PlacesCollection.Load();
					}
				}
				return this.m_PlacesCollection;
			}
			set
			{
				this.m_PlacesCollection = value;
				this.RaisePropertyChanged(() => this.PlacesCollection);
			}
		}

		public decimal CurrentTypeID
		{
			get
			{
				return this.m_CurrentTypeID;
			}
			set
			{
				// Only CurrentType is rebuilt for the new ID; PlacesCollection keeps the old
				// type's objects until reformPlacesCollection runs.
				this.m_CurrentTypeID = value;
				this.CurrentType = new RType(m_CurrentTypeID, false);
				this.RaisePropertyChanged(() => this.CurrentTypeID);
			}
		}

		public IType CurrentType
		{
			get
			{
				if (this.m_CurrentType == null)
				{
					this.m_CurrentType = new RType(this.CurrentTypeID, false);
				}
				return this.m_CurrentType;
			}
			set
			{
				this.m_CurrentType = value;
				this.RaisePropertyChanged(() => this.CurrentType);
				this.RaisePropertyChanged(() => this.CurrentStates);
			}
		}

		public ObservableCollection<IObject> CurrentStates
		{
			// Rebuilt on every read from the type's states, leaving out those named "Начальное"
			// and "Конечное" and sorting by name. RState.Empty is put at index 0, which the
			// AuditType setter selects as the reset value.
			get
			{
				IEnumerable<IState> innerStates = this.CurrentType.States.Where(cur => cur.Name != "Начальное" && cur.Name != "Конечное").OrderBy<IState, string>(cur => cur.Name);
				ObservableCollection<IObject> result = new ObservableCollection<IObject>();
				foreach (IObject state in innerStates)
				{
					result.Add(state);
				}
				IState emptyState = RState.Empty;
				result.Insert(0, emptyState);
				return result;
			}
		}

		public IState CurrentState
		{
			get { return this.m_CurrentState; }
			set
			{
				this.m_CurrentState = value;
				filterObjectCollection();
				this.RaisePropertyChanged(() => this.CurrentState);
			}
		}

		public RAuditablePlaceWithFlag CurrentAuditablePlace
		{
			get { return this.m_CurrentAuditablePlace; }
			set
			{
				this.m_CurrentAuditablePlace = value;
				this.RaisePropertyChanged(() => this.CurrentAuditablePlace);
			}
		}

		/// <summary>
		/// Тип выбираемых объектов для контроля
		/// </summary>
		public AuditablePlacesTypes AuditType
		{
			get { return (AuditablePlacesTypes)this.CurrentTypeID; }
			// The clears and the state reset each rerun the filter against whatever
			// PlacesCollection already holds. reformPlacesCollection then reloads for the new type
			// and filters again; it does nothing when the new ID is not positive.
			set
			{
				// Going through CurrentTypeID's setter rebuilds CurrentType, and with it
				// CurrentStates, before CurrentStates[0] is read below.
				this.CurrentTypeID = (int)value;
				this.ObjectName = string.Empty;
				this.ObjectID = string.Empty;
				this.ObjectShortName = string.Empty;
				this.CurrentState = (this.CurrentStates[0] as IState);
				this.reformPlacesCollection();
				this.RaisePropertyChanged(() => this.AuditType);
				this.RaisePropertyChanged(() => this.IsReportsFiltered);
				this.RaisePropertyChanged(() => this.IsNotReportsFiltered);
				this.RaisePropertyChanged(() => this.IsTypeSelected);
			}
		}

		/// <summary>
		/// Наименование объекта
		/// </summary>
		public string ObjectName
		{
			get { return this.m_ObjectName; }
			set 
			{
				this.m_ObjectName = value;
				filterObjectCollection();
				this.RaisePropertyChanged(() => this.ObjectName); 
			}
		}
		/// <summary>
		/// Краткое наименование объекта
		/// </summary>
		public string ObjectShortName
		{
			get { return this.m_ObjectShortName; }
			set 
			{
				this.m_ObjectShortName = value;
				filterObjectCollection();
				this.RaisePropertyChanged(() => this.ObjectShortName); 
			}
		}
		/// <summary>
		/// Идентификатор объекта
		/// </summary>
		public string ObjectID
		{
			get { return this.m_ObjectID; }
			set 
			{
				this.m_ObjectID = value;
				filterObjectCollection();
				this.RaisePropertyChanged(() => this.ObjectID); 
			}
		}
		/// <summary>
		/// Контролируемость объекта
		/// </summary>
		public decimal AuditableFilterFlag
		{
			get { return this.m_AuditableFilterFlag; }
			set 
			{ 
				this.m_AuditableFilterFlag = value;
				filterObjectCollection();
				this.RaisePropertyChanged(() => this.AuditableFilterFlag); 
			}
		}

		public AuditableChooseFlags AudFFlag
		{
			get { return (AuditableChooseFlags)this.AuditableFilterFlag; }
			set
			{
				this.AuditableFilterFlag = (int)value;
				this.RaisePropertyChanged(() => this.AudFFlag);
			}
		}

		/// <summary>
		/// Коллекция объектов, отображаемых на форме
		/// </summary>
		public RAuditablePlacesWithFlagCollection FinalObjectsCollection
		{
			get
			{
				// Until the first filter run this returns the PlacesCollection instance itself.
				if (this.m_FinalObjectsCollection == null)
				{
					this.m_FinalObjectsCollection = this.PlacesCollection;
				}
				return this.m_FinalObjectsCollection;
			}
			set
			{
				this.m_FinalObjectsCollection = value;
				this.RaisePropertyChanged(() => this.FinalObjectsCollection);
			}
		}

		public bool IsSaveEnabled
		{
			get { return this.m_IsSaveEnabled; }
			set 
			{
				this.m_IsSaveEnabled = value;
				this.RaisePropertyChanged(() => this.IsSaveEnabled);
			}
		}

		/// <summary>
		/// Фильтруются ли данные типа 'Документ-отчет'
		/// </summary>
		public bool IsReportsFiltered
		{
			get { return this.CurrentTypeID == 616; }
		}

		public bool IsNotReportsFiltered
		{
			get { return !IsReportsFiltered; }
		}

		public bool IsTypeSelected
		{
			get { return this.CurrentType != null && this.CurrentType.ID > 0; }
		}

		#region Команды
		public ICommand ReformPlacesCollectionCommand
		{
			get { return new RDelegateCommand(() => { this.reformPlacesCollection(); return; }); }
		}

		public ICommand SaveCommand
		{
			get { return new RDelegateCommand((obj) => { this.savePlacesCollection(); return; }, (obj) => { return this.canSaveObjectCollection(obj); }); }
		}
		public ICommand ChooseAllCommand
		{
			get { return new RDelegateCommand(() => { this.chooseAll(); return; }); }
		}
		public ICommand CancelCommand
		{
			get { return new RDelegateCommand(() => { this.closeForm(); return; }); }
		}
		#endregion

		#region Частные методы


		/// <summary>
		/// The pattern is lower-cased and split on '*'. Each piece must match as written, and the
		/// pieces must appear in order with only word characters or whitespace between them.
		/// Example: "ab*cd" matches "xab ecd". Other regex characters in the pattern are
		/// matched literally, and the match is not anchored.
		/// </summary>
		private bool checkTextOnContainsWithRegexp(string text, string regexp)
		{
			string[] strs = regexp.ToLower().Split(new char[]{'*'});
			for (int i = 0; i < strs.Count(); i++)
			{
				// Regex.Escape turns '+' into "\+", which becomes "([+])+", so one plus in the
				// pattern matches a run of them; for example, "a+b" becomes "(a([+])+b)+" and
				// matches "a++b".
				strs[i] = Regex.Escape(strs[i]).Replace("\\+", "([+])+");
				strs[i] = "(" + strs[i] + ")+";
			}
			// A pattern with no '*' gives one piece, so the check becomes a case-insensitive
			// substring search, since the text is lower-cased too.
			string res = "(" + String.Join("(\\w|\\s)*", strs) + ")+";
			return Regex.IsMatch(text.ToLower(), res);
		}
		/// <summary>
		/// Applies the auditable-flag filter first, then the name, short name, ID and state
		/// filters, each only when its value is set. The short name is ignored for TypicalPhase and
		/// the ID is matched as decimal text. The Where clauses read the filter properties lazily,
		/// when the result is copied below.
		/// </summary>
		private void filterObjectCollection()
		{
			IEnumerable<RAuditablePlaceWithFlag> filteredCollection = PlacesCollection.Where(matchesAuditableFilter);
			if (filteredCollection != null && filteredCollection.Count() > 0)
			{
				filteredCollection =
					filteredCollection.Where(cur => string.IsNullOrEmpty(this.ObjectName) || this.checkTextOnContainsWithRegexp(cur.Name, this.ObjectName));
			}
			if (filteredCollection != null && filteredCollection.Count() > 0)
			{
				filteredCollection =
					filteredCollection.Where(cur => this.AuditType == AuditablePlacesTypes.TypicalPhase || string.IsNullOrEmpty(this.ObjectShortName) || this.checkTextOnContainsWithRegexp(cur.ShortName, this.ObjectShortName));
			}
			if (filteredCollection != null && filteredCollection.Count() > 0)
			{
				filteredCollection =
					filteredCollection.Where(cur => string.IsNullOrEmpty(this.ObjectID) || this.checkTextOnContainsWithRegexp(cur.ID.ToString(), this.ObjectID));
			}
			if (filteredCollection != null && filteredCollection.Count() > 0)
			{
				// No state filter applies when CurrentState is null, has a null or empty name, or
				// is named "<Нет>"; otherwise the item's State must equal the name exactly.
				filteredCollection = 
					filteredCollection.Where(cur => this.CurrentState == null || this.CurrentState.Name == null || this.CurrentState.Name == string.Empty || this.CurrentState.Name == "<Нет>" || this.m_CurrentState.Name == cur.State);
			}
			// A new collection is assigned so that PropertyChanged fires, and its items are the
			// PlacesCollection instances themselves.
			this.FinalObjectsCollection = new RAuditablePlacesWithFlagCollection();
			foreach (RAuditablePlaceWithFlag cur in filteredCollection)
			{
				this.FinalObjectsCollection.Add(cur);
			}
			// With only auditable items shown (AudFFlag Yes), the first Choose all clears them;
			// with any other filter it marks them.
			this.m_EthalonAuditFlag = this.AudFFlag == AuditableChooseFlags.Yes ? false : true;
			if (this.FinalObjectsCollection.Count != 0)
			{
				this.CurrentAuditablePlace = this.FinalObjectsCollection[0];
			}
		}

		private void reformPlacesCollection()
		{
			// Only positive type IDs reload. The collection is replaced before Load, so after a
			// caught failure the form holds the new type's collection, not the old one.
			if (this.m_CurrentTypeID > 0)
			{
				this.PlacesCollection = new RAuditablePlacesWithFlagCollection(this.m_CurrentTypeID);
				try
				{
					PlacesCollection.Load();
				}
				catch (RGeneralException exc)
				{
					ShowErrors(exc.ErrorCollection);
				}
				// Self-assignment re-raises PropertyChanged once Load has filled the collection.
				this.PlacesCollection = this.PlacesCollection;
				this.filterObjectCollection();
				this.m_EthalonAuditFlag = true;
			}
		}

		/// <summary>
		/// Saves the whole PlacesCollection, not only the visible items, in one transaction.
		/// RGeneralException rolls back and shows its errors; any other exception rolls back and is
		/// rethrown. After the commit the view is refiltered, because changed flags can move items
		/// in or out of the auditable filter.
		/// </summary>
		private void savePlacesCollection()
		{
			IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider();
			try
			{
				provider.BeginTransaction(this.ScriptState);
				this.PlacesCollection.Save(provider);
				provider.Commit();
				this.IsSaveEnabled = false;
				this.filterObjectCollection();
			}
			catch (RGeneralException exc)
			{
				provider.Rollback();
				ShowErrors(exc.ErrorCollection);
			}
			catch (Exception)
			{
				provider.Rollback();
				throw;
			}
		}

		/// <summary>
		/// Once any loaded item reports Changed, IsSaveEnabled stays true until a successful save
		/// clears it; while it is already true, the items are not rescanned.
		/// </summary>
		private bool canSaveObjectCollection(object obj)
		{
			if (!this.IsSaveEnabled)
			{
				foreach (RAuditablePlaceWithFlag cur in this.PlacesCollection)
				{
					if (cur.Changed)
					{
						this.IsSaveEnabled = true;
						break;
					}
				}
			}
			return this.IsSaveEnabled;
		}

		/// <summary>
		/// Sets every visible item to the toggle value, so a later save writes them through
		/// PlacesCollection. The new collection refreshes the bindings, and flipping the toggle
		/// makes the next call reverse the marking.
		/// </summary>
		private void chooseAll()
		{
			RAuditablePlacesWithFlagCollection newCollection = new RAuditablePlacesWithFlagCollection();
			foreach (RAuditablePlaceWithFlag cur in this.FinalObjectsCollection)
			{
				cur.IsAuditable = this.m_EthalonAuditFlag;
				newCollection.Add(cur);
			}
			this.FinalObjectsCollection.Clear();
			this.FinalObjectsCollection = newCollection;
			this.m_EthalonAuditFlag = !this.m_EthalonAuditFlag;
		}

		protected void closeForm()
		{
			OnCloseCommand();
			this.ErrorCollection.Add(RError.USER_CANCEL);
		}

		private bool matchesAuditableFilter(RAuditablePlaceWithFlag cur)
		{
			// With AudFFlag Yes an item passes when it is auditable; with a flag value of 0 it
			// passes when it is not. An item failing this, or any item under another flag, passes
			// only when the flag is AuditableChooseFlags.None.
			if ((this.AudFFlag == AuditableChooseFlags.Yes || (int)this.AudFFlag == 0) && ((cur.IsAuditable ? 1 : 0) == (this.AudFFlag == AuditableChooseFlags.Yes ? 1 : 0)))
			{
				return true;
			}
			return this.AudFFlag == AuditableChooseFlags.None;
		}
		#endregion
	}
}
