/*
 * Backs a WPF editing screen for one firm record and the list of limits attached to it. The work
 * mode chosen before the firm is first read decides how the firm is obtained: built empty, loaded
 * by the activity's firm ID, loaded and cloned, or loaded with its status changed for blocking or
 * unblocking. The mode also drives the captions and read-only flags. Limit rows are added,
 * selected and removed through commands, and the selected limit decides which category list is
 * loaded. On OK the firm is saved through the provider before the base class finishes the save.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Threading;

using QUARATOR.ViewModel.Core;
using QUARATOR.Core;
using QUARATOR.Activity.Core;
using QUARATOR.Common;
using QUARATOR.Business.BankTopology;
using QUARATOR.Business.Money;
using QUARATOR.BankTopology.DALDAVEL.Applications.Activities;
using QUARATOR.Business.TypeManager;
using QUARATOR.Business.BankOperation;
using QUARATOR.Collection;
using QUARATOR.Business.Address;
using QUARATOR.Business.Core;
using QUARATOR.Business.Address.Services;


namespace QUARATOR.BankTopology.DALDAVEL.Applications.ViewModels
{
	/// <summary>
	/// Edit view model for a firm; everything it shows hangs off the lazily created Firm property.
	/// </summary>
	public class FirmViewModel : RBaseEditablePhaseViewModel
	{
		//--------------------------------------------------------------------------
		public FirmViewModel(IActivity activity)
			: base(activity)
		{
			// The window title comes from the typical operation's name, and OK asks the user to
			// confirm with the given question before saving.
			Title = ScriptState.BankOperation.TypicalOperation.Name;
			//
			ErrorCollection.Clear();
			//
			UseStandardUserConfirmFramework = true;
			ConfirmQuestionOnOk = true;
			QuestionTitleOnOk = "Сохранить изменения в записи по фирме?";


		}


		//--------------------------------------------------------------------------
		public bool IsDebugMode
		{
			// Exposes the environment's debug flag so the view can show extra content in debug
			// runs.
			get { return REnvironment.Current.IsDebug; }
		}
		//--------------------------------------------------------------------------
		public enum WorkModesFirm
		{
			/// <summary>
			/// The DisplayString attributes carry the user-facing text for each mode.
			/// </summary>
			[DisplayString("Просмотр")]
			Readed = 0,
			[DisplayString("Создание")]
			Created = 1,
			[DisplayString("Редактирование")]
			Edited = 2,
			[DisplayString("Блокировка")]
			Blocked = 3,
			[DisplayString("Разблокировка")]
			Unblocked = 4,
			[DisplayString("Создаие копированием")]
			CreateCopy = 5,
		}

		/// <summary>
		/// Setting the mode raises no change notification and does not reset a firm already loaded,
		/// so WorkMode must be set before Firm is first read.
		/// </summary>
		FirmViewModel.WorkModesFirm _workMode;
		public FirmViewModel.WorkModesFirm WorkMode
		{
			get { return _workMode; }
			set
			{
				_workMode = value;
			}
		}
		//--------------------------------------------------------------------------
		public string Caption
		{
			// Builds a mode prefix plus the firm's ID and quoted name. CreateCopy has no case in
			// the switch, so that mode shows only the ID and name part.
			get
			{
				StringBuilder sb = new StringBuilder();
				switch (WorkMode)
				{
					case FirmViewModel.WorkModesFirm.Created:
						sb.Append("Создание новой фирмы. ");
						break;

					case FirmViewModel.WorkModesFirm.Edited:
						sb.Append("Редактирование. ");
						break;

					case FirmViewModel.WorkModesFirm.Readed:
						sb.Append("Просмотр. "); 
						break;

					case FirmViewModel.WorkModesFirm.Blocked:
						sb.Append("Заблокировать. "); 
						break;

					case WorkModesFirm.Unblocked:
						sb.Append("Разблокировать. ");
						break;
				}
				// A firm being created has no meaningful ID or name yet, so only the prefix is
				// shown in Created mode.
				if (Firm != null && WorkMode != FirmViewModel.WorkModesFirm.Created)
				{
					sb.Append(string.Format("Фирма {0} - \"{1}\"", Firm.ID, Firm.Name));
				}

				return sb.ToString();
			}
		}
		//--------------------------------------------------------------------------
        public bool IsReadOnly
        {
            get
            {
                // Block and unblock are read-only for field editing; their only change is the
                // status that the Firm getter sets.
                return WorkMode == FirmViewModel.WorkModesFirm.Readed || WorkMode == FirmViewModel.WorkModesFirm.Blocked
                    || WorkMode == FirmViewModel.WorkModesFirm.Unblocked;
            }
        }
        //--------------------------------------------------------------------------
        public bool IsReadOnlyID
        {
            get
            {
                // Trace: a read-only mode gives true; an existing firm gives true; a new firm with
                // IsAutoID gives true, so the ID is assigned automatically; a new firm without
                // IsAutoID gives false and the user types the ID; a null firm gives false.
                if (!IsReadOnly)
                {
                    if (Firm == null || Firm.New == true)
                    {
                        return Firm != null && Firm.New == true && Firm.IsAutoID;
                    }
                }
                
                return true;
            }
        }
		//--------------------------------------------------------------------------
		public bool IsSaveEnable
		{
			// Blocked and Unblocked are read-only yet still saveable, since saving writes the
			// status the Firm getter changed.
			get { return WorkMode != FirmViewModel.WorkModesFirm.Readed; }
		}
		//--------------------------------------------------------------------------
		public string CaptionSave
		{
			get
			{
				// The OK button text follows the mode; Edited, Readed and CreateCopy keep the
				// default caption.
				string caption = "Сохранить";
				switch (WorkMode)
				{
					case FirmViewModel.WorkModesFirm.Blocked:
						caption = "Блокировать";
						break;

					case WorkModesFirm.Unblocked:
						caption = "Разблокировать";
						break;

					case FirmViewModel.WorkModesFirm.Created:
						caption = "Создать";
						break;
				}
				return caption;
			}
		}
		//--------------------------------------------------------------------------
		public bool IsVisibleSpecLimit
		{
			get
			{
				// The limit editor only appears when editing is allowed and some limit is
				// selected.
				return !IsReadOnly && SelLimit != null;
			}
		}
		//--------------------------------------------------------------------------
		RFirm _firm;
		public RFirm Firm
		{
			get
			{
				// The firm is built on first read according to WorkMode; a load failure ends the
				// activity and returns null.
				if (_firm == null)
				{
					if (WorkMode == FirmViewModel.WorkModesFirm.Created)
					{
						_firm = _InitNewFirm();
					}
					else
						if (WorkMode == FirmViewModel.WorkModesFirm.CreateCopy)
						{
							// CreateCopy loads the source firm, clones it and turns the clone into
							// a new record with status 0 and today's operation date as
							// registration date.
							RFirm firm = _LoadFirmFromSS();
							if (firm == null)
							{
								Activity.Terminate();
								return null;
							}
							_firm = firm.Clone() as RFirm;
							if (_firm == null)
							{
								Activity.Terminate();
							}
							_firm.New = true;
							_firm.StatusID = 0;
							_firm.RegDate = REnvironment.Current.OperDate;
						}
						else
						{
							_firm = _LoadFirmFromSS();
							if (_firm == null)
							{
								Activity.Terminate();
								return null;
							}

							// Blocked sets StatusID to 1 and Unblocked sets it to 0, each stamping
							// the change date with the operation date, so opening in these modes
							// already prepares the change that OK saves.
							if (WorkMode == WorkModesFirm.Blocked)
							{
								_firm.StatusID = 1;
								_firm.ChaDate = REnvironment.Current.OperDate;
							}
							if (WorkMode == WorkModesFirm.Unblocked)
							{
								_firm.StatusID = 0;
								_firm.ChaDate = REnvironment.Current.OperDate;
							}
						}

					// The handler keeps IsReadOnlyID in step when IsAutoID changes on the firm.
					if (_firm != null) _firm.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(_firm_PropertyChanged);
				}
				return _firm;
			}
			set
			{
				if (_firm != value)
				{
					// The handler is moved from the old firm to the new one so a replaced firm no
					// longer drives notifications.
					if (_firm != null) _firm.PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(_firm_PropertyChanged);

					_firm = value;

					if (_firm != null) _firm.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(_firm_PropertyChanged);

					// Caption and the limit list depend on the firm, so they are refreshed
					// together with it.
					RaisePropertyChanged(() => Firm);
					 RaisePropertyChanged(() => Caption);

					 RaisePropertyChanged(() => this.SpecLimitCollection);
				}
			}
		}

		//--------------------------------------------------------------------------
		void _firm_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			// Only IsAutoID affects this view model's own properties; other firm changes are
			// ignored here.
			switch (e.PropertyName)
			{
				case "IsAutoID":
					NotifyPropertyChanged(() => IsReadOnlyID);
					break;
			}
		}

		//--------------------------------------------------------------------------
		private RFirm _LoadFirmFromSS()
		{
			// Loads the firm whose ID is held by the owning FirmActivity. Any exception is caught,
			// reported in an error message box and turned into a null result, which the Firm
			// getter treats as a reason to terminate the activity.
			RFirm firm = null;
			try
			{
				firm = new RFirm();
				firm.ID = (Activity as FirmActivity).FirmID;
				firm.Load();
			}
			catch (Exception)
			{
				firm = null;
				// The message shows the primary object ID of the first operation document in the
				// script state.
				string msg = string.Format("Ошибка чтения Фирмы ИД = {0}", ScriptState.OperationDocuments[0].PrimaryObjectID);
				System.Windows.MessageBox.Show(msg, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Hand);
			}
			return firm;
		}

		//--------------------------------------------------------------------------
		private RFirm _InitNewFirm()
		{
			// A fresh firm is flagged New with status 0 and registered on the current operation
			// date, matching what CreateCopy sets on a clone.
			RFirm newfirm = new RFirm();
			newfirm.New = true;
			newfirm.StatusID = 0;
			newfirm.RegDate = REnvironment.Current.OperDate;
			return newfirm;
		}

		//--------------------------------------------------------------------------
        RSpecLimit _selLimit;
        //--------------------------------------------------------------------------
        public RSpecLimit SelLimit
        {
            get 
            {
                // When nothing is selected, the first entry of the firm's LimitCollection is
                // selected on read and subscribed to, so a pay system change on it refreshes the
                // category list.
                if (_selLimit == null && Firm != null && Firm.LimitCollection != null && Firm.LimitCollection.Count > 0)
                {
                    _selLimit = Firm.LimitCollection[0];
                    _selLimit.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(_selLimit_PropertyChanged);
                }
                return _selLimit; 
            }
            set
            {
                // The handler moves with the selection, and the category list and editor
                // visibility are refreshed because both depend on the selected limit.
                if (_selLimit != value)
                {
                    if (_selLimit != null) _selLimit.PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(_selLimit_PropertyChanged);

                    _selLimit = value;

                    if (_selLimit != null) _selLimit.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(_selLimit_PropertyChanged);

                    NotifyPropertyChanged(() => SelLimit);
                    NotifyPropertyChanged(() => CategoryCollection);
                    NotifyPropertyChanged(() => IsVisibleSpecLimit);
                }
            }
        }

		void _selLimit_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
            // A pay system change on the selected limit needs a new category list, since
            // CategoryCollection is keyed by pay system.
            RSpecLimit limit = sender as RSpecLimit;
            if (limit != null)
            {
                switch (e.PropertyName)
                {
                    case "PaySystem":
                        NotifyPropertyChanged(() => CategoryCollection);
                        break;
                }
            }
		}

		//--------------------------------------------------------------------------
		public IEnumerable<RSpecLimit> SpecLimitCollection
		{
			get
			{
				// Limits flagged Deleted stay in the firm's collection but are hidden here; the
				// query is re-evaluated on each enumeration.
				if (Firm != null && Firm.LimitCollection != null)
				{
                    return Firm.LimitCollection.Where(lmt => !lmt.Deleted);
				}
				return null;
			}
		}
        
        //--------------------------------------------------------------------------
        RPaySysCollection _paySysCollection;
        //--------------------------------------------------------------------------
        public List<string> PaySysCollection
        {
            // The full pay system list is loaded once and cached; every read then builds a new
            // list without pay systems already used by any entry of LimitCollection. Example:
            // loaded A, B, C with one limit on A gives B, C.
            get
            {
                // GetAll
                if (_paySysCollection == null)
                {
                    _paySysCollection = new RPaySysCollection();
                    _paySysCollection.Load();
                }
                // Exclude already selected
                if (Firm != null)
                {
                    List<string> lst = new List<string>();
                    foreach (string ps in _paySysCollection)
                    {
                        // Deleted-flagged limits are in LimitCollection too, so their pay systems
                        // are excluded as well.
                        if (Firm.LimitCollection.All(lmt => lmt.PaySystem != ps)) lst.Add(ps);
                    }
                    return lst;
                }
                return _paySysCollection.ToList();
            }
        }

		//--------------------------------------------------------------------------
		public RCurrencyCollection CurrencyList
		{
			get
			{
				// Offers the shared collection of serviced currencies.
				return RCurrencyCollection.CurrencyServicingCollection;
			}
		}
		//--------------------------------------------------------------------------
        RFirmCategoryCollection _categoryCollection;
        //--------------------------------------------------------------------------

        public RFirmCategoryCollection CategoryCollection
        {
            get
            {
                // The cached categories are reused while the selected limit keeps the same pay
                // system and reloaded when it changes. With no selection or an empty pay system
                // the cache is dropped and null is returned.
                if (SelLimit != null && !String.IsNullOrEmpty(SelLimit.PaySystem))
                {
                    if (_categoryCollection == null || _categoryCollection.PaySystem != SelLimit.PaySystem ) 
                    {
                        _categoryCollection = new RFirmCategoryCollection(SelLimit.PaySystem);
                        _categoryCollection.Load();
                    }
                }
                else
                {
                    _categoryCollection = null;
                }
                return _categoryCollection;
            }
        }
		//--------------------------------------------------------------------------
		protected override bool OnCanOkCommand()
		{
			// OK is enabled only when the base allows it and the firm reports unsaved changes.
			bool res = base.OnCanOkCommand();
			res = res && Firm != null && Firm.NeedToSave;
			return res;
		}

		//--------------------------------------------------------------------------
		protected override void VirtOnSave(IRSaveProvider provider, object okCommandParam)
		{
			// The firm is written into the provider before the base save runs, so its changes are
			// part of the same save.
			if (Firm != null) Firm.Save(provider);

			base.VirtOnSave(provider, okCommandParam);
		}

		//--------------------------------------------------------------------------
		protected override void OnClose()
		{
			// Errors are cleared on close so none carry over to the next time the screen opens.
			ErrorCollection.Clear();
			base.OnClose();
		}

		//--------------------------------------------------------------------------
		ICommand _ViewLegalCommand;
		//--------------------------------------------------------------------------
		public ICommand ViewLegalCommand
		{
			get
			{
				// The command is created once and reused.
				if (_ViewLegalCommand == null) _ViewLegalCommand = new RDelegateCommand(ViewLegalCommandExecute, ViewLegalCommandCanExecute);

				return _ViewLegalCommand;
			}
		}

		//--------------------------------------------------------------------------
		private bool ViewLegalCommandCanExecute()
		{
			// Viewing the legal entity needs a firm with a linked Legal object.
			return Firm != null && Firm.Legal != null;
		}

		//--------------------------------------------------------------------------
		private void ViewLegalCommandExecute()
		{
			// The legal entity's ID is passed to the started service operation under the name LID.
			RNamedNullableValueList arg = new RNamedNullableValueList();
			arg.Add(new RNamedNullableValue("LID", new NumberWrapper(Firm.Legal.ID)));

			// 1506 FindLEG_OPEN:Вкладка "Юрлицо" - просмотр
			OperationEngineHelper.StartServiceBankOperation(this, 1506, arg);

		}

		ITypicalOperation _getLegalTypicalOperation;
		public ITypicalOperation GetLegalTypicalOperation
		{
			get
			{
				// The operation is looked up again on every read and the field is overwritten each
				// time.
				_getLegalTypicalOperation = RTypicalOperation.GetOperation(TypicalOperationSystemName.SERV_T84); // 215
				return _getLegalTypicalOperation;
			}
		}

		//--------------------------------------------------------------------------
		RNamedNullableValueListBase _getLegalTypicalOperationParameters;
		public RNamedNullableValueListBase GetLegalTypicalOperationParameters
		{
			get
			{
				// A new parameter list with one fixed report parameter string is built on every
				// read.
				_getLegalTypicalOperationParameters = new RNamedNullableValueList();
				RNamedNullableValue outParam = new RNamedNullableValue("ПараметрыОтчета", new StringWrapper("JPAW=1;STAT=1"));

				_getLegalTypicalOperationParameters.Add(outParam);

				return _getLegalTypicalOperationParameters;
			}
		}


		//--------------------------------------------------------------------------
		ITypicalOperation _getAcquirerTypicalOperation;
		public ITypicalOperation GetAcquirerTypicalOperation
		{
			get
			{
				_getAcquirerTypicalOperation = RTypicalOperation.GetOperation(TypicalOperationSystemName.SERV_MEMBER); // 604
                return _getAcquirerTypicalOperation;
			}
		}

		//--------------------------------------------------------------------------
		RNamedNullableValueListBase _getAcquirerTypicalOperationParameters;
		public RNamedNullableValueListBase GetAcquirerTypicalOperationParameters
		{
			get
			{
				_getAcquirerTypicalOperationParameters = new RNamedNullableValueList();

                // The report parameter is ID=<acquirer ID>, for example ID=42, or an empty string
                // when no acquirer is linked.
                string paramValue = string.Empty;
                if (Firm != null && Firm.Acquirer != null)
				{
					paramValue = string.Format("ID={0}", Firm.Acquirer.ID);
				}
                
                RNamedNullableValue outParam = new RNamedNullableValue("ПараметрыОтчета", new StringWrapper(paramValue));
				_getAcquirerTypicalOperationParameters.Add(outParam);

				return _getAcquirerTypicalOperationParameters;
			}            
		}

        //--------------------------------------------------------------------------
        public ICommand TransliterateNameCommand
        {
            get
            {
                // A new command object is returned on every read.
                return new RDelegateCommand(TransliterateNameExecute, TransliterateNameCanExecute);
            }
        }
        //--------------------------------------------------------------------------
        private bool TransliterateNameCanExecute()
        {
            return Firm != null && !string.IsNullOrEmpty(Firm.Name);
        }

        //--------------------------------------------------------------------------
        private void TransliterateNameExecute()
        {
            // The Russian firm name is transliterated by the adapter and the result is written to
            // the English name.
            RGetTransliteratedTextAdapter adapter = new RGetTransliteratedTextAdapter();

            adapter.TextRus = Firm.Name;
            adapter.Execute();

            Firm.EngName = adapter.TextEng;
        }

        //--------------------------------------------------------------------------
        ICommand _addLimitRow;
        //--------------------------------------------------------------------------
        public ICommand AddLimitRow
        {
            get
            {
                // The command is created once and reused.
                if (_addLimitRow == null) _addLimitRow = new RDelegateCommand(() => AddLimitRowExecute(), () => AddLimitRowCanExecute());

                return _addLimitRow;
            }
        }

        //--------------------------------------------------------------------------
        private bool AddLimitRowCanExecute()
        {
            // At least one free pay system is required, which keeps the PaySysCollection[0] read
            // in AddLimitRowExecute in range.
            return this.Firm != null && this.PaySysCollection.Count > 0;
        }

        //--------------------------------------------------------------------------
        private object AddLimitRowExecute()
        {
            // The new row starts with the firm's ID and an empty pay system, so adding it excludes
            // no real pay system from PaySysCollection.
            RSpecLimit newSpecLimit = new RSpecLimit(Firm.ID, String.Empty);
            newSpecLimit.New = true;
            Firm.LimitCollection.Add(newSpecLimit);
            NotifyPropertyChanged(() => this.SpecLimitCollection);
            // The row is selected before its pay system is set, so that change reaches
            // _selLimit_PropertyChanged and refreshes the category list.
            SelLimit = newSpecLimit;

            SelLimit.PaySystem = PaySysCollection[0];

            return newSpecLimit;
        }

        //--------------------------------------------------------------------------
        ICommand _delLimitRow;
        //--------------------------------------------------------------------------
        public ICommand DelLimitRow
        {
            get
            {
                // The command is created once and reused.
                if (_delLimitRow == null) _delLimitRow = new RDelegateCommand(() => DelLimitRowExecute(), () => DelLimitRowCanExecute());

                return _delLimitRow;
            }
        }

        //--------------------------------------------------------------------------
        private bool DelLimitRowCanExecute()
        {
            // Deleting requires a visible row and a selection.
            bool res = this.SpecLimitCollection != null && this.SpecLimitCollection.Any() && SelLimit != null;
            return res;
        }

        //--------------------------------------------------------------------------
        private object DelLimitRowExecute()
        {
            // Chooses which row to select after the deletion. Trace with visible rows A, B, C:
            // deleting B selects C, deleting A selects B, deleting C selects B, so the following
            // row wins and the preceding one is used when the deleted row is last.
            RSpecLimit forDel = SelLimit;

            RSpecLimit prevCurrRow = null;
            RSpecLimit nextCurrRow = null;

            bool findEdit = false;

            foreach (RSpecLimit limit in SpecLimitCollection)
            {
                if (findEdit)
                {
                    nextCurrRow = limit;
                    break;
                }
                if (limit == forDel)
                {
                    findEdit = true;
                    if (prevCurrRow != null)
                    {
                        nextCurrRow = prevCurrRow;
                    }
                }
                else
                {
                    prevCurrRow = limit;
                }
            }

            // When no neighbour was found, the first other visible row is chosen; with no other
            // rows the selection becomes null.
            if (nextCurrRow == null && SpecLimitCollection != null && SpecLimitCollection.Any(lmt => lmt != forDel))
            {
                nextCurrRow = SpecLimitCollection.First(lmt => lmt != forDel);
            }

            // A row never saved is removed outright, while a stored row stays in the collection
            // flagged Deleted, which hides it from SpecLimitCollection.
            if (forDel.New)
            {
                Firm.LimitCollection.Remove(forDel);
            }
            else
            {
                forDel.Deleted = true;
            }

            // The list is refreshed before the selection moves so the view no longer shows the
            // removed row.
            NotifyPropertyChanged(() => this.SpecLimitCollection);
            SelLimit = nextCurrRow;

            return nextCurrRow;
        }
		//--------------------------------------------------------------------------
	}
}
