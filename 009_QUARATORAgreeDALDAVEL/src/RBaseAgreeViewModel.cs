/*
 * Provides the shared editing logic behind screens that create, view or edit a bank agreement
 * (agree) inside a bank operation script. The view model wraps one RBaseAgree held in AgreeVM. It
 * listens to that agreement's property changes and rebuilds the agreement number, interest schemas
 * and account numbers. It also drives the client organisation → legal unit → unit agreement
 * selection chain, the linked card, client lookup and the per-account commands. Bank operation
 * parameters act as a store that outlives the view model: link IDs are read from them, and
 * AgreeIsCreated is written back to them. b_safeStarted silences the change handlers while
 * SaveAgree runs. Number regeneration stays off until CreateAgree (usually via MakeNewAgree) sets
 * isCreateAgree.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Input;

using QUARATOR.Activity;
using QUARATOR.Activity.Core;
using QUARATOR.Activity.OperationEngine;
using QUARATOR.Common;
using QUARATOR.Agree.DALDAVEL.Application.Presentations.Controls;
using QUARATOR.Agree.Services;
using QUARATOR.BankOperation;
using QUARATOR.BankProduct.Product;
using QUARATOR.BankTopology;
using QUARATOR.Business.Agree;
using QUARATOR.Business.BankOperation;
using QUARATOR.Business.Card;
using QUARATOR.Business.Client;
using QUARATOR.Business.Core;
using QUARATOR.Business.Core.AdditionalInfo;
using QUARATOR.Business.Financial;
using QUARATOR.Business.Legal;
using QUARATOR.Business.Money;
using QUARATOR.Business.TypeManager;
using QUARATOR.Collection;
using QUARATOR.CompareInfo.Services;
using QUARATOR.Controls;
using QUARATOR.Core;
using QUARATOR.Core.Metadata.Reflection;
using QUARATOR.Financial;
using QUARATOR.GridControl;
using QUARATOR.InformationSystem.OperationEngine;
using QUARATOR.Legal;
using QUARATOR.Payment.OperationBuilder;
using QUARATOR.SpecialControls;
using QUARATOR.TypeManager;
using QUARATOR.ViewModel.Core;
using QUARATOR.XamlControls;
using QUARATOR.Agree.DALDAVEL.Agree.AgreeEditView;
using QUARATOR.SpecialControls.Legal;
using QUARATOR.Business.BankTopology;
using QUARATOR.View.Core;
using AgreeSaveContext = QUARATOR.CardNET.DALDAVEL.Application.Presentation.CardBaseView.AgreeSaveContext;

namespace QUARATOR.Agree.DALDAVEL
{
    /// <summary>
    /// Derived screens supply the concrete agreement kind. ModeOfWork, taken from the owning
    /// RBaseAgreeActivity, decides whether editing commands are available. A value of 0 means view
    /// only.
    /// </summary>
    public abstract class RBaseAgreeViewModel : RBaseEditablePhaseViewModel
    {
        /// <summary>
        /// Starts false and is set to true only near the end of CreateAgree. While it is false,
        /// reformAgreeNumber does nothing, so property changes made before the template agreement
        /// exists never call the numbering service.
        /// </summary>
        public bool isCreateAgree { get; set; }

        /// <summary>
        /// SaveAgree locks on this object, so two saves on the same view model cannot overlap while
        /// account numbers and the agreement are being written.
        /// </summary>
        protected object m_syncChanveAccountNumberObject = new object();

        /// <summary>
        /// Holds the sCacheSEQ value returned by the last successful numbering call. It is passed
        /// into the next RChangeAgreeNumberAdapter so the service can continue from its previous
        /// state.
        /// </summary>
        private string agreeNumberCacheSEQ;
        /// <summary>
        /// Holds the exact parameter string that produced the current agreement number.
        /// reformAgreeNumber compares the new string against it and skips the service call when
        /// nothing that feeds the number has changed.
        /// </summary>
        private string agreeNumberCreateParameters;

        /// <summary>
        /// Set to true for the whole of SaveAgree and reset in its finally block. While it is true,
        /// the agreement, card and period handlers return at once, so values that change during the
        /// save do not start number or account reformation.
        /// </summary>
        protected bool b_safeStarted;

        /// <summary>
        /// Bank ID of the creating department, recorded at the end of CreateAgree. It stays 0
        /// before then, which keeps the CreateDepartment branch from reforming account numbers on
        /// an agreement that has no accounts yet.
        /// </summary>
        protected decimal m_accountBankID;

        /// <summary>
        /// Lazily computed cache for BaseAgidIsVisible; null means not evaluated yet.
        /// </summary>
        private bool? baseAgidIsVisible;

        /// <summary>
        /// Leaves AgreeVM unassigned and attaches no agreement handlers; only the mode-dependent
        /// flags are set.
        /// </summary>
        public RBaseAgreeViewModel(IActivity activity)
            : base(activity)
        {
            var activ = this.Activity as RBaseAgreeActivity;

            // The view becomes read-only when the activity's mode parameter is missing or equals
            // 0. Activities of other types keep the base class's edit mode.
            if (activ != null && (activ.IsEditOrCreateMode == null || activ.IsEditOrCreateMode.Value == 0))
                EditMode = ViewModelEditMode.ViewOnly;

            UseStandardUserConfirmFramework = true;
            ConfirmQuestionOnOk = true;
        }

        /// <summary>
        /// Besides the mode flags, this constructor stores the agreement and makes sure it is
        /// loaded before it is subscribed to.
        /// </summary>
        public RBaseAgreeViewModel(IActivity activity, RBaseAgree agree)
            : base(activity)
        {

            UseStandardUserConfirmFramework = true;
            ConfirmQuestionOnOk = true;

            var activ = this.Activity as RBaseAgreeActivity;

            if (activ != null && (activ.IsEditOrCreateMode == null || activ.IsEditOrCreateMode.Value == 0))
                EditMode = ViewModelEditMode.ViewOnly;


            AgreeVM = agree;
            if (AgreeVM != null)
            {
                // A positive ID marks an agreement that already exists in storage. New agreements
                // (ID 0) are not loaded, because there is nothing to read yet.
                if (AgreeVM.ID > 0 && !AgreeVM.IsLoaded)
                    AgreeVM.Load();

                // From here on, every property change of the agreement is routed through
                // _agree_PropertyChanged, so the order is: load first, then subscribe, which keeps
                // the initial load from triggering reformation.
                AgreeVM.PropertyChanged += new PropertyChangedEventHandler(_agree_PropertyChanged);
            }
        }

        /// <summary>
        /// Reacts to agreement fields that feed the agreement number or the account setup. The
        /// number-related branches follow the same sequence: regenerate the number, save the
        /// agreement's virtual tables, reset each account's default interest schema for the
        /// script's OPID, then notify CurentPercentRate so the displayed rate follows the new
        /// schema. Derived classes can override the handler to extend this routing.
        /// </summary>
        protected virtual void _agree_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (b_safeStarted)
                return;

            switch (e.PropertyName)
            {
                case "CreateDepartment":
                    // The number cannot be built until the agreement exists (ID > 0) and has a
                    // type (AGTP > 0). A department change on an unsaved or untyped agreement is
                    // therefore ignored here.
                    if (AgreeVM.ID > 0 && AgreeVM.AGTP > 0)
                    {
                        // cardIsEnabled depends on the department, so it is re-announced only when
                        // a department is actually present.
                        if (AgreeVM.CreateDepartment != null)
                            this.RaisePropertyChanged(() => this.cardIsEnabled);
                        reformAgreeNumber();
                        AgreeVM.SaveVirtualTables(this.ScriptState);
                        foreach (RAgreeAccount item in AgreeVM.АgreeAccountCollection)
                            item.setDefInterestShema(this.ScriptState.OPID);
                        this.RaisePropertyChanged(() => this.CurentPercentRate);

                        // Reforms account numbers only when a bank was recorded at creation and
                        // the new department belongs to a different bank. For example, a recorded
                        // bank 5 and a new department in bank 7: the field becomes 7 and accounts
                        // are reformed with reference accounts cancelled. A move inside bank 5
                        // changes nothing here.
                        if (m_accountBankID != 0 && m_accountBankID != AgreeVM.CreateDepartment.Bank.ID)
                        {
                            m_accountBankID = AgreeVM.CreateDepartment.Bank.ID;
                            ReformAccountNumber(true);
                        }
                    }
                    break;
                case "Owner":
                    // This branch does not require ID > 0, only an owner and a type. It also
                    // refreshes cardIsEnabled and PhysClient, because both read the owner.
                    if (AgreeVM.Owner != null && AgreeVM.AGTP > 0)
                    {
                        reformAgreeNumber();
                        AgreeVM.SaveVirtualTables(this.ScriptState);

                        foreach (RAgreeAccount item in AgreeVM.АgreeAccountCollection)
                            item.setDefInterestShema(this.ScriptState.OPID);
                        this.RaisePropertyChanged(() => this.CurentPercentRate);
                        this.RaisePropertyChanged(() => this.cardIsEnabled);
                        RaisePropertyChanged(() => PhysClient);
                    }
                    break;
                case "AGTP":
                    // The agreement type changes which template and schemas apply, so the number
                    // and schemas are rebuilt once the agreement exists.
                    if (AgreeVM.ID > 0)
                    {
                        reformAgreeNumber();
                        AgreeVM.SaveVirtualTables(this.ScriptState);
                        foreach (RAgreeAccount item in AgreeVM.АgreeAccountCollection)
                            item.setDefInterestShema(this.ScriptState.OPID);
                        this.RaisePropertyChanged(() => this.CurentPercentRate);
                    }
                    break;
                case "JuridicalAgreementID":
                    // Besides the common steps, each account also refreshes its own virtual
                    // tables, since the juridical agreement affects per-account data. A value of
                    // 0, which SelectedUnitAgree writes when cleared, is ignored.
                    if (AgreeVM.ID > 0 && AgreeVM.JuridicalAgreementID > 0 && AgreeVM.AGTP > 0)
                    {
                        reformAgreeNumber();
                        AgreeVM.SaveVirtualTables(this.ScriptState);
                        foreach (RAgreeAccount item in AgreeVM.АgreeAccountCollection)
                        {
                            item.setDefInterestShema(this.ScriptState.OPID);
                            item.SetVirtualTables();
                        }
                        this.RaisePropertyChanged(() => this.CurentPercentRate);
                    }
                    break;

                case "IDLimit":
                    // IDLimit receives the card PAN (see _card_PropertyChanged and Card). A new
                    // non-empty value reforms account numbers while keeping existing
                    // reference-account links.
                    if (AgreeVM.ID > 0 && !string.IsNullOrEmpty(AgreeVM.IDLimit))
                        ReformAccountNumber(false);
                    break;

            }
        }

        /// <summary>
        /// Forwards a PAN change on the held card into AgreeVM.IDLimit. If the agreement raises the
        /// matching notification, that in turn reaches the IDLimit branch above.
        /// </summary>
        protected virtual void _card_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (b_safeStarted)
                return;

            switch (e.PropertyName)
            {
                case "PAN":
                    AgreeVM.IDLimit = Card.PAN;
                    break;
            }
        }





        /// <summary>
        /// Runs when the agreement period dates change. A new agreement reforms account numbers at
        /// once. An existing one first shows a warning about changing balance numbers of opened
        /// accounts without turnover. Only OK reforms, passing refreshByDate = true; Cancel leaves
        /// accounts as they are.
        /// </summary>
        private void agreePeriod_onDatesAgreePeriodChanged(object sender)
        {
            if (b_safeStarted)
                return;

            if (AgreeVM.New)
            {
                ReformAccountNumber(false);
            }
            else
            {
                if (ShowMessageWindow("При изменении срока договора возможно произвести изменение балансовых номеров и привязку к сводным счетам у уже открытых и неимеющих оборотов, счетов договора, для которых в банковском продукте указана группа срочных балансовых счетов!\n\nВыполнить?\n\nДля вновь созданных счетов данное изменение будет произведено безусловно. Для счетов договора имеющих обороты изменить балансовый номер можно только открыв новый и закрыв существующий счёт!", "Предупреждение", MessageBoxServiceButton.OKCancel, MessageBoxServiceImage.Information) == MessageBoxServiceResult.OK)
                {
                    ReformAccountNumber(false, true);
                    return;
                }
            }
        }

        /// <summary>
        /// True when the agreement implements IDependentAgree, meaning it has a base agreement. The
        /// answer is computed on first read and then reused for the life of the view model.
        /// </summary>
        public virtual bool BaseAgidIsVisible
        {
            get
            {
                if (this.baseAgidIsVisible == null)
                    this.baseAgidIsVisible = AgreeVM as IDependentAgree != null;
                return (bool)this.baseAgidIsVisible;
            }
        }

        public bool ShowSubAgree
        {
            get
            {
                return AgreeVM.SubAgreeCollection != null && AgreeVM.SubAgreeCollection.Count > 0;
            }
        }

        /// <summary>
        /// Adds up the minimal-unit amounts of all sub-agreements, skipping null amounts. The
        /// currency is the first non-null one met, and currencies are not compared. For example,
        /// amounts 1500, null and 2500 give a sum of 4000 in the first currency found. Returns null
        /// when no sub-agreement supplies a currency, including when there are none.
        /// </summary>
        public ISum SubAgreeSums
        {
            get
            {
                decimal sum = 0;
                ICurrency curr = null;
                foreach (RBaseAgree item in AgreeVM.SubAgreeCollection)
                {
                    if (item.Summ.AmountInMinimalUnit != null)
                        sum = sum + item.Summ.AmountInMinimalUnit.Value;
                    if (curr == null)
                        curr = item.Summ.Currency;
                }
                if (curr == null)
                    return null;
                return new RSum(curr, sum);
            }
        }

        private decimal agreeId_CloseLink;
        /// <summary>
        /// Re-reads the AgreeId_CloseLink operation parameter on every access. An unparsable value
        /// gives 0. A missing parameter returns whatever the field already holds, initially 0.
        /// reformAgreeNumber sends it as PereZak_AGID.
        /// </summary>
        public decimal AgreeId_CloseLink
        {
            get
            {
                IBankOperationParameter item = this.ScriptState.BankOperation.Parameters.Find("AgreeId_CloseLink");
                if (item != null)
                    if (!decimal.TryParse(item.Value, out this.agreeId_CloseLink))
                        this.agreeId_CloseLink = 0;
                return this.agreeId_CloseLink;
            }
        }

        private decimal agreeId_MainLink;
        /// <summary>
        /// The ID of the main agreement this one is linked to. The operation parameter wins when
        /// present. Otherwise, for a new agreement that was not created yet, the primary object of
        /// the first operation document is used when that document's base type ID is 101. Else the
        /// last stored value is returned.
        /// </summary>
        public decimal AgreeId_MainLink
        {
            get
            {
                IBankOperationParameter item = this.ScriptState.BankOperation.Parameters.Find("AgreeId_MainLink");
                if (item != null)
                {
                    if (!decimal.TryParse(item.Value, out this.agreeId_MainLink))
                        this.agreeId_MainLink = 0;
                }
                else if (this.AgreeVM.New && this.AgreeIsCreated == 0 && this.ScriptState.BankOperation.OperationDocuments.Count > 0 &&
                    this.ScriptState.BankOperation.OperationDocuments[0].PrimaryObjectBaseTypeID == 101)
                    this.agreeId_MainLink = this.ScriptState.BankOperation.OperationDocuments[0].PrimaryObjectID;
                return this.agreeId_MainLink;
            }
        }

        private decimal agreeIsCreated;
        /// <summary>
        /// Persists the created flag as a DECIMAL operation parameter, so it travels with the bank
        /// operation. SaveAgree sets it to 1 on success and back to 0 on failure. AgreeId_MainLink
        /// reads it to decide whether the operation document can still supply the link.
        /// </summary>
        public decimal AgreeIsCreated
        {
            get
            {
                IBankOperationParameter item = this.ScriptState.BankOperation.Parameters.Find("AgreeIsCreated");
                if (item != null)
                    if (!decimal.TryParse(item.Value, out this.agreeIsCreated))
                        this.agreeIsCreated = 0;
                return this.agreeIsCreated;
            }

            set
            {
                this.agreeIsCreated = value;
                IBankOperationParameter item = this.ScriptState.BankOperation.Parameters.Find("AgreeIsCreated");
                // An existing parameter is updated in place through its concrete type.
                if (item != null)
                    ((RBankOperationParameter)item).Value = value.ToString();
                else
                {
                    // The first assignment creates and adds the parameter. SaveAgree then saves
                    // the parameter collection when it reports changes.
                    var param = this.ScriptState.BankOperation.CreateOperationParameter("AgreeIsCreated", TypeOfParameter.DECIMAL, value.ToString());
                    this.ScriptState.BankOperation.Parameters.Add(param);
                }
            }
        }

        private string linkAccAgreeList;
        /// <summary>
        /// Raw operation parameter parsed by GetLinkAccFromAgreeList. Entries are separated by ';'
        /// and fields by '^'. A missing parameter returns the last value read, initially null.
        /// </summary>
        public string LinkAccAgreeList
        {
            get
            {
                IBankOperationParameter item = this.ScriptState.BankOperation.Parameters.Find("LinkAccAgreeList");
                if (item != null)
                    this.linkAccAgreeList = item.Value;
                return this.linkAccAgreeList;
            }
        }

        private decimal sourceAgree;
        /// <summary>
        /// ID of an agreement to copy selected values from after creation (see
        /// SetValuesFromAnotherAgree). An absent or unparsable parameter gives 0, which disables
        /// copying.
        /// </summary>
        public decimal SourceAgree
        {
            get
            {
                IBankOperationParameter item = this.ScriptState.BankOperation.Parameters.Find("SourceAgree");
                if (item != null)
                    if (!decimal.TryParse(item.Value, out this.sourceAgree))
                        this.sourceAgree = 0;
                return this.sourceAgree;
            }
        }

        private string sourceAgreeParam;
        /// <summary>
        /// Flag string read alongside SourceAgree. SetValuesFromAnotherAgree checks it for the
        /// substrings CMPC_JAID, DTEX and TAGO.
        /// </summary>
        public string SourceAgreeParam
        {
            get
            {
                IBankOperationParameter item = this.ScriptState.BankOperation.Parameters.Find("SourceAgreeParam");
                if (item != null)
                    this.sourceAgreeParam = item.Value;
                return this.sourceAgreeParam;
            }
        }

        public string DDReportName { get; set; }

        public string DDReportParameters { get; set; }

        /// <summary>
        /// Read from the owning activity and false for any other activity type. When true it blocks
        /// key generation and makes SelectedAcountShemaEnabled false.
        /// </summary>
        public bool ChangeACCNNotPermiss
        {
            get
            {
                var ourActiv = this.Activity as RBaseAgreeActivity;
                if (ourActiv != null)
                    return ourActiv.ChangeACCNNotPermiss.Value ?? false;
                return false;
            }
        }


        /// <summary>
        /// Created on first read with the view mode known at that moment, and subscribed to date
        /// changes then. A value assigned through the setter is stored as is; the date-change
        /// handler is attached only to the instance the getter creates.
        /// </summary>
        private RAgreePeriod agreePeriod;
        [RValidateProperty]
        public RAgreePeriod AgreePeriod
        {
            get
            {
                if (this.agreePeriod == null)
                {
                    this.agreePeriod = new RAgreePeriod(this.AgreeVM, this.IsViewMode);
                    this.agreePeriod.onDatesAgreePeriodChanged += new RAgreePeriod.AgreeActivateDateChangedEventHandler(agreePeriod_onDatesAgreePeriodChanged);
                }
                return this.agreePeriod;
            }

            set
            {
                this.agreePeriod = value;
                this.RaisePropertyChanged(() => this.AgreePeriod);
            }
        }

        /// <summary>
        /// Shows the main account's interest description. When that description is empty or starts
        /// with '%', the label switches to the initial-rate caption and the value is built from
        /// BaseProcent, so BaseProcent 7.5 yields "7.5%" in the current culture's format. Reading
        /// the property also updates CurentPercentRateName and raises its notification. Returns
        /// null before the agreement exists or when there is no main account.
        /// </summary>
        public string CurentPercentRate
        {
            get
            {
                if (AgreeVM.ID > 0 && this.MainAgreeAccount != null)
                {
                    string str = this.MainAgreeAccount.InterestDesc;
                    if (string.IsNullOrEmpty(str) || str.StartsWith("%"))
                    {
                        this.CurentPercentRateName = "Первоначальная ставка:";
                        str = AgreeVM.BaseProcent.ToString() + "%";
                    }
                    else
                        this.CurentPercentRateName = "Текущая ставка:";
                    this.RaisePropertyChanged(() => this.CurentPercentRateName);
                    return str;
                }
                return null;
            }
        }

        public string CurentPercentRateName { get; set; }


        /// <summary>
        /// Built on first read. Dependent agreements pass their base agreement's ID so the special
        /// parameters can refer to it; other agreements pass null. OnValidate validates it only
        /// when it has already been built.
        /// </summary>
        private SpecialParamsContextObject specialParamsContext;
        public SpecialParamsContextObject SpecialParamsContext
        {
            get
            {
                if (this.specialParamsContext == null)
                {
                    decimal? idObectleg = null;

                    if (this.AgreeVM as IDependentAgree != null)
                        idObectleg = ((IDependentAgree)this.AgreeVM).BaseAgree.ID;

                    this.specialParamsContext = new SpecialParamsContextObject(this.AgreeVM, this.ModeOfWork, this.Activity as RBaseAgreeActivity, idObectleg);
                }
                return this.specialParamsContext;
            }
            set
            {
                this.specialParamsContext = value;
                this.RaisePropertyChanged(() => this.SelectedClientOrganisation);
            }
        }

        /// <summary>
        /// The activity's IsEditOrCreateMode value, or 0 when the activity is of another type or
        /// the value is missing. Commands throughout the class treat 0 as view only and greater
        /// than 0 as editable.
        /// </summary>
        public decimal ModeOfWork
        {
            get
            {
                var act = Activity as RBaseAgreeActivity;

                if (act != null && act.IsEditOrCreateMode != null && act.IsEditOrCreateMode.Value != null)
                    return act.IsEditOrCreateMode.Value.Value;

                return 0;
            }
        }

        public bool IsViewMode
        {
            get
            {
                return ModeOfWork == 0;
            }
        }

        public RProductOption BankProductOption
        {
            get
            {
                return AgreeVM.BankProductOption;
            }
        }

        public string FilterString
        {
            get
            {
                return _filterString;
            }
            set
            {
                _filterString = value;
                RaisePropertyChanged(() => FilterString);
            }
        }


        public string ReadOnlyString
        {
            get
            {
                return _readOnlyString;
            }
            set
            {
                _readOnlyString = value;
                RaisePropertyChanged(() => ReadOnlyString);
            }
        }


        /// <summary>
        /// When the agreement is a constructor agreement and this string is non-empty, CreateAgree
        /// copies it into the agreement before creating it.
        /// </summary>
        public string XMLOptionString
        {
            get
            {
                return _xmlOptionString;
            }
            set
            {
                _xmlOptionString = value;
                RaisePropertyChanged(() => XMLOptionString);
            }
        }

        private string _filterString;
        private string _readOnlyString;
        private string _xmlOptionString;
        private bool _finished;

        /// <summary>
        /// SaveAgree sets this to true while saving a constructor agreement and always resets it to
        /// false in its finally block, so bound views see true only during that save.
        /// </summary>
        public bool Finished
        {
            get
            {
                return _finished;
            }
            set
            {
                _finished = value;
                RaisePropertyChanged(() => Finished);
            }
        }

        public IAttributeValue AgreeAddInfoOptionObject { get; set; }

        public bool IsConstructorsAgree
        {
            get
            {
                return AgreeVM.IsConstructorAgree;
            }
        }

        /// <summary>
        /// Non-empty names are passed to pr_onChangedOptionAttributeName, an empty hook that
        /// derived screens override to react. Null or empty values are stored without calling it.
        /// </summary>
        private string _changedOptionAttributeName;
        public string ChangedOptionAttributeName
        {
            get { return _changedOptionAttributeName; }
            set
            {
                _changedOptionAttributeName = value;
                if (!String.IsNullOrEmpty(value))
                {
                    this.pr_onChangedOptionAttributeName(value);
                }
            }
        }
        protected virtual void pr_onChangedOptionAttributeName(string ChangedOptionAttributeName) { }

        //Состояние договора
        public IState AgreeState
        {
            get
            {
                return AgreeVM.MetadataObject.ApplicationStates.FindByApplicationStateID(AgreeVM.StateID);

            }
        }

        // Список состояний договора
        public IStateCollection MetaDataAgreeStateList
        {
            get
            {
                return RTypePull.GetTypeDeclaration(101).States;

            }
        }

        private RStandardCollection _agreeStateList;
        //Список состояний договора (классификаторы)
        public RStandardCollection AgreeStateList
        {
            get
            {

                // The standard collection is fetched on first read and kept for the life of the
                // view model.
                return _agreeStateList ?? (_agreeStateList = RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.AGREE_STATE));

            }
        }

        //Список групп доступа
        public IUserCollection AccessGroupCollection {

            get{
                // Fetched from the pull on every read; nothing is cached here.
                return RUserCollectionPull.GetUserCollection(RUserCollectionTypes.UC_GROUPLIST);
            }
}

        private RProductGroup _productGroup;
        /// <summary>
        /// Changing the group clears the agreement's bank product, so a product from the old group
        /// cannot stay selected.
        /// </summary>
        public RProductGroup ProductGroup
        {
            get
            {
                return _productGroup;
            }
            set
            {
                _productGroup = value;
                AgreeVM.BankProduct = null;
                this.RaisePropertyChanged(() => this.ProductGroup);
            }
        }

        private RLegalsForAgree clientOrganisationList;
        /// <summary>
        /// Built once, for the agreement ID at first read.
        /// </summary>
        public RLegalsForAgree ClientOrganisationList
        {
            get
            {
                if (clientOrganisationList == null)
                    clientOrganisationList = new RLegalsForAgree(AgreeVM.ID);

                return clientOrganisationList;
            }

        }

        private INamedValue selectedClientOrganisation;
        [RValidateProperty]
        public INamedValue SelectedClientOrganisation
        {
            get
            {
                if (selectedClientOrganisation == null)
                {
                    if (this.AgreeVM.LegalUnit != null)
                        selectedClientOrganisation = this.ClientOrganisationList.FindByValue(this.AgreeVM.LegalUnit.Owner.ID);
                    else if (this.ClientOrganisationList.Count > 0 && this.AgreeVM.ID == 0)
                    {

                        if (this.RegistrationDepartment != null)
                        {

                            foreach (var item in this.ClientOrganisationList)
                            {
                                if (this.RegistrationDepartment.LegalPerson != null && Convert.ToDecimal(item.Value) == this.RegistrationDepartment.LegalPerson.ID)
                                {
                                    selectedClientOrganisation = item;
                                    break;
                                }
                            }

                        }
                        else
                        {
                            selectedClientOrganisation = ClientOrganisationList[0];
                        }
                    }
                }


                return selectedClientOrganisation;
            }
            // Clearing SelectedLegalUnit here also clears the agreement's legal unit and, through
            // that setter, the unit agreement, so no stale child selection survives an
            // organisation change.
            set
            {
                this.selectedClientOrganisation = value;

                RaisePropertyChanged(() => SelectedClientOrganisation);

                this.SelectedLegalUnit = null;
                RaisePropertyChanged(() => LegalUnits);
            }
        }

        private RLegalUnitCollection legalUnits;
        /// <summary>
        /// Rebuilt when the selected organisation's value differs from the Legal value the cached
        /// list was built for. With no organisation selected, the previous list, or null, is
        /// returned unchanged.
        /// </summary>
        public RLegalUnitCollection LegalUnits
        {
            get
            {
                if (SelectedClientOrganisation != null)
                {
                    if (legalUnits == null || Convert.ToDecimal(SelectedClientOrganisation.Value) != legalUnits.Legal)
                    {
                        legalUnits = new RLegalUnitCollection(Convert.ToDecimal(SelectedClientOrganisation.Value), Convert.ToDecimal(RLegalProductCategories.Agree));
                        RaisePropertyChanged(() => LegalUnits);
                    }
                }
                return legalUnits;
            }
        }

        private INamedValue selectedLegalUnit;
        [RValidateProperty]
        public INamedValue SelectedLegalUnit
        {
            get
            {
                if (selectedLegalUnit == null && LegalUnits != null)
                {
                    if (this.AgreeVM.LegalUnit != null)
                        selectedLegalUnit = LegalUnits.FindByValue(this.AgreeVM.LegalUnitCode);
                    else if (LegalUnits.Count == 1)
                    {
                        selectedLegalUnit = legalUnits.First();
                        this.AgreeVM.LegalUnit = new RLegalUnit(Convert.ToDecimal(selectedLegalUnit.Value));
                    }
                }
                return selectedLegalUnit;
            }
            // Writes the choice into the agreement, or null when cleared, then clears the unit
            // agreement, which sets JuridicalAgreementID to 0.
            set
            {
                this.selectedLegalUnit = value;
                this.AgreeVM.LegalUnit = value == null ? null : new RLegalUnit(Convert.ToDecimal(selectedLegalUnit.Value));

                RaisePropertyChanged(() => SelectedLegalUnit);

                this.SelectedUnitAgree = null;
                RaisePropertyChanged(() => UnionAgreeList);
            }
        }

        private RLegalUnitAgreeList unitAgreeList;

        /// <summary>
        /// Rebuilt when the agreement's LegalUnitCode differs from the Unit the cached list was
        /// built for. The new list uses the selected legal unit's value. Returns null while no
        /// legal unit is selected.
        /// </summary>
        public RLegalUnitAgreeList UnionAgreeList
        {
            get
            {
                if (this.SelectedLegalUnit != null)
                {
                    if (unitAgreeList == null || AgreeVM.LegalUnitCode != unitAgreeList.Unit)
                    {
                        unitAgreeList = new RLegalUnitAgreeList(Convert.ToDecimal(selectedLegalUnit.Value), (Decimal)RLegalProductCategories.Agree);
                        RaisePropertyChanged(() => UnionAgreeList);
                    }
                    return unitAgreeList;
                }
                else return null;

            }
        }

        private INamedValue selectedUnitAgree;
        [RValidateProperty]
        public INamedValue SelectedUnitAgree
        {
            get
            {
                if (selectedUnitAgree == null && UnionAgreeList != null)
                {
                    if (this.AgreeVM.JuridicalAgreement != null)
                        selectedUnitAgree = unitAgreeList.FindByValue(this.AgreeVM.JuridicalAgreement.ID);
                    else if (UnionAgreeList.Count == 1)
                    {
                        selectedUnitAgree = this.unitAgreeList.First();
                        this.AgreeVM.JuridicalAgreementID = Convert.ToDecimal(selectedUnitAgree.Value);
                    }
                }
                return selectedUnitAgree;
            }
            set
            {
                this.selectedUnitAgree = value;
                this.AgreeVM.JuridicalAgreementID = value == null ? 0 : Convert.ToDecimal(value.Value);

                RaisePropertyChanged(() => SelectedUnitAgree);
                this.RaisePropertyChanged(() => this.cardIsEnabled);
            }
        }

        private ICommand _ClientOrgCommand;
        /// <summary>
        /// Opens a typical operation (ID 2194) for picking the organisation, unit and unit
        /// agreement together. It is available only in edit or create mode, and ClientOrgCallBack
        /// applies the result.
        /// </summary>
        public ICommand ClientOrgCommand
        {
            get
            {
                if (_ClientOrgCommand == null)
                    _ClientOrgCommand = new RDelegateCommand(() => pr_ClientOrgCommand(), () => pr_canClientOrgCommand());
                return _ClientOrgCommand;
            }
        }

        private bool pr_canClientOrgCommand()
        {
            return ModeOfWork > 0;
        }

        /// <summary>
        /// Errors from starting the operation are shown to the user and not rethrown, so a failed
        /// lookup leaves the current selections unchanged.
        /// </summary>
        private void pr_ClientOrgCommand()
        {
            try
            {
                this.OperationEngineHelper.StartBankOperation(this.ClientOrgOperation, this.ClientOrgOperationParameters, this.ClientOrgCallBack);
            }
            catch (RGeneralException exc)
            {
                this.ShowErrors(exc);
            }
            catch (Exception exc)
            {
                this.ShowErrors(exc);
            }
        }

        private ITypicalOperation u_ClientOrgOperation;
        public ITypicalOperation ClientOrgOperation
        {
            get
            {
                if (u_ClientOrgOperation == null)
                    u_ClientOrgOperation = REnvironment.Current.SystemPreferences.TypicalOperationManager.GetTypicalOperation(2194);
                return u_ClientOrgOperation;
            }
        }

        /// <summary>
        /// Built fresh on every read from the current state. The agreement currency and agreement
        /// ID are always sent; each of the three selection IDs is added only when that level is
        /// selected.
        /// </summary>
        public RNamedNullableValueListBase ClientOrgOperationParameters
        {
            get
            {
                RNamedNullableValueListBase param = new ActivityParameters();
                param.Add(new RNamedNullableValue("curc_list", new NumberWrapper(AgreeVM.AgreeCurrency.ID)));
                if (SelectedClientOrganisation != null)
                    param.Add(new RNamedNullableValue("jpid_list", new NumberWrapper(Convert.ToDecimal(SelectedClientOrganisation.Value))));
                if (SelectedLegalUnit != null)
                    param.Add(new RNamedNullableValue("cmpc_list", new NumberWrapper(Convert.ToDecimal(SelectedLegalUnit.Value))));
                if (SelectedUnitAgree != null)
                    param.Add(new RNamedNullableValue("jaid_list", new NumberWrapper(Convert.ToDecimal(SelectedUnitAgree.Value))));

                param.Add(new RNamedNullableValue("client_agid", new NumberWrapper(AgreeVM.ID)));

                return param;
            }
        }

        /// <summary>
        /// Reads the RET parameter (name compared case-insensitively) from the finished operation.
        /// It splits the value on '^', dropping empty parts, and expects at least three numbers:
        /// organisation, legal unit, unit agreement. For example, "12^340^5600" selects
        /// organisation 12, then legal unit 340 from the list rebuilt for 12, then unit agreement
        /// 5600.
        /// </summary>
        public void ClientOrgCallBack(IActivity sender)
        {
            var ScrAct = sender as IOperationEngineActivity;
            if (ScrAct != null)
            {
                var BOpParam = ScrAct.ScriptState.BankOperation.Parameters;
                var res_str = BOpParam.FirstOrDefault(res => res.Name.ToUpper() == "RET");
                if (res_str != null)
                {
                    var all_param = res_str.Value;

                    if (all_param != null)
                    {
                        var stg = all_param.ToString().Split("^".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);

                        var jpid = Convert.ToDecimal(stg[0]);
                        var cmpc = Convert.ToDecimal(stg[1]);
                        var jaid = Convert.ToDecimal(stg[2]);

                        // The organisation must be set first. Its setter clears the lower levels,
                        // and LegalUnits is rebuilt from it before the next loop reads it. An ID
                        // not found in a list leaves that level as it was after the clearing.
                        for (int i = 0; i < this.ClientOrganisationList.Count; i++)
                        {
                            if (Convert.ToDecimal(this.ClientOrganisationList[i].Value) == jpid)
                            {
                                SelectedClientOrganisation = this.ClientOrganisationList[i];
                                break;
                            }
                        }

                        for (int i = 0; i < this.LegalUnits.Count; i++)
                        {
                            if (Convert.ToDecimal(this.LegalUnits[i].Value) == cmpc)
                            {
                                this.SelectedLegalUnit = this.LegalUnits[i];
                                break;
                            }
                        }

                        // UnionAgreeList is rebuilt here for the unit chosen just above, so this
                        // loop searches the right list.
                        for (int i = 0; i < this.UnionAgreeList.Count; i++)
                        {
                            if (Convert.ToDecimal(this.UnionAgreeList[i].Value) == jaid)
                            {
                                this.SelectedUnitAgree = this.UnionAgreeList[i];
                                break;
                            }
                        }
                    }
                }
            }
        }

        public bool? SaveMerticInDopInfo { get; set; }

        #region Departments

        /// <summary>
        /// The full department list is loaded once per view model and shared by the registration
        /// and service filters below.
        /// </summary>
        protected IList<IDepartment> _departments;
        protected IList<IDepartment> _Departments
        {
            get
            {
                if (_departments == null)
                {
                    var list = new RDepartmentCollection();
                    list.Load();
                    _departments = new List<IDepartment>(list);
                }

                return _departments;
            }
        }

        private List<IDepartment> _registrationDepartments;

        /// <summary>
        /// Registration choices are departments whose TypeID is 130, 131, 132 or 133 and whose
        /// ParentOwner1 matches the current script department's ParentOwner. For an existing
        /// agreement, its own department is appended so it can be displayed even when the filter
        /// excludes it; it is not checked for duplicates.
        /// </summary>
        public List<IDepartment> RegistrationDepartments
        {
            get
            {
                if (_registrationDepartments == null)
                {
                    _registrationDepartments = _Departments.Where(d => (d.TypeID == 130 || d.TypeID == 131
                        || d.TypeID == 132 || d.TypeID == 133)
                        && d.ParentOwner1.ID == this.ScriptState.Department.ParentOwner.ID).ToList();

                    if (!AgreeVM.New && AgreeVM.CreateDepartment != null) _registrationDepartments.Add(AgreeVM.CreateDepartment);
                }

                return _registrationDepartments;
            }
            set
            {
                _registrationDepartments = value;
                RaisePropertyChanged(() => RegistrationDepartments);
            }
        }

        /// <summary>
        /// Reads and writes the agreement's CreateDepartment directly. Setting it is expected to
        /// reach the CreateDepartment branch of _agree_PropertyChanged, which rebuilds the number
        /// and may reform account numbers.
        /// </summary>
        public RDepartment RegistrationDepartment
        {
            get
            {
                return (RDepartment)AgreeVM.CreateDepartment;
            }
            set
            {
                AgreeVM.CreateDepartment = value;
                RaisePropertyChanged(() => RegistrationDepartment);
            }
        }

        private List<IDepartment> _serviceDepartments;

        /// <summary>
        /// Same TypeID filter as registration departments but without the parent-owner condition.
        /// An existing agreement's current service department is appended.
        /// </summary>
        public List<IDepartment> ServiceDepartments
        {
            get
            {
                if (_serviceDepartments == null)
                {
                    _serviceDepartments = _Departments.Where(dep => (dep.TypeID == 130 || dep.TypeID == 131
                        || dep.TypeID == 132 || dep.TypeID == 133)).ToList();

                    if (!AgreeVM.New && AgreeVM.ServiceDepartment != null) _serviceDepartments.Add(AgreeVM.ServiceDepartment);
                }

                return _serviceDepartments;
            }
            set
            {
                _serviceDepartments = value;
                RaisePropertyChanged(() => ServiceDepartments);
            }
        }

        public RDepartment ServiceDepartment
        {
            get
            {
                return (RDepartment)AgreeVM.ServiceDepartment;
            }
            set
            {
                AgreeVM.ServiceDepartment = value;
                RaisePropertyChanged(() => ServiceDepartment);
            }
        }
        #endregion

        /// <summary>
        /// Assigned only by the constructor that receives an agreement and not changeable from
        /// outside. Most members read it without a null check.
        /// </summary>
        public virtual RBaseAgree AgreeVM { get; private set; }

        /// <summary>
        /// True when the bank product's owner type ID is 109. This switches the main account group
        /// from 1 to 21, selects the juridical reference-account operation and its parameters, and
        /// skips the organisation checks in VirtCheckValue.
        /// </summary>
        public bool IsJurAgree
        {
            get
            {
                return AgreeVM != null && AgreeVM.BankProduct.OwnerTypeID == 109;
            }
        }

        /// <summary>
        /// Created on first read and used by OnValidate to gather card-related errors.
        /// </summary>
        private AgreeSaveContext _agreeCardContext;
        public AgreeSaveContext _AgreeCardContext
        {

            get
            {
                if (_agreeCardContext == null)
                {
                    _agreeCardContext = new AgreeSaveContext();
                }
                return _agreeCardContext;

            }

        }

        private ICard _card;
        /// <summary>
        /// Loaded on first read. For a new agreement whose product requires a card (Only), a card
        /// is created from the factory for the agreement, its PAN is copied into IDLimit and its
        /// changes are watched. For an existing agreement, the main card is marked as present and
        /// its PAN is synced. Otherwise the result is null and the lookup repeats on each read.
        /// </summary>
        public ICard Card
        {
            get
            {
                if (_card == null)
                {
                    if (AgreeVM.New)
                    {
                        if (AgreeVM.BankProduct.PosibleLinkingCard == RPosibleLinkingCard.Only)
                        {
                            ICard createcard = REnvironment.Current.BusinessObjectFactory.CreateObject<ICard>();
                            createcard.New = true;
                            createcard.PAN_Active = 1;
                            _card = createcard.Create(AgreeVM);
                            if (_card != null)
                            {
                                AgreeVM.IDLimit = _card.PAN;
                                // Card is read again here, but _card is already set, so the
                                // handler is attached to the card just created.
                                Card.PropertyChanged += _card_PropertyChanged;
                            }

                        }
                    }
                    else
                    {
                        ICard c = AgreeVM.MainCard;
                        if (c != null)
                        {
                            c.ActType = cardActionType.Present;
                            c.New = false;
                            _card = c;
                            if (AgreeVM.IDLimit != _card.PAN) AgreeVM.IDLimit = _card.PAN;
                        }
                    }
                }

                return _card;

            }
            set
            {
                // The handler is detached from the old card before replacing it and attached to
                // the new one after. This keeps at most one subscription, on the card currently
                // held, and avoids PAN updates from a card that was swapped out.
                if (_card != null) Card.PropertyChanged -= _card_PropertyChanged;
                _card = value;
                if (value != null && AgreeVM.IDLimit != value.PAN) AgreeVM.IDLimit = value.PAN;
                if (_card != null) Card.PropertyChanged += _card_PropertyChanged;
            }
        }

        /// <summary>
        /// Card actions are enabled only once the owner, creating department and unit agreement are
        /// all known. Several handlers re-raise this property when any of them changes.
        /// </summary>
        public bool cardIsEnabled
        {
            get
            {
                if (AgreeVM != null && AgreeVM.Owner != null && AgreeVM.CreateDepartment != null && SelectedUnitAgree != null)
                    return true;
                else
                    return false;
            }
        }
        /// <summary>
        /// Defaults to true. SaveAgree saves the card only when this, a non-null Card and
        /// CardIsCreated are all true, so derived screens can turn off card saving.
        /// </summary>
        protected virtual bool NeedSaveCard
        {
            get
            {
                return _needSaveCard;
            }
            set
            {
                _needSaveCard = value;
            }
        }
        private bool _needSaveCard = true;

        /// <summary>
        /// Hidden when the product prohibits card linking or specifies none. Otherwise visible only
        /// when a card exists; reading Card here may create one for a new agreement that requires a
        /// card.
        /// </summary>
        public Visibility CardIsVisible
        {
            get
            {
                if (AgreeVM.BankProduct.PosibleLinkingCard == RPosibleLinkingCard.Prohibited || AgreeVM.BankProduct.PosibleLinkingCard == RPosibleLinkingCard.None)
                    return System.Windows.Visibility.Collapsed;

                if (Card != null)
                {
                    return System.Windows.Visibility.Visible;
                }
                else
                    return Visibility.Collapsed;
            }
        }

        /// <summary>
        /// One of the three conditions SaveAgree checks before saving the card; nothing in this
        /// class sets it.
        /// </summary>
        public bool CardIsCreated
        {
            get;
            set;
        }

        /// <summary>
        /// The agreement owner when it is a natural person, otherwise null; VirtCheckValue reports
        /// a missing client from this.
        /// </summary>
        public INatural PhysClient
        {
            get
            {
                if (AgreeVM != null)
                {
                    INatural client;
                    client = AgreeVM.Owner as INatural;
                    if (client != null)
                        return client;
                }
                return null;
            }
        }

        private RClientIdentDoc m_activeIdentDoc;
        /// <summary>
        /// Defaults to the client's first active identity document and copies its type into the
        /// agreement's DocumentType. A saved client (ID ≠ 0) with at least one active document is
        /// required. Assigning null clears the selection but leaves DocumentType as it was.
        /// </summary>
        [RValidateProperty]
        public RClientIdentDoc ActiveIdentDoc
        {

            get
            {
                if (m_activeIdentDoc == null && PhysClient != null && PhysClient.ID != 0 && PhysClient.ActiveIdentDocs != null && PhysClient.ActiveIdentDocs.Count != 0)
                {
                    m_activeIdentDoc = (RClientIdentDoc)PhysClient.ActiveIdentDocs.ToList<INaturalIdentDoc>()[0];
                    AgreeVM.DocumentType = (INaturalIdentDocType)m_activeIdentDoc.Type;
                }
                return m_activeIdentDoc;
            }
            set
            {
                this.m_activeIdentDoc = value;
                if (value != null)
                    AgreeVM.DocumentType = (INaturalIdentDocType)m_activeIdentDoc.Type;
                this.RaisePropertyChanged<RClientIdentDoc>(() => this.ActiveIdentDoc);
            }
        }

        private ObservableCollection<INaturalIdentDoc> docs;

        /// <summary>
        /// A snapshot of the client's active documents, built once. opActiviti_Terminated resets it
        /// to null after the owner changes so the next read rebuilds it for the new client.
        /// </summary>
        public ObservableCollection<INaturalIdentDoc> ActiveIdentDocsCollection
        {

            get
            {
                if (docs == null && PhysClient != null && PhysClient.ID != 0 && PhysClient.ActiveIdentDocs != null && PhysClient.ActiveIdentDocs.Count != 0)
                {
                    docs = new ObservableCollection<INaturalIdentDoc>();
                    docs.AddRange(PhysClient.ActiveIdentDocs);
                }
                return docs;
            }
        }

        private ICommand findClientCommand;
        /// <summary>
        /// The command has no can-execute check of its own; CanFindClient is exposed separately for
        /// binding.
        /// </summary>
        public ICommand FindClientCommand
        {
            get
            {
                if (findClientCommand == null)
                {
                    findClientCommand = new RDelegateCommand((p) =>
                    {
                        FindClient(p);
                    });
                }

                return findClientCommand;
            }
        }

        /// <summary>
        /// Client lookup is allowed only in edit or create mode and while the agreement's StateID
        /// is 0.
        /// </summary>
        public bool CanFindClient
        {
            get
            {
                return ModeOfWork != 0 && AgreeVM.StateID == 0;
            }

        }

        /// <summary>
        /// Starts the client list operation. For an agreement that already has an owner, it opens
        /// that client without automatic search and adds READ_ONLY when the NO_MODIFY_CLIENT
        /// parameter equals 1 or the screen is in view mode. Otherwise automatic search is
        /// requested. The product's special conditions are passed prefixed with '~'. IsLongAction
        /// stays true until opActiviti_Terminated or the error path clears it.
        /// </summary>
        protected virtual void FindClient(object param)
        {
            try
            {
                this.IsLongAction = true;
                this.LongActionText = "Выбор/Создание/Просмотр клиента по договору";
                RNamedNullableValueList values = new RNamedNullableValueList();
                if (AgreeVM.OwnerID != 0)
                {

                    values.Add(new RNamedNullableValue("GL_CLID", new NumberWrapper(AgreeVM.OwnerID)));

                    values.Add(new RNamedNullableValue("autosearch", new StringWrapper("N")));

                    var pnonmodifyclient = this.ScriptState.BankOperation.Parameters.Find("NO_MODIFY_CLIENT");
                    // decimal.Parse throws on a non-numeric parameter value; the outer catch then
                    // clears IsLongAction and shows the error.
                    if (pnonmodifyclient != null && decimal.Parse(pnonmodifyclient.Value) == 1)
                        values.Add(new RNamedNullableValue("READ_ONLY", new NumberWrapper(1)));
                    if (ModeOfWork == 0)
                        values.Add(new RNamedNullableValue("READ_ONLY", new NumberWrapper(1)));
                }
                else
                    values.Add(new RNamedNullableValue("autosearch", new StringWrapper("Y")));

                values.Add(new RNamedNullableValue("clientflag", new StringWrapper("~" + AgreeVM.BankProduct.SpecialConditions)));

                this.OperationEngineHelper.StartBankOperation(REnvironment.Current.SystemPreferences.TypicalOperationManager.GetTypicalOperation(TypicalOperationSystemName.CLIENTLIST), values, this.opActiviti_Terminated);
            }
            catch (Exception ex)
            {
                this.IsLongAction = false;
                ShowErrors(ex);
            }
        }

        /// <summary>
        /// Handles the end of the client lookup. A non-zero result becomes the new owner, the
        /// document snapshot and selected document are reset so they rebuild for that client, and
        /// PhysClient is re-announced. A null or zero result leaves the owner untouched. In every
        /// case the handler detaches itself and clears the long-action flag.
        /// </summary>
        protected virtual void opActiviti_Terminated(IActivity sender)
        {
            sender.Terminated -= new TerminateEventHandler(opActiviti_Terminated);
            IBankOperationResult opResult = sender.Result.ResultObject as IBankOperationResult;
            if (opResult != null && Convert.ToDecimal(opResult.Value) != 0)
            {
                AgreeVM.OwnerID = Convert.ToDecimal(opResult.Value);
                docs = null;
                this.RaisePropertyChanged<ObservableCollection<INaturalIdentDoc>>(() => this.ActiveIdentDocsCollection);
                this.ActiveIdentDoc = null;
                RaisePropertyChanged<INatural>(() => this.PhysClient);

            }

            this.IsLongAction = false;
        }

        /// <summary>
        /// Any child modal activity whose result is an IBankOperationResult overwrites the owner
        /// ID, with a null value giving 0, before the base class finishes its own handling.
        /// </summary>
        protected override void OnChildModalActivityTerminate(IActivity activity)
        {
            IBankOperationResult opResult = activity.Result.ResultObject as IBankOperationResult;
            if (opResult != null)
            {

                AgreeVM.OwnerID = Convert.ToDecimal(opResult.Value ?? (object)0);
                this.RaisePropertyChanged<RClientIdentDoc>(() => this.ActiveIdentDoc);
            }
            base.OnChildModalActivityTerminate(activity);
        }

        private ICommand deleteAgreeCommand;
        public ICommand DeleteAgreeCommand
        {
            get
            {
                if (deleteAgreeCommand == null)
                {
                    deleteAgreeCommand = new RDelegateCommand((p) =>
                    {
                        DeleteAgree(p);
                    });
                }

                return deleteAgreeCommand;
            }
        }

        /// <summary>
        /// Deletion needs edit or create mode, StateID 0, and no DeleteNotPermiss flag on the
        /// activity; a null flag value counts as permitted.
        /// </summary>
        public bool CanDeleteAgree
        {
            get
            {
                var ourActiv = this.Activity as RBaseAgreeActivity;
                var deleteNotPermiss = false;
                if (!ourActiv.DeleteNotPermiss.IsNull)
                    deleteNotPermiss = ourActiv.DeleteNotPermiss.Value ?? false;
                return ModeOfWork != 0 && AgreeVM.StateID == 0 && !deleteNotPermiss;
            }

        }

        /// <summary>
        /// Rechecks StateID 0 and asks for Yes/No confirmation. It then runs DeleteAgreeService for
        /// the agreement ID and script session. Service errors are shown and the screen stays open;
        /// without errors the activity terminates.
        /// </summary>
        protected virtual void DeleteAgree(object param)
        {
            try
            {
                if (AgreeVM.StateID == 0 && ShowMessageWindow("Договор будет удален! Продолжить?", "Удаление договора", MessageBoxServiceButton.YesNo, MessageBoxServiceImage.Information) == MessageBoxServiceResult.Yes)
                {
                    DeleteAgreeService service = new DeleteAgreeService(AgreeVM.ID, ScriptState.SEID, false, false, null);
                    service.Execute();
                    if (service.Errors.Count > 0)
                        ShowErrors(service.Errors);
                    else Activity.Terminate();
                }
            }
            catch (Exception ex)
            {
                ShowErrors(ex);
            }
        }

        private RAgreeAccount _selectedAccount;
        /// <summary>
        /// SelectedAcountShemaEnabled depends on the selection, so it is re-announced together with
        /// it. SaveAgree sets this to null before saving.
        /// </summary>
        public RAgreeAccount SelectedAccount
        {
            get { return _selectedAccount; }
            set
            {
                this._selectedAccount = value;
                this.RaisePropertyChanged(() => this.SelectedAccount);
                this.RaisePropertyChanged(() => this.SelectedAcountShemaEnabled);
            }
        }

        private List<IStandardCollectionItem> objAccountCBClassifierList;
        /// <summary>
        /// Sorted by ShortName on first read and cached.
        /// </summary>
        public List<IStandardCollectionItem> AccountCBClassifierList
        {

            get
            {
                if (objAccountCBClassifierList == null)
                {

                    objAccountCBClassifierList = RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.ACCOUNT100).OrderBy(entry => entry.ShortName).ToList();
                }
                return objAccountCBClassifierList;
            }
        }

        private decimal? findLinkAccMode;
        /// <summary>
        /// Chooses how the bank or department filter is passed to the reference-account search in
        /// AddrefAccountOperationParameters. Null or 0 sends sbcd_id = bank ID, 1 sends "~" + bank
        /// ID, 2 sends owid_id = department ID and 3 sends "~" + department ID. Any other value
        /// adds no filter.
        /// </summary>
        public decimal? FindLinkAccMode
        {
            get
            {
                return this.findLinkAccMode;
            }
            set
            {
                this.findLinkAccMode = value;
                this.RaisePropertyChanged(() => this.FindLinkAccMode);
            }
        }

        /// <summary>
        /// First entry of the agreement's main accounts, or null when there are none or it is not
        /// an RAccount.
        /// </summary>
        public RAccount MainAccount
        {
            get
            {
                if (AgreeVM.MainAccounts != null && AgreeVM.MainAccounts.Count() != 0)
                    return AgreeVM.MainAccounts.First() as RAccount;
                else
                    return null;
            }
        }

        private RAgreeAccount u_mainAgreeAccount;
        /// <summary>
        /// The first non-reference account slot in group 1, or group 21 for juridical agreements.
        /// Once found it is cached and not looked up again, even if the collection changes. It
        /// stays null, and is searched again on later reads, while no slot qualifies.
        /// </summary>
        public RAgreeAccount MainAgreeAccount
        {
            get
            {
                if (u_mainAgreeAccount == null)
                {
                    if (AgreeVM.АgreeAccountCollection == null)
                        return null;
                    foreach (var item in this.AgreeVM.АgreeAccountCollection)
                        if ((!this.IsJurAgree && item.Acgn == 1) || (this.IsJurAgree && item.Acgn == 21))
                            if (!item.IsRefferenceAccount)
                            {
                                u_mainAgreeAccount = item;
                                break;
                            }
                }
                return u_mainAgreeAccount;
            }
        }

        /// <summary>
        /// False here; derived screens return true to enable the account info command with no
        /// metric and to save the main account's object links in SaveAgree.
        /// </summary>
        public virtual bool CanBindResponceUser
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// True only when the main agreement account has exactly one user.
        /// </summary>
        public bool NeedToSaveLinks
        {
            get
            {
                if (this.MainAgreeAccount != null)
                {
                    var res = this.MainAgreeAccount.Account.Users;
                    if (res.Count == 1)
                        return true;
                }
                return false;
            }
        }



        private ObservableCollection<object> col_externalObjects;

        /// <summary>
        /// Builds the account toolbar once and reuses it. Each item takes the command instance
        /// current at build time; GenerateKeyCommand returns a new command on every read, so the
        /// toolbar keeps the one created here.
        /// </summary>
        public ObservableCollection<object> ExternalObjects
        {
            get
            {
                if (col_externalObjects == null)
                {
                    col_externalObjects = new ObservableCollection<object>();


                    col_externalObjects.Add(new RViewModelMenuItem()
                    {
                        Icon = QUARATOR.Controls.Images.Tools32X32BitmapImage,
                        ToolTip = "Привязка тарифов",
                        ItemCommand = SetUpTariffCommand,
                        HotKeyText = "F7",
                        Gesture = new System.Windows.Input.KeyGesture(Key.F7)
                    });

                    col_externalObjects.Add(new RViewModelMenuItem()
                    {
                        Icon = QUARATOR.Controls.Images.Plus32X32BitmapImage,
                        ToolTip = "Создать счет",
                        ItemCommand = CreateAccountCommand,
                        HotKeyText = "F8",
                        Gesture = new System.Windows.Input.KeyGesture(Key.F8)
                    });

                    col_externalObjects.Add(new RViewModelMenuItem()
                    {
                        Icon = QUARATOR.Controls.Images.LinkBuilding32X32BitmapImage,
                        ToolTip = "Добавить ссылочный счет",
                        ItemCommand = AddRefAccountCommand,
                        HotKeyText = "F10",
                        Gesture = new System.Windows.Input.KeyGesture(Key.F10)
                    });

                    col_externalObjects.Add(new RViewModelMenuItem()
                    {
                        Icon = QUARATOR.Controls.Images.Delete32X32BitmapImage,
                        ToolTip = "Закрыть счет",
                        ItemCommand = CloseAccountCommand,
                        HotKeyText = "F9",
                        Gesture = new System.Windows.Input.KeyGesture(Key.F9)
                    });

                    col_externalObjects.Add(new RViewModelMenuItem()
                    {
                        Icon = QUARATOR.Controls.Images.Key32X32BitmapImage,
                        ToolTip = "Расчет ключа",
                        ItemCommand = GenerateKeyCommand
                    });

                    col_externalObjects.Add(new RViewModelMenuItem()
                    {
                        Icon = QUARATOR.Controls.Images.DocNew32X32BitmapImage,
                        ToolTip = "Настройка порядка формирования выписки по счету",
                        ItemCommand = ShowPrintAccountInfoCommand,
                    });


                    col_externalObjects.Add(new RViewModelMenuItem()
                    {
                        Icon = QUARATOR.Controls.Images.Information32X32BitmapImage,
                        ToolTip = "Информация по счету",
                        ItemCommand = ShowAccountInfoCommand,
                        HotKeyText = "F6",
                        Gesture = new System.Windows.Input.KeyGesture(Key.F6)
                    });


                }

                return col_externalObjects;
            }


        }

        private bool b_ShowAccountInfo;
        public bool ShowAccountInfo
        {
            get { return b_ShowAccountInfo; }
            private set
            {
                this.b_ShowAccountInfo = value;
                this.RaisePropertyChanged(() => this.ShowAccountInfo);
            }
        }

        private bool b_showAccountAndTarifsInfo;
        public bool ShowAccountAndTarifInfo
        {
            get { return this.b_showAccountAndTarifsInfo; }
            set
            {
                this.b_showAccountAndTarifsInfo = value;
                this.RaisePropertyChanged(() => this.ShowAccountAndTarifInfo);
            }
        }

        private bool showPrintAccountInfo;
        public bool ShowPrintAccountInfo
        {
            get { return showPrintAccountInfo; }
            private set
            {
                this.showPrintAccountInfo = value;
                this.RaisePropertyChanged(() => this.ShowPrintAccountInfo);
            }
        }

        /// <summary>
        /// Create and close share ChangeAccount as their action. Which one runs is decided inside
        /// ChangeAccount by whether the slot has an account, while the two can-execute checks
        /// decide when each button is enabled.
        /// </summary>
        private ICommand _createAccountCommand;
        public ICommand CreateAccountCommand
        {
            get
            {
                if (_createAccountCommand == null)
                    _createAccountCommand = new RDelegateCommand((p) => ChangeAccount(p), (p) => pr_canCreateAccount(p));
                return _createAccountCommand;
            }
        }

        private ICommand _closeAccountCommand;
        public ICommand CloseAccountCommand
        {
            get
            {
                if (_closeAccountCommand == null)
                    _closeAccountCommand = new RDelegateCommand((p) => ChangeAccount(p), (p) => pr_canCloseAccount(p));
                return _closeAccountCommand;
            }
        }

        /// <summary>
        /// Closing requires edit or create mode, a selected slot and StateID other than 3. A slot
        /// that references another contract is closable only while linked (AccountNumberCode ≠ 0).
        /// Other reference slots and the main-group slot (1, or 21 when juridical) are never
        /// closable. Remaining slots qualify when they hold an account that is not closed yet.
        /// </summary>
        private bool pr_canCloseAccount(object obj)
        {
            if (this.ModeOfWork > 0 && this.SelectedAccount != null && this.AgreeVM.StateID != 3)
            {
                if (this.SelectedAccount.ProductAccount.IsReferenceToAnotherContractAccount)
                    return this.SelectedAccount.AccountNumberCode != 0;
                if (this.SelectedAccount.IsRefferenceAccount)
                    return false;
                if ((IsJurAgree && this.SelectedAccount.Acgn == 21) || !IsJurAgree && this.SelectedAccount.Acgn == 1)
                    return false;
                if (this.SelectedAccount.Account != null && this.SelectedAccount.IsClosedAccount == false)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Creation requires edit or create mode, StateID other than 3, and a selected slot that
        /// has no account, is not a reference slot and has no pending deletion. The button caption
        /// is set to the create text when the check passes.
        /// </summary>
        private bool pr_canCreateAccount(object obj)
        {
            if (this.ModeOfWork == 0 || this.AgreeVM.StateID == 3)
                return false;
            if (this.SelectedAccount != null && this.SelectedAccount.Account == null && !this.SelectedAccount.IsRefferenceAccount && this.SelectedAccount.DeletedAccount == null)
            {
                (this.CreateAccountCommand as RDelegateCommand).Text = "Создать";
                return true;
            }
            return false;
        }

        /// <summary>
        /// Empty slots get a new account and filled ones are deleted. The notifications afterwards
        /// refresh bindings that depend on the slot's changed state.
        /// </summary>
        private void ChangeAccount(object p)
        {
            if (((SelectedAccount.Account)) == null)
                CreateAccount();
            else
                DeleteAccount();

            this.RaisePropertyChanged(() => this.SelectedAccount);
            this.RaisePropertyChanged(() => this.SelectedAcountShemaEnabled);
        }

        /// <summary>
        /// Refuses the main-group account (21 when juridical, 1 otherwise) and returns false for
        /// it. Otherwise returns the slot's own delete result; any exception is shown and reported
        /// as false, which AddRefAccount relies on to stop.
        /// </summary>
        private bool DeleteAccount()
        {
            try
            {
                if ((IsJurAgree && this.SelectedAccount.Acgn == 21) || !IsJurAgree && this.SelectedAccount.Acgn == 1)
                    return false;
                return this.SelectedAccount.DeleteAccount();
            }
            catch (RGeneralException ex)
            {
                ShowErrors(ex);
            }
            catch (Exception ex)
            {
                ShowErrors(ex);
            }
            return false;
        }

        /// <summary>
        /// Takes a pooled save provider and begins a transaction bound to the script state, then
        /// asks the selected slot to create its account through that provider. Failures are shown
        /// to the user instead of being rethrown.
        /// </summary>
        private void CreateAccount()
        {
            using (IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider())
            {
                try
                {
                    provider.BeginTransaction(this.ScriptState);
                    this.SelectedAccount.Create(provider, true, true, true);
                    provider.Rollback();
                }
                catch (RGeneralException ex)
                {
                    provider.Rollback();
                    ShowErrors(ex);
                }
                catch (Exception ex)
                {
                    provider.Rollback();
                    REnvironment.Current.ShowExceptionMessage(ex);
                }
            }
        }

        private ICommand _AddRefAccountCommand;
        public ICommand AddRefAccountCommand
        {
            get
            {
                if (_AddRefAccountCommand == null)
                    _AddRefAccountCommand = new RDelegateCommand(() => { this.AddRefAccount(); }, () => { return this.CanAddRefAccount(); });
                return _AddRefAccountCommand;
            }
        }

        /// <summary>
        /// Linking needs edit or create mode, StateID other than 3, and a selected slot with no
        /// account of its own whose product account references another contract. The command
        /// caption is set when the check passes.
        /// </summary>
        private bool CanAddRefAccount()
        {
            if (this.ModeOfWork > 0 && this.SelectedAccount != null && this.AgreeVM.StateID != 3 && this.SelectedAccount != null && this.SelectedAccount.Account == null && this.SelectedAccount.ProductAccount.IsReferenceToAnotherContractAccount)
            {
                (this.AddRefAccountCommand as RDelegateCommand).Text = "Выбрать счет для привязки";
                return true;
            }
            return false;
        }

        /// <summary>
        /// A slot already linked to an account is first unlinked through DeleteAccount, and the
        /// search is started only if that succeeds. An unlinked slot goes straight to the search.
        /// </summary>
        private void AddRefAccount()
        {
            if(this.SelectedAccount.ProductAccount.IsReferenceToAnotherContractAccount)
            {
                if (this.SelectedAccount.AccountNumberCode != 0)
                {
                    if (DeleteAccount())
                    {
                        this.AddReferenceAccount();
                    }
                }
                else this.AddReferenceAccount();
            }
        }

        private void AddReferenceAccount()
        {
            this.OperationEngineHelper.StartBankOperation(this.AddrefAccountOperation, this.AddrefAccountOperationParameters, this.AddrefAccountOperationTerminated);
        }

        /// <summary>
        /// Applies the account chosen in the reference-account search. It loads the account by the
        /// returned ID and copies its ID, name and currency into the selected slot. If the
        /// selection meanwhile moved to a slot that no longer references another contract, an
        /// exception is raised instead. The handler always detaches itself in the finally block.
        /// </summary>
        protected virtual void AddrefAccountOperationTerminated(IActivity sender)
        {
            try
            {
                var operationresult = sender.Result.ResultObject as IBankOperationResult;
                // A null or zero result means no account was chosen, so the link is left unchanged.
                if (operationresult != null && Convert.ToDecimal(operationresult.Value) != 0)
                {
                    var val = operationresult.Value;
                    if (this.SelectedAccount != null && this.SelectedAccount.ProductAccount.IsReferenceToAnotherContractAccount)
                    {
                        var selacc = RAccountManager.GetAccountByID(Convert.ToDecimal(val));
                        selacc.Load();
                        this.SelectedAccount.AccountNumberCode = selacc.ID;
                        this.SelectedAccount.AccountName = selacc.Name;
                        this.SelectedAccount.CurrCode = selacc.Currency.ID;
                        
                        this.RaisePropertyChanged(() => this.SelectedAccount);
                        this.RaisePropertyChanged(() => this.SelectedAccount.AccountName);
                        this.RaisePropertyChanged(() => this.SelectedAccount.CurrCode);
                    }
                    else throw new Exception("Изменился выбранный счет " + this.SelectedAccount.ProductAccount.IsReferenceToAnotherContractAccount);
                }
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                sender.Terminated -= new TerminateEventHandler(this.AddrefAccountOperationTerminated);
            }
        }

        private ITypicalOperation u_AddrefAccountOperation;
        /// <summary>
        /// Chosen on first read, by IsJurAgree at that moment, between the juridical and the
        /// regular reference-account operations, and cached afterwards.
        /// </summary>
        public ITypicalOperation AddrefAccountOperation
        {
            get
            {
                if (u_AddrefAccountOperation == null)
                {
                    if (this.IsJurAgree)
                        u_AddrefAccountOperation = REnvironment.Current.SystemPreferences.TypicalOperationManager.GetTypicalOperation(TypicalOperationSystemName.CREATE_REFERENCE_JURIDIC_RELATION_ACCOUNT);
                    else
                        u_AddrefAccountOperation = REnvironment.Current.SystemPreferences.TypicalOperationManager.GetTypicalOperation(TypicalOperationSystemName.CREATE_REFERENCE_RELATION_ACCOUNT);
                }
                return u_AddrefAccountOperation;
            }
        }

        /// <summary>
        /// Builds the search filter for a reference account. b is true when the product account
        /// both references another contract and references a parent balance account. The juridical
        /// branch narrows by the base agreement (when b) or excludes this agreement ("~!" + ID). It
        /// also sends the owner and, when set, the juridical agreement, then currency, scdelist and
        /// the FindLinkAccMode filter.
        /// </summary>
        public RNamedNullableValueListBase AddrefAccountOperationParameters
        {
            get
            {
                RNamedNullableValueListBase param = new ActivityParameters();
                bool b = SelectedAccount.ProductAccount.IsReferenceToAnotherContractAccount && SelectedAccount.ProductAccount.IsReferenceParentBalanceAccount;
                if (IsJurAgree)
                {
                    if (b && ((IDependentAgree)this.AgreeVM).BaseAgree != null)
                        param.Add("agreelist", "~" + ((IDependentAgree)this.AgreeVM).BaseAgree.ID);
                    else
                        param.Add("agreelist", "~!" + this.AgreeVM.ID);
                    if (this.AgreeVM.JuridicalAgreementID > 0)
                        param.Add("jpidlist", this.AgreeVM.OwnerID + "," + this.AgreeVM.JuridicalAgreementID);
                    else
                        param.Add("jpidlist", this.AgreeVM.OwnerID);
                    if (SelectedAccount.ProductAccount.Currency != null)
                        param.Add("currlist", "~" + SelectedAccount.ProductAccount.Currency.ID);
                    param.Add("scdelist", "~1");
                    if ((FindLinkAccMode ?? 0) == 0) param.Add("sbcd_id", RegistrationDepartment.Bank.ID);
                    else if (FindLinkAccMode == 1) param.Add("sbcd_id", "~" + RegistrationDepartment.Bank.ID);
                    else if (FindLinkAccMode == 2) param.Add("owid_id", RegistrationDepartment.ID);
                    else if (FindLinkAccMode == 3) param.Add("owid_id", "~" + RegistrationDepartment.ID);
                }
                else
                {
                    // With a main link, b limits the search to that agreement. Otherwise the main
                    // link is sent, plus a second agreelist entry taken from LinkAccAgreeList when
                    // one matches the selected slot.
                    if (this.AgreeId_MainLink != 0)
                    {
                        if (b)
                            param.Add("agreelist", "~" + this.AgreeId_MainLink);
                        else
                        {
                            param.Add("agreelist", this.AgreeId_MainLink.ToString());
                            string el = this.GetLinkAccFromAgreeList(this.LinkAccAgreeList);
                            if (!string.IsNullOrEmpty(el))
                                param.Add("agreelist", el);
                        }
                    }
                    else
                    {
                        // Without a main link, the base agreement is used when b and a base
                        // exists. Otherwise this agreement is excluded and a matching
                        // LinkAccAgreeList entry is added.
                        if (b && ((IDependentAgree)this.AgreeVM).BaseAgree != null)
                            param.Add("agreelist", "~" + ((IDependentAgree)this.AgreeVM).BaseAgree.ID);
                        else
                        {
                            param.Add("agreelist", "~!" + this.AgreeVM.ID);
                            var link_acc = this.GetLinkAccFromAgreeList(this.LinkAccAgreeList);
                            if (!string.IsNullOrEmpty(link_acc))
                                param.Add("agreelist", link_acc);
                        }
                    }
                    param.Add("clientlist", this.AgreeVM.Owner.ID);
                    if (SelectedAccount.ProductAccount.Currency != null)
                        param.Add("currlist", "~" + SelectedAccount.ProductAccount.Currency.ID);
                    param.Add("scdelist", "~1");
                    // The account-group filter is added only when the slot does not reference a
                    // parent balance account.
                    if (!b)
                        param.Add("acgnlist", "~1");

                    // Balance filters are tried in order. A parent-type reference with a balance
                    // number sends bpgilist; a plain balance number sends bacc. Failing both, the
                    // product's other-contract groups are joined with commas, so groups "10" and
                    // "12" become "~10,12" in bpgilist.
                    if (b && SelectedAccount.ProductAccount.IsReferenceParentTypeAccount && !string.IsNullOrEmpty(SelectedAccount.ProductAccount.BalanceAccountNumber))
                        param.Add("bpgilist", "~" + SelectedAccount.ProductAccount.BalanceAccountNumber);
                    else if (b && !string.IsNullOrEmpty(SelectedAccount.ProductAccount.BalanceAccountNumber))
                        param.Add("bacc", "~" + SelectedAccount.ProductAccount.BalanceAccountNumber);
                    else if(this.SelectedAccount.ProductAccount.IsReferenceToAnotherContractAccount && this.SelectedAccount.ProductAccount.ProductGroupListOtherContract.Count>0)
                    {
                        string bpgi = string.Join(",", this.SelectedAccount.ProductAccount.ProductGroupListOtherContract.Select(i => i.StringID));
                        param.Add("bpgilist", "~" + bpgi);
                    }
                    if ((FindLinkAccMode ?? 0) == 0) param.Add("sbcd_id", RegistrationDepartment.Bank.ID);
                    else if (FindLinkAccMode == 1) param.Add("sbcd_id", "~" + RegistrationDepartment.Bank.ID);
                    else if (FindLinkAccMode == 2) param.Add("owid_id", RegistrationDepartment.ID);
                    else if (FindLinkAccMode == 3) param.Add("owid_id", "~" + RegistrationDepartment.ID);
                }

                return param;
            }
        }

        /// <summary>
        /// Reads entries of the form "value^group^currency" separated by ';'. It returns the value
        /// of the first entry whose group equals the selected slot's Acgn (or is empty or "0"),
        /// whose currency equals its CurrCode (or is "0"), and whose value is neither empty nor
        /// "0". For Acgn 1 and CurrCode 5, "0^1^5;77^0^5" skips the first entry for its "0" value
        /// and returns "77". Each entry needs at least three fields. Returns null when nothing
        /// matches.
        /// </summary>
        private string GetLinkAccFromAgreeList(string linkAccAgreeList)
        {
            if (!string.IsNullOrEmpty(linkAccAgreeList))
            {
                string[] accArr = linkAccAgreeList.Split(new char[] { ';' });
                foreach (var item in accArr)
                {
                    string[] itArr = item.Split(new char[] { '^' });
                    if (this.SelectedAccount.Acgn.ToString() == itArr[1] || string.IsNullOrEmpty(itArr[1]) || itArr[1] == "0")
                        if (this.SelectedAccount.CurrCode.ToString() == itArr[2] || itArr[2] == "0")
                            if (!string.IsNullOrEmpty(itArr[0]) && itArr[0] != "0")
                                return itArr[0];
                }
            }
            return null;
        }

        /// <summary>
        /// Called during CreateAgree. Only the first slot that references another contract is
        /// processed: the service looks up an account for the owner and agreement currency, and a
        /// non-zero ACNC links it. The method returns after that first slot whether or not an
        /// account was found.
        /// </summary>
        private void openRefAccountIfOnlyOneAgreeExist(IRSaveProvider pconnection)
        {
            foreach (var item in this.AgreeVM.АgreeAccountCollection)
            {
                if (item.ProductAccount.IsReferenceToAnotherContractAccount)
                {
                    var service = new OpenRefAccountAdapter(AgreeVM.OwnerID, AgreeVM.CURC);
                    service.Execute(pconnection);
                    if (service.ACNC != 0)
                    {
                        item.AccountNumberCode = service.ACNC;
                        item.AccountName = service.ACCN;
                        item.CurrCode = AgreeVM.CURC;
                    }
                    return;
                }
            }
        }

        /// <summary>
        /// Service call with inputs CLID (client) and ACRC (currency); ACNC and ACCN come back as
        /// output parameters.
        /// </summary>
        [RServiceName("AC.GETMAINACCOUTN_FORREFACCOUNT", AutoAddErrorParam = false)]
        private class OpenRefAccountAdapter : RExecServiceAdapter
        {
            [RServiceProperty("CLID")]
            public decimal CLID { get; private set; }

            [RServiceProperty("ACRC")]
            public decimal ACRC { get; private set; }

            [RServiceProperty("ACNC", OutDbType = DbParameterType.NUMBER_20, Direction = ParameterDirection.Output)]
            public decimal ACNC { get; set; }

            [RServiceProperty("ACCN", OutDbType = DbParameterType.STRING, Direction = ParameterDirection.Output, Size = 32000)]
            public string ACCN { get; set; }

            public OpenRefAccountAdapter(decimal clid, decimal acrc)
            {
                CLID = clid;
                ACRC = acrc;
            }
        }

        /// <summary>
        /// A new command object is created on every read.
        /// </summary>
        public ICommand GenerateKeyCommand
        {
            get
            {
                return new RDelegateCommand(() => { GenerateKey(); }, () => { return CanGenerateKey(); });
            }
        }

        /// <summary>
        /// Confirms first when the account has turnover, with No aborting. If both the slot's name
        /// and the account's name are empty, the account number is reformed first; failures are
        /// wrapped in error L1228. The key is then computed from the current name and the
        /// settlement bank's BIK. It is stored on the slot and the account, and copied to every
        /// reference slot pointing at the same account code.
        /// </summary>
        private void GenerateKey()
        {
            try
            {
                if ((this.SelectedAccount.IsHasTurnover) && (ShowMessageWindow("По счёту зафиксированы обороты! Продолжить?", "Предупреждение", MessageBoxServiceButton.YesNo, MessageBoxServiceImage.Information) == MessageBoxServiceResult.No))
                    return;
                if (string.IsNullOrEmpty(SelectedAccount.AccountName) && string.IsNullOrEmpty(this.SelectedAccount.Account.Name))
                {
                    try
                    {
                        RErrorCollection errors = new RErrorCollection();
                        using (IRSaveProvider connection = REnvironment.Current.SaveProviderPool.GetProvider())
                        {
                            this.SelectedAccount.ReformAccountNumber(connection, this.AgreeVM.IDLimit, this.AgreeId_MainLink);
                        }
                    }
                    catch (Exception ex)
                    {
                        throw new RGeneralException("L1228", SelectedAccount.AccountName + " " + ex);
                    }
                }
                string st = SelectedAccount.Account.GenerateAccountKey(SelectedAccount.AccountName, SelectedAccount.Account.SettlementBank.BIK, AccountLocationType.UBD);
                SelectedAccount.AccountName = st;
                SelectedAccount.Account.Name = st;
                foreach (var item in this.AgreeVM.АgreeAccountCollection)
                {
                    if (item.ProductAccount.ReferenceAccountTypeID != null && item.AccountNumberCode == this.SelectedAccount.AccountNumberCode)
                    {
                        item.AccountName = st;
                    }
                }
            }
            catch (RGeneralException ex)
            {
                ShowErrors(ex);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString(), "Ошибка формирование ключа в номере счета");
            }
        }

        /// <summary>
        /// Allowed in edit or create mode, with StateID other than 3, for a slot holding an open,
        /// non-reference account with an editable name, and when ChangeACCNNotPermiss is off. The
        /// name must be empty or consist of at least nine digits only: "123456789" passes, while
        /// "12345678" and "1234A6789" fail.
        /// </summary>
        private bool CanGenerateKey()
        {
            Regex regNumberOfAccounts = new Regex(@"^\d{9,}$", RegexOptions.Singleline | RegexOptions.IgnoreCase);
            if (this.ModeOfWork > 0 && this.AgreeVM.StateID != 3 && this.SelectedAccount != null && this.SelectedAccount.Account != null)
                if ((String.IsNullOrEmpty(SelectedAccount.AccountName) || regNumberOfAccounts.IsMatch(SelectedAccount.AccountName))
                    && this.SelectedAccount.IsClosedAccount == false
                    && this.SelectedAccount.IsRefferenceAccount == false
                    && this.SelectedAccount.IsEditableNameAccount == true
                    && !this.ChangeACCNNotPermiss)
                    return true;
            return false;
        }

        private ICommand showAccountInfoCommand;
        public ICommand ShowAccountInfoCommand
        {
            get
            {
                if (showAccountInfoCommand == null)
                    showAccountInfoCommand = new RDelegateCommand(() => { this.pr_showAccountInfo(); }, () => { return this.pr_canShowAccountInfo(); });
                return showAccountInfoCommand;
            }
        }

        /// <summary>
        /// The info panel needs a selected slot and either a derived screen that binds responsible
        /// users or a metric on the product account.
        /// </summary>
        private bool pr_canShowAccountInfo()
        {
            return SelectedAccount != null && (this.CanBindResponceUser || this.SelectedAccount.ProductAccount.Metric != null);
        }

        /// <summary>
        /// Flips the panel flag and IsLongAction together, so a second invocation restores both to
        /// their earlier values.
        /// </summary>
        private void pr_showAccountInfo()
        {
            this.ShowAccountInfo = !this.ShowAccountInfo;
            this.IsLongAction = !this.IsLongAction;
        }

        private ICommand showPrintAccountInfoCommand;
        public ICommand ShowPrintAccountInfoCommand
        {
            get
            {
                if (showPrintAccountInfoCommand == null)
                    showPrintAccountInfoCommand = new RDelegateCommand(() => { this.pr_showPrintAccountInfo(); }, () => { return this.pr_canShowPrintAccountInfo(); });
                return showPrintAccountInfoCommand;
            }
        }

        /// <summary>
        /// Statement print settings are offered only for slots in groups 1 or 21, the main-account
        /// groups used elsewhere in this class.
        /// </summary>
        private bool pr_canShowPrintAccountInfo()
        {
            return SelectedAccount != null && (SelectedAccount.Acgn == 1 || SelectedAccount.Acgn == 21);
        }

        private void pr_showPrintAccountInfo()
        {
            this.ShowPrintAccountInfo = !this.ShowPrintAccountInfo;
            this.IsLongAction = !this.IsLongAction;
        }

        /// <summary>
        /// Schema editing is off when account name changes are forbidden, in view mode, with no
        /// selection, for a closed account, or at StateID 3. It is also off for a slot without an
        /// account whose product disables schema linking on opening, and for reference slots.
        /// </summary>
        public bool SelectedAcountShemaEnabled
        {
            get
            {
                if (this.ChangeACCNNotPermiss || this.IsViewMode || this.SelectedAccount == null || this.SelectedAccount.IsClosedAccount || this.AgreeVM.StateID == 3)
                    return false;
                if (this.SelectedAccount.Account == null && this.SelectedAccount.ProductAccount.IsDisableLinkSchemaOnOpeningContract)
                    return false;
                if (this.SelectedAccount.IsRefferenceAccount)
                    return false;
                return true;
            }
        }

        #region SetUpTariff

        private ICommand _setupTariffCommand;
        public ICommand SetUpTariffCommand
        {
            get
            {
                if (_setupTariffCommand == null)
                    _setupTariffCommand = new RDelegateCommand(() => { this.setUpTariff(); }, () => { return this.canSetUpTariff(); });
                return _setupTariffCommand;
            }
        }

        /// <summary>
        /// Opens the tariff window modally for the selected slot. The context and window are kept
        /// in fields so m_tariffView_Closing and closeTarifWindow can reach the same pair.
        /// </summary>
        private void setUpTariff()
        {
            lContext = new _RTarifSchemaViewModel(this.SelectedAccount, this);
            m_tariffView = new QUARATOR.Agree.DALDAVEL.Agree.AgreeEditView.AccountsAndTarrifsView();
            m_tariffView.Closing += new System.ComponentModel.CancelEventHandler(m_tariffView_Closing);
            m_tariffView.DataContext = lContext;
            m_tariffView.ShowDialog();
        }

        private AccountsAndTarrifsView m_tariffView;
        private _RTarifSchemaViewModel lContext;

        /// <summary>
        /// Closes the tariff context when the user closes the window, then detaches itself.
        /// </summary>
        private void m_tariffView_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            lContext.Close();
            this.m_tariffView.Closing -= new System.ComponentModel.CancelEventHandler(this.m_tariffView_Closing);
        }

        /// <summary>
        /// Tariffs can be set up for a selected, non-reference slot in edit or create mode.
        /// </summary>
        private bool canSetUpTariff()
        {
            if (this.SelectedAccount != null && this.ModeOfWork > 0 && !this.SelectedAccount.IsRefferenceAccount)
                return true;
            return false;
        }

        private ICommand _cloaseTariffWindowCommand;
        public ICommand CloseTariffWindowCommand
        {
            get
            {
                if (_cloaseTariffWindowCommand == null)
                    _cloaseTariffWindowCommand = new RDelegateCommand(() => { this.closeTarifWindow(); });
                return _cloaseTariffWindowCommand;
            }
        }
        /// <summary>
        /// Needs a window opened by setUpTariff first. The Closing handler is detached before Close
        /// so the context's Close runs only once.
        /// </summary>
        public void closeTarifWindow()
        {
            lContext.Close();
            this.m_tariffView.Closing -= new System.ComponentModel.CancelEventHandler(this.m_tariffView_Closing);
            this.m_tariffView.Close();
        }

        #endregion SetUpTariff

        #region Commands

        /// <summary>
        /// Creates the agreement only when it is new and has no ID yet; an existing agreement
        /// passes straight through. If the ID is still not positive afterwards, an error is raised
        /// so callers never continue with an unsaved agreement.
        /// </summary>
        public void MakeNewAgree()
        {
            if (AgreeVM.ID == 0 && AgreeVM.New)
            {
                CreateAgree(null);
            }
            if (AgreeVM.ID <= 0)
            {
                throw new RGeneralException("Ошибка формирования договора");
            }
        }


        /// <summary>
        /// Builds the template agreement. It creates and reloads the agreement on a read-committed
        /// transaction, saves its virtual tables and loads its accounts. It then links an available
        /// reference account, records the bank, enables number regeneration and copies values from
        /// a source agreement. Any exception rolls back, clears IsLongAction and is rethrown.
        /// </summary>
        protected virtual void CreateAgree(object p)
        {
            using (IRSaveProvider connection = REnvironment.Current.SaveProviderPool.GetProvider())
            {
                lock (connection)
                {
                    try
                    {
                        REnvironment.Current.Protocol.PutDebugMessage("Договор " + this.AgreeVM.ID.ToString() + " Старт формирования шаблона договора");
                        connection.BeginTransaction(this.ScriptState, TransactionOptions.MakeReadCommitted);
                        // Constructor agreements take their options XML before Create, so creation
                        // can use it.
                        if (IsConstructorsAgree && !string.IsNullOrEmpty(XMLOptionString))
                        {
                            AgreeVM.XMLOptionString =  XMLOptionString;
                        }
                        AgreeVM.Create(connection, true);
                        REnvironment.Current.Protocol.PutDebugMessage("Договор " + this.AgreeVM.ID.ToString() + "Загрузка шаблона договора");
                        AgreeVM.Load(connection);
                        AgreeVM.SaveVirtualTables(this.ScriptState);
                        REnvironment.Current.Protocol.PutDebugMessage("Договор " + this.AgreeVM.ID.ToString() + "Загрузка коллекции счетов");
                        AgreeVM.АgreeAccountCollection.Load();

                        foreach (RAgreeAccount item in AgreeVM.АgreeAccountCollection)
                        {
                            // Accounts loaded from the template are marked new so a later save
                            // treats them as accounts still to be opened.
                            if (item.Account != null)
                                item.Account.New = true;
                            RAccountTariffCollection tarifColl = item.Tariffs;
                            if (tarifColl != null)
                            {
                                foreach (RTarif tarif in tarifColl)
                                {
                                    var shemas = tarif.Shemas;
                                }
                            }
                        }
                        this.SelectedAccount = this.AgreeVM.АgreeAccountCollection.FirstOrDefault();
                        openRefAccountIfOnlyOneAgreeExist(connection);
                        // Recording the bank here lets later department changes be compared
                        // against it (see the CreateDepartment branch).
                        this.m_accountBankID = this.AgreeVM.CreateDepartment.Bank.ID;
                        // Set before SetValuesFromAnotherAgree, so values copied there, such as
                        // JuridicalAgreementID, can already trigger agreement number regeneration.
                        this.isCreateAgree = true;
                        RaisePropertyChanged(() => this.AgreeVM.New);
                        RaisePropertyChanged(() => MainAgreeAccount);
                        this.AfterCreateAgreeCommand();
                        this.SetValuesFromAnotherAgree();
                        RaisePropertyChanged(() => CurentPercentRate);
                        this.RaisePropertyChanged(() => this.AgreeVM);
                        connection.Rollback();
                        this.AgreeVM.SaveVirtualTables(this.ScriptState);
                        this.IsLongAction = false;
                    }
                    catch (Exception exc)
                    {
                        connection.Rollback();
                        this.IsLongAction = false;
                        throw exc;
                    }
                }
            }
        }

        /// <summary>
        /// Empty hook that runs after the template agreement and its accounts are ready but before
        /// values are copied from a source agreement.
        /// </summary>
        protected virtual void AfterCreateAgreeCommand()
        {
        }

        /// <summary>
        /// Runs only when SourceAgree is positive. It loads that agreement and copies parts chosen
        /// by SourceAgreeParam. CMPC_JAID copies legal unit and juridical agreement, and DTEX
        /// copies the end date. When TAGO is absent, the access group is reset to the unset item
        /// with ID 0. For example, "CMPC_JAID,DTEX" copies unit, juridical agreement and end date
        /// and resets the access group.
        /// </summary>
        protected virtual void SetValuesFromAnotherAgree()
        {
            if(this.SourceAgree>0)
            {
                RBaseAgree sourceAgr = new RBaseAgree(this.SourceAgree);
                sourceAgr.Load();
                if(this.SourceAgreeParam.Contains("CMPC_JAID"))
                {
                    this.AgreeVM.LegalUnitCode = sourceAgr.LegalUnitCode;
                    this.AgreeVM.JuridicalAgreementID = sourceAgr.JuridicalAgreementID;
                }
                if (this.SourceAgreeParam.Contains("DTEX"))
                {
                    this.AgreePeriod.AgreeDeActivateDate = sourceAgr.AgreeDeActivateDate;
                }
                if (!this.SourceAgreeParam.Contains("TAGO"))
                {
                    this.AgreeVM.AccessGroup = new RStandardCollectionItem(0, "0", "<не задано>", "<не задано>");
                }
            }
        }

        /// <summary>
        /// Empty hook called first in SaveAgree with the same provider; an exception thrown here
        /// aborts the save before anything is written.
        /// </summary>
        public virtual void ControlBeforeSaving(IRSaveProvider connection)
        {
        }

        /// <summary>
        /// For an agreement not yet past StateID 0, the user chooses. Yes saves it in its own
        /// committed transaction and closes with USER_BREAK. No closes with USER_CANCEL. Cancel
        /// keeps the screen open. A failed save rolls back, shows the errors and leaves the screen
        /// open. Agreements with a higher state close directly with USER_CANCEL.
        /// </summary>
        protected override void OnCloseCommand()
        {
            if (this.AgreeVM.StateID < 1)
            {
                MessageBoxServiceResult res = ShowMessageWindow("Будет прервано заведение договора! Операция может быть сохранена для дальнейшего продолжения работы.\r\nВыполнить ?", "Отмена", MessageBoxServiceButton.YesNoCancel, MessageBoxServiceImage.Question);
                if (res == MessageBoxServiceResult.Yes)
                {
                    IRSaveProvider connection = REnvironment.Current.SaveProviderPool.GetProvider();
                    try
                    {
                        ErrorCollection.Clear();
                        connection.BeginTransaction(this.ScriptState, TransactionOptions.MakeReadCommitted);
                        this.SaveAgree(connection);
                        connection.Commit();
                        this.ErrorCollection.Add(RError.USER_BREAK);
                        base.OnCloseCommand();
                    }
                    catch (Exception exc)
                    {
                        connection.Rollback();
                        ShowErrors(exc);
                    }
                }
                else if (res == MessageBoxServiceResult.No)
                {
                    this.ErrorCollection.Clear();
                    this.ErrorCollection.Add(RError.USER_CANCEL);
                    base.OnCloseCommand();
                    return;
                }
            }
            else
            {
                this.ErrorCollection.Clear();
                this.ErrorCollection.Add(RError.USER_CANCEL);                
                base.OnCloseCommand();
            }
        }



        /// <summary>
        /// Regenerates the agreement name from the product's number template, but only after
        /// CreateAgree has run. Failures are attached to the Name property and shown, not rethrown,
        /// so the triggering property change itself still completes.
        /// </summary>
        private void reformAgreeNumber()
        {
            if (isCreateAgree)
            {
                try
                {
                    RChangeAgreeNumberAdapter ServiceAdapter = null;
                    // Every value that can affect the number goes into one '^'-separated key/value
                    // string. Changing the owner from 10 to 11, for instance, turns "CLID^10" into
                    // "CLID^11", which makes the string differ and causes a new service call.
                    string AgreeNumberCreateParameters = "OBJ_ID^" + this.AgreeVM.ID + "^" +
                                                         "MBID^" + AgreeVM.ID + "^" +
                                                         "LinkOBJ_ID^" + this.AgreeId_MainLink + "^" +
                                                         "Link_AGID^" + this.AgreeId_MainLink + "^" +
                                                         "PereZak_AGID^" + this.AgreeId_CloseLink + "^" +
                                                         "CMPC^" + this.AgreeVM.LegalUnitCode + "^" +
                                                         "CLID^" + this.AgreeVM.OwnerID + "^" +
                                                         "AGTP^" + this.AgreeVM.AGTP + "^" +
                                                         "OWID^" + this.AgreeVM.CreateDepartment.ID + "^" +
                                                         "JAID^" + AgreeVM.JuridicalAgreementID + "^" +
                                                         "BACP^" + AgreeVM.BankProduct.TypicalAgreeCategoryID;
                    // Skipped when the product has no template or the string equals the one behind
                    // the current number, so repeated notifications with unchanged values do not
                    // call the service.
                    if (!String.IsNullOrEmpty(AgreeVM.BankProduct.AgreeNumberTemplate) && agreeNumberCreateParameters != AgreeNumberCreateParameters)
                    {
                        if (ServiceAdapter == null)
                        {
                            ServiceAdapter = new RChangeAgreeNumberAdapter(ScriptState.ODDT, AgreeNumberCreateParameters, AgreeVM.BankProduct.AgreeNumberTemplate, agreeNumberCacheSEQ);
                        }
                        ServiceAdapter.P_ERROR = null;
                        ServiceAdapter.P_ERROR_PARAM = null;
                        ServiceAdapter.sVarList = AgreeNumberCreateParameters;
                        ServiceAdapter.Execute();
                        if (!string.IsNullOrEmpty(ServiceAdapter.P_ERROR))
                        {
                            throw new RGeneralException(new RErrorCollection(ServiceAdapter.P_ERROR, ServiceAdapter.P_ERROR_PARAM));
                        }
                        // The cache value, the new name and the parameter string are stored only
                        // after a call without error, so a failed call is retried on the next
                        // change.
                        this.agreeNumberCacheSEQ = ServiceAdapter.sCacheSEQ;
                        this.AgreeVM.Name = ServiceAdapter.sOut;
                        agreeNumberCreateParameters = AgreeNumberCreateParameters;
                    }
                }
                catch (RGeneralException ex)
                {
                    this.AddError("Name", ex.Message);
                    ShowErrors(ex.ErrorCollection);
                }
                catch (Exception ex)
                {
                    this.AddError("Name", ex.Message);
                    ShowErrors(ex);
                }
            }
        }

        /// <summary>
        /// Does nothing for an agreement without a positive ID. Otherwise it reforms all account
        /// numbers relative to the main link. cancelRefAccounts and refreshByDate are passed
        /// through from the department and period handlers, and errors are shown instead of thrown.
        /// </summary>
        private void ReformAccountNumber(bool cancelRefAccounts, bool refreshByDate = false)
        {

            try
            {
                if (AgreeVM.ID <= 0)
                {
                    return;
                }

                AgreeVM.АgreeAccountCollection.ReformAccountsNumber(AgreeId_MainLink, cancelRefAccounts, refreshByDate);
            }
            catch (Exception ex)
            {
                ShowErrors(ex);
            }

        }


        protected override void OnOkCommand()
        {
            base.OnOkCommand();
        }

        /// <summary>
        /// The agreement and its dependents are written on the same provider before the base class
        /// finishes its own save.
        /// </summary>
        protected override void VirtOnSave(IRSaveProvider provider, object okCommandParam)
        {
            SaveAgree(provider);
            base.VirtOnSave(provider, okCommandParam);
        }

        /// <summary>
        /// Writes the agreement in a fixed order under the save lock: ControlBeforeSaving, the
        /// agreement, responsible-user links, the operation document, the card, constructor
        /// options, then the created flag, activity AgreeID and changed operation parameters.
        /// Handlers are silenced throughout. On failure AgreeIsCreated goes back to 0 and the
        /// exception is rethrown.
        /// </summary>
        public virtual void SaveAgree(IRSaveProvider provider)
        {
            lock (m_syncChanveAccountNumberObject)
            {
                try
                {
                    b_safeStarted = true;
                    this.ControlBeforeSaving(provider);
                    // The selection is cleared before saving, which also refreshes schema
                    // availability.
                    this.SelectedAccount = null;
                    AgreeVM.Save(provider);
                    this.SaveMerticInDopInfo = true;
                    RaisePropertyChanged(() => this.SaveMerticInDopInfo);
                    if (this.CanBindResponceUser)
                        this.MainAgreeAccount.Account.SaveObjectLinksOnly(provider);
                    // The first save creates an operation document whose primary object is this
                    // agreement. Later saves repoint and resave the existing first document with
                    // the agreement's current ID, type and creating department.
                    if (ScriptState.BankOperation.OperationDocuments.Count == 0)
                    {
                        var draftoper = new QUARATOR.BankOperation.RDraftOperationDocument
                        {
                            PrimaryObjectID = AgreeVM.ID,
                            PrimaryObjectBaseTypeID = AgreeVM.TypeID,
                            PrimaryObjectDivisionID = AgreeVM.CreateDepartmentID
                        };
                        var oper = (QUARATOR.BankOperation.ROperationDocument)ScriptState.CreateOperationDocument(draftoper);
                        oper.Save(provider);
                        oper.CompleteElement(provider);
                    }
                    else
                    {
                        var draftoper = ScriptState.BankOperation.OperationDocuments[0];
                        draftoper.PrimaryObjectID = AgreeVM.ID;
                        draftoper.PrimaryObjectBaseTypeID = AgreeVM.TypeID;
                        draftoper.PrimaryObjectDivisionID = AgreeVM.CreateDepartmentID;
                        ((QUARATOR.BankOperation.ROperationDocument)draftoper).Save(provider);
                        ((QUARATOR.BankOperation.ROperationDocument)draftoper).CompleteElement(provider);
                    }
                    // A card is saved only when it exists, saving is wanted and it is marked as
                    // created. If the product requires a card and none has been saved yet (null or
                    // ID 0), the save fails with a message asking to create one.
                    if (Card != null && NeedSaveCard && CardIsCreated)
                    {
                        Card.Save(provider);
                    }
                    else if (AgreeVM.BankProduct.PosibleLinkingCard == RPosibleLinkingCard.Only)
                    {
                        if (Card == null || Card.ID == 0)
                        {
                            throw new RGeneralException("Необходимо создать карту");
                        }
                    }
                    if (IsConstructorsAgree)
                    {
                        Finished = true;
                        if (AgreeAddInfoOptionObject != null)
                        {
                            AgreeAddInfoOptionObject.Save(provider);
                        }
                    }
                    // The flag is written before the parameter collection is checked for changes,
                    // so a newly created or updated AgreeIsCreated parameter can be persisted by
                    // the same save.
                    this.AgreeIsCreated = 1;
                    ((RBaseAgreeActivity)this.Activity).AgreeID.Value = AgreeVM.ID;
                    if (this.ScriptState.BankOperation.Parameters.Changed)
                        ((IRCollection)this.ScriptState.BankOperation.Parameters).Save(provider);
                }
                catch (RGeneralException exc)
                {
                    this.AgreeIsCreated = 0;
                    throw exc;
                }
                catch (Exception exc)
                {
                    // An exception carrying a decimal account ID under the "delete" key undoes the
                    // pending deletion on every slot whose deleted account has that ID before the
                    // exception is rethrown.
                    if (exc.Data.Contains("delete"))
                    {
                        {
                            decimal? acc = exc.Data["delete"] as decimal?;
                            if (acc.HasValue)
                            {
                                var tmp = this.AgreeVM.АgreeAccountCollection.Where(t => t.DeletedAccount != null && t.DeletedAccount.ID == acc.Value).ToList();
                                foreach (var item in tmp)
                                {
                                    item.CancelDeleteAccount();
                                }
                            }
                        }
                    }
                    this.AgreeIsCreated = 0;
                    throw exc;
                }
                finally
                {
                    // Both flags are reset whatever the outcome, so handlers resume and Finished
                    // is false after every save attempt.
                    this.Finished = false;
                    b_safeStarted = false;
                }
            }
        }

        public override IErrorCollection Validate(IRSaveProvider provider)
        {
            return base.Validate(provider);
        }

        /// <summary>
        /// Collects errors from the agreement, from the period and special parameters (only when
        /// already built, so validation does not create them), and from every account slot. For
        /// products that allow or require a card, it wraps the card context's error collection
        /// between OnStartSaveAgree and OnFinishSaveAgree. The base validation runs last.
        /// </summary>
        protected override void OnValidate()
        {
            if (AgreeVM != null)
                ErrorCollection.AddRange(this.AgreeVM.Validate());
            if (this.agreePeriod != null)
                ErrorCollection.AddRange(this.AgreePeriod.Validate());
            if (this.specialParamsContext != null)
                ErrorCollection.AddRange(this.SpecialParamsContext.Validate());
            foreach (RAgreeAccount acc in AgreeVM.АgreeAccountCollection)
                ErrorCollection.AddRange(acc.Validate());

            //обработка ошибок по карте
            if (AgreeVM.BankProduct.PosibleLinkingCard == RPosibleLinkingCard.ProductMeta || AgreeVM.BankProduct.PosibleLinkingCard == RPosibleLinkingCard.Only)
            {
                this._AgreeCardContext.OnStartSaveAgree();
                if (this._AgreeCardContext.ErrorCollection != null)
                {
                    ErrorCollection.AddRange(this._AgreeCardContext.ErrorCollection);
                }

                this._AgreeCardContext.OnFinishSaveAgree();


            }

            base.OnValidate();
        }

        /// <summary>
        /// Adds per-property checks to the base result. The three organisation-chain selections are
        /// required only for non-juridical agreements, and a natural-person client is always
        /// required. For non-juridical agreements the identity document must exist, be active and
        /// have a type allowed for agreements, checked in that order with only the first failure
        /// reported.
        /// </summary>
        protected override IErrorCollection VirtCheckValue(string propName, object propValue)
        {
            var errColl = base.VirtCheckValue(propName, propValue);
            switch (propName)
            {
                case "SelectedClientOrganisation":
                    if (!IsJurAgree && SelectedClientOrganisation == null)
                        errColl.Add(new RError("TEXT", "Не задана клиентская организация"));
                    break;
                case "SelectedLegalUnit":
                    if (!IsJurAgree && SelectedLegalUnit == null)
                        errColl.Add(new RError("TEXT", "Не задано подразделение клиентской организации"));
                    break;
                case "SelectedUnitAgree":
                    if (!IsJurAgree && SelectedUnitAgree == null)
                        errColl.Add(new RError("TEXT", "Не задан договор с организацией"));
                    break;
                case "PhysClient":
                    if (PhysClient == null)
                        errColl.Add(new RError("TEXT", "Не задан клиент"));
                    break;
                case "ActiveIdentDoc":
                    if (!IsJurAgree)
                        if (ActiveIdentDoc == null)
                            errColl.Add(new RError("TEXT", "Не задан документ владельца договора"));
                        else
                        {
                            if (!ActiveIdentDoc.IsActive)
                                errColl.Add(new RError("TEXT", "Задан недействующий документ владельца договора"));
                            else if (!ActiveIdentDoc.Type.ForMakeAgree)
                                errColl.Add(new RError("TEXT", "Указанный тип документа владельца договора не является допустимым для указания в договоре"));
                        }
                    break;
            }
            return errColl;
        }

        #endregion Commands
    }
}
