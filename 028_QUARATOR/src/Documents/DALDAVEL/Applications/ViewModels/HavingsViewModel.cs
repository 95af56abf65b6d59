/*
 * Backs an edit form for one property record, which the constructor loads by the activity's ID;
 * the form edits the record, its pledges and its special attributes. Pledges are read through
 * PledgeCollection, a list rebuilt on every read from the record's object links that holds only
 * active, non-deleted pledges sorted by Priority. The add, delete, up and down commands change the
 * links or their Priority values and then raise PropertyChanged so bound views read the list
 * again. Priorities are kept as 1 to n in list order, and the move-down check relies on that.
 * Saving writes the record through the provider the base class supplies.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;

using QUARATOR.Activity;
using QUARATOR.Activity.Core;
using QUARATOR.Core;
using QUARATOR.Common;
using QUARATOR.Business;
using QUARATOR.Business.Activities;
using QUARATOR.Business.Address;
using QUARATOR.Business.Client;
using QUARATOR.Business.Client.Collections;
using QUARATOR.Business.Communication.Interfaces;
using QUARATOR.Business.Core;
using QUARATOR.Business.Document;
using QUARATOR.Business.Document.Collections;
using QUARATOR.Business.Money;
using QUARATOR.Business.TypeManager;
using QUARATOR.BusinessFactory;
using QUARATOR.Controls;
using QUARATOR.XamlControls.Table;
using QUARATOR.Core.ConstMessage;
using QUARATOR.Documents.DALDAVEL.WorkspaceErrors;
using QUARATOR.Documents.DALDAVEL.Applications.Activities;
using QUARATOR.Documents.DALDAVEL.Services.DataServices;
using QUARATOR.Payment;
using QUARATOR.Payment.Collections;
using QUARATOR.ViewModel.Core;
using QUARATOR.Business.Asset;
using QUARATOR.DocumentFlow;

namespace QUARATOR.Documents.DALDAVEL.Applications.ViewModels
{
    public class HavingsViewModel : RBaseEditablePhaseViewModel
    {
        /// <summary>
        /// The activity cast in the constructor; it supplies the record ID and the working mode.
        /// </summary>
        private HavingsActivity _activity;
        private RHavings _havings;
        private bool _isExternClient;
        private bool _isEnabledCodeType;
        /// <summary>
        /// Backing field for SelectedPledge; null means the first listed pledge is picked on the
        /// next read.
        /// </summary>
        private RPledge _selectedPledge;
        /// <summary>
        /// Filled on the first read of GetOwnerCilentTypicalOperation and reused afterwards.
        /// </summary>
        private Business.TypeManager.ITypicalOperation _getOwnerCilentTypicalOperation;
        private RNamedNullableValueListBase _getOwnerCilentTypicalOperationParameters;

        #region Constructors
        /// <summary>
        /// Throws InvalidCastException when the activity is not a HavingsActivity. The record is
        /// assigned through the Havings property, so its change handler is attached from the start.
        /// </summary>
        public HavingsViewModel(IActivity activity)
            : base(activity)
        {
            _activity = (HavingsActivity)activity;
            Havings = REnvironment.Current.BusinessObjectFactory.GetObject<RHavings>(_activity.HavingID);
            this.EditMode = _activity.WorkingMode;
            UseStandardUserConfirmFramework = true;
            ConfirmQuestionOnOk = true;
            QuestionTitleOnOk = "Сохранить изменения в записи по имуществу?";
        }

        #endregion


        #region Bindable Properties

        public RHavings Havings
        {
            get { return _havings; }
            set
            {
                // Swapping records detaches the handler from the old record first, so a replaced
                // record no longer drives this view model's notifications; assigning the same
                // record does nothing.
                if (_havings != value)
                {
                    if (_havings != null)
                    {
                        _havings.PropertyChanged -= Havings_PropertyChanged;
                    }
                    _havings = value;
                    if (_havings != null)
                    {
                        _havings.PropertyChanged += Havings_PropertyChanged;
                    }
                    NotifyPropertyChanged(() => this.Havings);
                }
            }
        }

        /// <summary>
        /// Re-raises changes of record fields as changes of the flags computed from them; other
        /// property names are ignored.
        /// </summary>
        void Havings_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "CodeType":
                    NotifyPropertyChanged(() => IsEnabledExtAttr);
                    break;
                case "CategoryKey":
                    NotifyPropertyChanged(() => IsEnabledCodeType);
                    break;
            }
        }

        public bool IsDebug
        {
            get { return QUARATOR.Common.REnvironment.Current.IsDebug; }
        }

        public bool IsReadOnly
        {
            get { return EditMode == ViewModelEditMode.Browse; }
        }

        public bool IsEnabledExtAttr
        {
            get
            {
                // Enabled only when the record has a CodeType value; false while no record is
                // loaded.
                return Havings != null ? Havings.CodeType.HasValue : false;
            }
        }

        public bool IsExternClient
        {
            get { return _isExternClient; }
            set
            {
                if (_isExternClient != value)
                {
                    _isExternClient = value;
                    NotifyPropertyChanged(() => IsExternClient);
                }
            }
        }

        public bool IsEnabledCodeType
        {
            get { return Havings != null && !string.IsNullOrEmpty(Havings.CategoryKey); }
        }

        public List<IObjectLink> PledgeCollection
        {
            get
            {
                // Returns null rather than an empty list when nothing is loaded; the commands'
                // can-execute checks treat null as disabled.
                if (Havings == null || Havings.ObjectLinkCollection == null)
                    return null;

                // A fresh list on every read, so each edit must be followed by a PropertyChanged
                // raise to show. OrderBy is stable, so pledges with equal Priority keep their link
                // order.
                return this.Havings.ObjectLinkCollection
                    .Where(itm => itm is RPledge && !((RPledge)(itm)).Deleted && ((RPledge)(itm)).ApplicationState == RTypicalLinkMemberState.Active)
                    .OrderBy(itm => (itm as RPledge).Priority)
                    .ToList();

            }
        }

        /// <summary>
        /// Выбранная выбраная строка.
        /// </summary>
        public RPledge SelectedPledge
        {
            // Defaults to the pledge with the smallest Priority and keeps it until it is set, or
            // reset to null.
            get
            {
                //Если строка не выбрана, то по умолчанию выбирается первая из коллекции.
                if (this._selectedPledge == null)
                    if (this.PledgeCollection != null && this.PledgeCollection.Any())
                        this._selectedPledge = this.PledgeCollection[0] as RPledge;

                return _selectedPledge;
            }
            set
            {
                if (_selectedPledge != value)
                {
                    _selectedPledge = value;
                    NotifyPropertyChanged(() => SelectedPledge);
                }
            }
        }

        public bool IsPledged
        {
            get
            {
                bool _result = false;

                // True only when at least one listed pledge is external; internal pledges alone
                // leave it false.
                if (Havings == null || PledgeCollection == null
                    || PledgeCollection.Count <1 || !PledgeCollection.Any(itm => (itm as RPledge).IsExternal))
                    _result = false;
                else _result = true;

                return _result;
            }
        }

        public RCurrencyCollection CurrencyList
        {
            get { return RCurrencyCollection.CurrencyServicingCollection; }
        }

        public Business.TypeManager.ITypicalOperation GetOwnerCilentTypicalOperation
        {
            get
            {
                if (_getOwnerCilentTypicalOperation == null)
                    _getOwnerCilentTypicalOperation = RTypicalOperation.GetOperation(TypicalOperationSystemName.GetOwnerClient);
                return _getOwnerCilentTypicalOperation;
            }
        }

        public RNamedNullableValueListBase GetOwnerCilentTypicalOperationParameters
        {
            get
            {
                // Each read replaces the field with a new empty list, so values put into an
                // earlier list are not kept.
                _getOwnerCilentTypicalOperationParameters = new RNamedNullableValueList();
                return _getOwnerCilentTypicalOperationParameters;
            }
        }
        #endregion

        #region Private Methods

        protected override void VirtOnSave(IRSaveProvider provider, object okCommandParam)
        {
            // The base save runs first, then the record is saved with the same provider.
            base.VirtOnSave(provider, okCommandParam);
            Havings.Save(provider);
        }

        protected override bool OnCanOkCommand()
        {
            // OK is enabled only when the base allows it and something needs saving: an unchanged
            // record whose special attributes changed still enables it. A null record or null
            // attributes count as nothing to save.
            bool havingsNeedToSave = Havings != null ? Havings.NeedToSave : false;
            bool havingsSASpecialAttributesNeedToSave = ((this.Havings != null) && (this.Havings.SpecialAttributes != null)) ? this.Havings.SpecialAttributes.NeedToSave : false;            
            
            return base.OnCanOkCommand()
                   && (havingsNeedToSave || havingsSASpecialAttributesNeedToSave);
        }

        protected override void OnClose()
        {
            this.ErrorCollection.Clear();
            base.OnClose();
        }


        /// <summary>
        /// Renumbers listed pledges 1..n in their current sorted order: after priority 2 is deleted
        /// from 1, 2, 3, the remaining 1 and 3 become 1 and 2. Deleted pledges are not listed and
        /// keep their old numbers.
        /// </summary>
        private void _RecalcPrioritet()
        {
            if (this.PledgeCollection != null)
            {
                int _piorSeed = 1;
                foreach (RPledge _pledge in this.PledgeCollection)
                {
                    _pledge.Priority = _piorSeed;
                    _piorSeed += 1;
                }
            }
        }

        #endregion

        #region Commands

        private ICommand m_AddPledgeRow;
        public ICommand AddPledgeRow
        {
            get
            {
                // Created on first read and reused, so the view binds one command instance.
                if (m_AddPledgeRow == null)
                    m_AddPledgeRow = new RDelegateCommand(() => this.AddPledgeRowExecute(), () => this.AddPledgeRowCanExecute());
                return m_AddPledgeRow;
            }
        }

        private Boolean AddPledgeRowCanExecute()
        {
           
            // Enabled only when a record with a links collection is loaded, since Execute adds to
            // that collection.
            return this.PledgeCollection != null;
        }

        private object AddPledgeRowExecute()
        {
            RPledge pledge = new RPledge();

           
            // The link type and its member are fetched by fixed IDs; the member supplies the two
            // roles used below.
            RTypicalLink typicalLink = RBusinessObjectFactory.Current.GetObject(209m, typeof(RTypicalLink)) as RTypicalLink;
            ITypicalLinkMember typicalLinkMember = typicalLink.MemberCollection.FirstOrDefault(p => p.ID == 441m);

            // A new agreement, marked New, becomes the other side of the link.
            RExternalAgree externalAgree = new RExternalAgree();
            externalAgree.New = true;


            // The record takes the member's secondary role and the agreement takes the primary
            // role. State Active lets the new pledge pass the PledgeCollection filter.
            pledge.Create(typicalLinkMember,
                          Havings, typicalLinkMember.SecondaryMemberRole,
                          externalAgree, typicalLinkMember.PrimaryMemberRole,
                          REnvironment.Current.OperDate, null, REnvironment.Current.User, String.Empty, RTypicalLinkMemberState.Active);
             


            pledge.Priority = 1;

            // The new pledge goes last: with priorities 1, 2, 3 it gets 4. Its currency is copied
            // from the first listed pledge, in priority order, that has a non-empty currency.
            if (this.PledgeCollection != null && this.PledgeCollection.Count > 0)
            {
                int _maxValue = this.PledgeCollection.Max(itm => (itm as RPledge).Priority);
                pledge.Priority = _maxValue + 1;

                foreach (RPledge itm in this.PledgeCollection)
                    if (itm.Currency != null && itm.Currency != RCurrency.Empty)
                    {
                        pledge.Currency = itm.Currency;
                        break;
                    }

            }

            // If no such pledge exists, or the list is empty, the resident currency is used.
            if (pledge.Currency == null || pledge.Currency == RCurrency.Empty)
                pledge.Currency = RCurrency.ResidentCurrency;

            pledge.CoveredAmount = decimal.Zero;
            pledge.PledgeAmount = decimal.Zero;

            this.Havings.ObjectLinkCollection.Add(pledge);

            // PledgeCollection is computed, so both dependent properties are raised after the add
            // for the view to read them again.
            this.NotifyPropertyChanged(() => this.IsPledged);
            this.NotifyPropertyChanged(() => this.PledgeCollection);

            return pledge;
        }

        public ICommand DeletePledgeRow
        {
            get
            {
                if (m_DeletePledgeRow == null)
                    m_DeletePledgeRow = new RDelegateCommand(() => this.DeletePledgeRowExecute(), () => this.DeletePledgeRowCanExecute());
                return m_DeletePledgeRow;
            }
        }

        private Boolean DeletePledgeRowCanExecute()
        {
            // Only external pledges can be deleted, and only when a pledge is selected.
            bool result = this.PledgeCollection != null && this.PledgeCollection.Count > 0 
                         && this.SelectedPledge != null && this.SelectedPledge.IsExternal;
            return result;
        }

        private void DeletePledgeRowExecute()
        {
            // A pledge marked New is removed outright; any other is only marked Deleted, which
            // hides it from the list while it stays in the links collection.
            if (this.SelectedPledge.New)
                this.Havings.ObjectLinkCollection.Remove(this.SelectedPledge);
            else
                this.SelectedPledge.Deleted = true;

            // Renumbering closes the gap left by the removed pledge.
            _RecalcPrioritet();

            // Clearing the field makes the next read select the first remaining pledge.
            _selectedPledge = null;

            this.NotifyPropertyChanged(() => this.IsPledged);
            this.NotifyPropertyChanged(() => this.PledgeCollection);
            this.NotifyPropertyChanged(() => this.SelectedPledge);
        }

        public ICommand UpPledgeRow
        {
            get
            {
                if (m_UpPledgeRow == null)
                    m_UpPledgeRow = new RDelegateCommand(() => this.UpPledgeRowExecute(), () => this.UpPledgeRowCanExecute());
                return m_UpPledgeRow;
            }
        }

        private Boolean UpPledgeRowCanExecute()
        {
            // Moving up needs a priority above 1, since 1 is the top.
            bool result = this.PledgeCollection != null && this.PledgeCollection.Count > 0
                          && this.SelectedPledge != null && this.SelectedPledge.Priority > 1;
                          
            return result;
        }

        private void UpPledgeRowExecute()
        {
            // Swaps priorities with the pledge one place above: selected 3 and neighbour 2 become
            // 2 and 3. If no pledge has the lower number, only the selected one changes.
            int _selectedPriority = this.SelectedPledge.Priority;

            int _upPrior = this.SelectedPledge.Priority - 1;
            if (this.PledgeCollection.Any(itm => (itm as RPledge).Priority == _upPrior))
            {
                RPledge _up = PledgeCollection.FirstOrDefault(itm => (itm as RPledge).Priority == _upPrior) as RPledge;
                _up.Priority = _selectedPriority;
            }



            this.SelectedPledge.Priority = _upPrior;

           // Raising PledgeCollection makes the view read the list in its new order; the selected
           // object itself stays the same.
           this.NotifyPropertyChanged(() => this.PledgeCollection);
        }

        public ICommand DownPledgeRow
        {
            get
            {
                if (m_DownPledgeRow == null)
                    m_DownPledgeRow = new RDelegateCommand(() => this.DownPledgeRowExecute(), () => this.DownPledgeRowCanExecute());
                return m_DownPledgeRow;
            }
        }

        private Boolean DownPledgeRowCanExecute()
        {
            // With priorities kept as 1..n, a priority below the count means the pledge is not
            // last: with 3 pledges, priority 3 cannot move down.
            bool result = this.PledgeCollection != null && this.PledgeCollection.Count > 0
                          && this.SelectedPledge != null && this.SelectedPledge.Priority < this.PledgeCollection.Count;
            return result;
        }

        private void DownPledgeRowExecute()
        {
            // The mirror of moving up: selected 2 and neighbour 3 become 3 and 2.
            int _selectedPriority = this.SelectedPledge.Priority;

            int _downPrior = _selectedPriority + 1;
            if (this.PledgeCollection.Any(itm => (itm as RPledge).Priority == _downPrior))
            {
                RPledge _down = PledgeCollection.FirstOrDefault(itm => (itm as RPledge).Priority == _downPrior) as RPledge;
                _down.Priority = _selectedPriority;
            }



            this.SelectedPledge.Priority = _downPrior;

            this.NotifyPropertyChanged(() => this.PledgeCollection);
        }


        private ICommand m_DeletePledgeRow;
        private ICommand m_UpPledgeRow;
        private ICommand m_DownPledgeRow;


        #endregion

      
    }
}
