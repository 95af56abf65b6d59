/*
 * Drives the editing form for a client representative document, an RTrust held as the base view
 * model's Document. The constructor hook creates or loads that document, and the properties let
 * the user set the trust type, the finish-date rule, the condition and per-agreement restriction
 * settings. Restriction settings live in trustRestrictionsBrief, keyed by agreement ID.
 * GetTrustRestrictionCommandExecute first fills it from the stored ObjectRestrictionCollection and
 * then copies the selected agreement's entry into the form fields, while
 * SaveTrustRestrictionsCommandExecute writes the form fields back into it. On OK, OnOkCommand
 * opens a transaction and SaveTrust writes general parameters, agreements, restrictions and third
 * parties before RTrust.Save; on failure the document state is rolled back to the snapshot taken
 * by SaveGeneralParameters. Owner and tab captions depend on whether the document type inherits
 * from the guardianship or minor-representative type declarations.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using QUARATOR.Activity.Core;
using QUARATOR.Business.Agree;
using QUARATOR.Business.Client;
using QUARATOR.Business.Core;
using QUARATOR.Business.Document;
using QUARATOR.Business.Financial;
using QUARATOR.Business.Money;
using QUARATOR.Business.Person;
using QUARATOR.Business.TypeManager;
using QUARATOR.BusinessFactory;
using QUARATOR.Collection;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Documents.DALDAVEL.Applications.Activities;
using QUARATOR.Payment.DALDAVEL.Applications.ViewModels;
using QUARATOR.TypeManager;
using QUARATOR.View.Core;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.Documents.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// Модель представления прав третьих лиц
    /// </summary>
    public class TrustViewModel : ThirdPartyRightsDocumentViewModel<TrustState>
    {
        /// <summary>
        /// Snapshot of Trust.State taken at the start of SaveGeneralParameters. Every rollback
        /// branch in OnOkCommand assigns it back to Trust.State, so a failed save returns the
        /// in-memory document to its state before that save attempt.
        /// </summary>
        private IState savepointState;

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="activity">Деятельность</param>
        public TrustViewModel(IActivity activity)
            : base(activity)
        {
            // All document-specific setup runs here, after the base constructor has finished.
            // Exceptions raised inside it are caught in OnTrustConstructor and end the activity
            // instead of reaching whoever creates the view model.
            this.OnTrustConstructor(activity);
        }

        /// <summary>
        /// Фаза деятельности
        /// </summary>
        public TrustActivity PhaseActivity
        {
            // Yields null when the base phase activity is not a TrustActivity, because of the
            // as-cast. OnTrustConstructor and OnCreateTrustDocument read WorkingMode,
            // DocumentTypeID, AgreeList and similar members from it without checking for null.
            get { return base.PhaseActivity as TrustActivity; }
        }

        /// <summary>
        /// Дадает представителя
        /// </summary>
        public RTrust Trust
        {
            // Typed view of the base Document. It yields null when Document holds another type,
            // and most properties below dereference it directly.
            get { return this.Document as RTrust; }
            set
            {
                // Assigning here replaces the base Document, so every property built on Document
                // or Trust reads the new object from then on. Only the Trust notification is
                // raised, so bindings to other properties refresh only when they are notified
                // separately.
                this.Document = value;
                this.RaisePropertyChanged(() => this.Trust);
            }
        }

        /// <summary>
        /// Типы представителей
        /// </summary>
        public IDictionary<TrustType, string> TrustTypes
        {
            // Builds a new TrustType-to-text dictionary from the enum through EnumUtility on every
            // read. Nothing is cached, so each binding request gets a fresh instance.
            get { return EnumUtility.GetDictionary<TrustType>(); }
        }

        /// <summary>
        /// Выбранный тип представителя
        /// </summary>
        public TrustType SelectedTrustType
        {
            // Reads and writes the document field directly, with no local copy.
            get { return this.Trust.TrustType; }
            set
            {
                this.Trust.TrustType = value;
                // Choosing SpecialTerm switches the finish-with-agreement flag off through its
                // property setter. That setter keeps an existing finish date, or calls
                // CalculateFinishDate when no date is set.
                if (value == TrustType.SpecialTerm)
                {
                    this.IsFinishesSimultaneouslyWithTrustedAgree = false;
                }

                this.RaisePropertyChanged(() => this.SelectedTrustType);
                // The notary flag and the finish-date checkbox state are refreshed together with
                // the type. IsFinishDateCheckBoxEnabled reads IsNotaryDocument, so both need to be
                // re-read after a type change.
                this.RaisePropertyChanged(() => this.IsNotaryDocument);
                this.RaisePropertyChanged(() => this.IsFinishDateCheckBoxEnabled);
            }
        }

        /// <summary>
        /// Признак окончания действия представителя одновременно с доверенным договором
        /// </summary>
        public bool IsFinishesSimultaneouslyWithTrustedAgree
        {
            get
            {
                return this.Trust.IsFinishesSimultaneouslyWithTrustedAgree;
            }

            set
            {
                this.Trust.IsFinishesSimultaneouslyWithTrustedAgree = value;

                // When the flag is turned on, the finish date is tied to the agreements. With no
                // agreements the date is cleared. Otherwise it takes the first agreement's
                // AgreeDeActivateDate.
                if (value)
                {
                    if (this.AgreementList.Count() == 0)
                    {
                        this.Trust.FinishDate = null;
                    }
                    else
                    {
                        // The date is assigned only when it differs, so an already matching date
                        // is not rewritten. Example: FinishDate null and the first agreement
                        // deactivates on date D, so FinishDate becomes D.
                        if (this.AgreementList.First().ThirdPartyAgreement.AgreeDeActivateDate != this.Trust.FinishDate)
                        {
                            this.Trust.FinishDate = this.AgreementList.First().ThirdPartyAgreement.AgreeDeActivateDate;
                        }
                    }
                }
                else
                {
                    // When the flag is turned off, a finish date that is already set is kept as it
                    // is. CalculateFinishDate on the document runs only when no date exists.
                    if (!this.Trust.FinishDate.HasValue)
                    {
                        this.Trust.CalculateFinishDate();
                    }
                }

                this.RaisePropertyChanged(() => this.IsFinishesSimultaneouslyWithTrustedAgree);
                // IsFinishDateEnabled is the exact inverse of this flag, so it must be refreshed
                // every time the flag changes.
                this.RaisePropertyChanged(() => this.IsFinishDateEnabled);
            }            
        }

        /// <summary>
        /// Можно ли редактировать окончание действия документа
        /// </summary>
        public bool IsFinishDateCheckBoxEnabled
        {
            get
            {
                // True only when the form is enabled, the document is not notarial and at most one
                // agreement is attached. Example: two agreements give Count() > 1, so the checkbox
                // is disabled whatever the other conditions are.
                return this.IsEnabled && !this.IsNotaryDocument && !(this.AgreementList.Count() > 1);
            }
        }

        /// <summary>
        /// Признак задания срока действия представителя
        /// </summary>
        public bool IsFinishDateEnabled
        {
            // The date field can be edited exactly when the finish date is not tied to the trusted
            // agreement.
            get { return !this.Trust.IsFinishesSimultaneouslyWithTrustedAgree; }
        }

        /// <summary>
        /// Признак работы в пользу третьего лица
        /// </summary>
        public bool IsInFavourOfThirdParty
        {
            get 
            { 
                // Passes straight through to the document's IsInFavourOfThirdPartyTrust.
                // AddAgreementCommandCanExecute and OnCreateTrustDocument branch on this value.
                return this.Trust.IsInFavourOfThirdPartyTrust; 
            }

            set
            {
                this.Trust.IsInFavourOfThirdPartyTrust = value;
                this.RaisePropertyChanged(() => this.IsInFavourOfThirdParty);
            }
        }

        /// <summary>
        /// Признак блокировки документа
        /// </summary>
        public bool IsTrustBlocked
        {
            // True only for the Blocked application state. Every other state, including Confirmed,
            // gives false.
            get { return this.Trust.ApplicationState == TrustState.Blocked; }
        }

        /// <summary>
        /// Признак заблокированного документа
        /// </summary>
        public string BlockReason
        {
            get
            {
                // Falls back to an empty string. That covers the case where no item matches and
                // the case where anything inside the try block throws, because the empty catch
                // swallows every exception, including a failed collection lookup.
                string sCode = string.Empty;
                try
                {
                    IUserCollection userCollection = RUserCollectionPull.GetUserCollection(RUserCollectionTypes.TrustBlockReasons);
                    // Items of the block-reason user collection are matched by casting their ID to
                    // decimal and comparing it with Document.DOBR. The first match supplies the
                    // displayed name.
                    IStandardCollectionItem StandartUserCollectionItem = userCollection.FirstOrDefault(item => ((decimal)item.ID == Document.DOBR));
                    if (StandartUserCollectionItem != null)
                    {
                        sCode = StandartUserCollectionItem.Name;
                    }
                }
                catch { }
                return sCode;
            }
        }

        /// <summary>
        /// Имя типа документа
        /// </summary>
        public string DocumentTypeName
        {
            get
            {
                // Taken from the type metadata of the loaded document, not from a stored field.
                return this.Trust.MetadataObject.Name;
            }
        }

        /// <summary>
        /// Наименование собственника документа
        /// </summary>
        public string OwnerName
        {
            get
            {
                // The principal caption is the default. The guardianship check runs first, so a
                // type that inherits from both declarations gets the guardianship caption.
                string sOwnerName = "Доверитель";

                if (this.Document.MetadataObject.IsInheritsFrom(this.GuardianshipDocumentType))
                {
                    sOwnerName = "Орган опеки";
                }
                else if (this.Document.MetadataObject.IsInheritsFrom(this.minorRepresentativeDocumentType))
                {
                    sOwnerName = "Несовершеннолетний";
                }

                // A colon is appended in every branch, so the caption always ends with ":".
                sOwnerName += ":";

                return sOwnerName;
            }
        }

        /// <summary>
        /// Form-level usage flag for the agreement currently shown. It is not written to the
        /// document directly: SaveTrustRestrictionsCommandExecute copies it into a
        /// ShortObjectRestrictionParams entry, and GetTrustRestrictionCommandExecute reads it back
        /// from one.
        /// </summary>
        bool isRestrictionUsed;

        /// <summary>
        /// Признак использования ограничения
        /// </summary>
        public bool IsRestrictionUsed
        {
            get { return this.isRestrictionUsed; }
            set
            {
                this.isRestrictionUsed = value;

                // Turning restrictions on or off changes field enablement and both counter flags,
                // which also gate what RestrictionSumma and RestrictionOperationCount return.
                this.RaisePropertyChanged(() => this.IsRestrictionUsed);
                this.RaisePropertyChanged(() => this.IsRestrictionParamsEnabled);
                this.RaisePropertyChanged(() => this.IsSelectedRestrictionCountsOperation);
                this.RaisePropertyChanged(() => this.IsSelectedRestrictionCountsOperationSum);
            }
        }

        /// <summary>
        /// Holds the CRRM of the selected agreement's currency. GetTrustRestrictionCommandExecute
        /// sets it whenever at least one agreement is selected on the view.
        /// </summary>
        decimal restrictionCurrencyCRRM;

        /// <summary>
        /// ЧР валюты вычета сумы
        /// </summary>
        public decimal RestrictionCurrencyCRRM
        {
            get { return this.restrictionCurrencyCRRM; }
            set
            {
                this.restrictionCurrencyCRRM = value;
                RaisePropertyChanged(() => this.RestrictionCurrencyCRRM);
            }
        }

        /// <summary>
        /// -1 means no typical restriction is selected. Any other value is an index into
        /// DocumentTypicalRestrictions, read with ElementAt by the counter flags and by
        /// SaveTrustRestrictionsCommandExecute.
        /// </summary>
        int selectedRestrictionIndex = -1;

        /// <summary>
        /// Выбранное типиового ограничения в списке типовых ограничений
        /// </summary>
        public int SelectedRestrictionIndex
        {
            get { return selectedRestrictionIndex; }
            set
            {
                selectedRestrictionIndex = value;

                // A different typical restriction can change which counters apply, so the count
                // and sum values are refreshed too. Their getters return null when the newly
                // selected restriction does not keep that counter.
                this.RaisePropertyChanged(() => this.SelectedRestrictionIndex);
                this.RaisePropertyChanged(()=>this.IsSelectedRestrictionCountsOperation);
                this.RaisePropertyChanged(() => this.IsSelectedRestrictionCountsOperationSum);
                this.RaisePropertyChanged(() => this.RestrictionOperationCount);
                this.RaisePropertyChanged(() => this.RestrictionSummaAmount);
            }
        }

        /// <summary>
        /// Можно ли ввести количество операций
        /// </summary>
        public bool IsSelectedRestrictionCountsOperation
        {
            get
            {
                // The && chain short-circuits, so ElementAt runs only for a non-negative index and
                // -1 never reaches it. An index past the end of DocumentTypicalRestrictions would
                // make ElementAt throw.
                return this.IsRestrictionUsed &&  this.SelectedRestrictionIndex > -1 &&
                    this.DocumentTypicalRestrictions.ElementAt(this.SelectedRestrictionIndex).OperationCountersEnabled;
            }
        }

        /// <summary>
        /// Можно ли ввести максимальную сумму операцию
        /// </summary>
        public bool IsSelectedRestrictionCountsOperationSum
        {
            get
            {
                // Same shape as the operation-count check, but it tests SummaCountersEnabled of
                // the selected typical restriction.
                return this.IsRestrictionUsed && this.SelectedRestrictionIndex > -1 &&
                    this.DocumentTypicalRestrictions.ElementAt(this.SelectedRestrictionIndex).SummaCountersEnabled;
            }
        }

        /// <summary>
        /// Backing sum for the restriction. It keeps its value while hidden, so switching counters
        /// back on shows the earlier sum again.
        /// </summary>
        RSum restrictionSumma;

        /// <summary>
        /// Сумма, на которую наложено ограничение
        /// </summary>
        public RSum RestrictionSumma
        {
            get
            {
                // While restrictions are off or the selected type does not count sums, the getter
                // returns null even though the field is set. SaveTrustRestrictionsCommandExecute
                // then stores null as the sum for that agreement.
                if (!this.IsSelectedRestrictionCountsOperationSum)
                {
                    return null;
                }

                return this.restrictionSumma; 
            }

            set
            {
                this.restrictionSumma = value;
                this.RaisePropertyChanged(() => this.RestrictionSummaAmount);
            }
        }

        /// <summary>
        /// Валюта, на которую можно ввести ограничение
        /// </summary>
        protected virtual ICurrency RestrictionCurrency()
        {
            // Uses the currency of the agreement selected on the view. It is virtual, so derived
            // view models can supply another currency.
            return this.SelectedOnViewAgreement.AgreeCurrency;
        }

        /// <summary>
        /// Сумма, на которую наложено ограничение
        /// </summary>
        public decimal? RestrictionSummaAmount
        {
            get
            {
                // A missing sum and a hidden sum both give a null amount, so the bound field shows
                // empty in either case.
                if (this.RestrictionSumma == null)
                {
                    return null;
                }

                if (!this.IsSelectedRestrictionCountsOperationSum)
                {
                    return null;
                }

                return this.RestrictionSumma.Amount;
            }
            set
            {
                // When RestrictionSumma gives null, a new RSum with an empty amount in
                // RestrictionCurrency() is stored first, so the entered amount has an object to go
                // into.
                if (this.RestrictionSumma == null)
                {
                    this.RestrictionSumma = new RSum() { Amount = null, Currency =this.RestrictionCurrency() };
                }

                this.RestrictionSumma.Amount = value;                
                this.RaisePropertyChanged(() => this.RestrictionSummaAmount);
            }
        }

        decimal? restrictionOperationCount;

        /// <summary>
        /// Количество операций, на которые распространяется ограничение
        /// </summary>
        public decimal? RestrictionOperationCount
        {
            get
            {
                // The stored count is hidden as null whenever the selected restriction does not
                // count operations or restrictions are off. This is the value that
                // SaveTrustRestrictionsCommandExecute copies.
                if (!this.IsSelectedRestrictionCountsOperation)
                {
                    return null;
                }

                return restrictionOperationCount; 
            }
            set
            {
                restrictionOperationCount = value;
                this.RaisePropertyChanged(()=>this.RestrictionOperationCount);
            }
        }

        /// <summary>
        /// Можно ли редактировать ограничения?
        /// </summary>
        public virtual bool IsRestrictionEnabled
        {
            get
            {
                // Editing needs an enabled form and at least one agreement selected on the view.
                // TrustViewModel_AgreementSelectionChanged refreshes this value when the selection
                // changes.
                return this.IsEnabled && this.SelectedOnViewAgreements.Count > 0;
            }
        }

        /// <summary>
        /// Признак доступности полей с параметрами ограничения
        /// </summary>
        public virtual bool IsRestrictionParamsEnabled
        {
            get
            {
                // Same as IsRestrictionEnabled, with the additional requirement that the
                // restriction is switched on.
                return (this.SelectedOnViewAgreements.Count > 0 && this.IsRestrictionUsed && this.IsEnabled);
            }
        }

        /// <summary>
        /// Имя вкладки третьего лица
        /// </summary>
        public string ThirdPartyTabItemName
        {
            get
            {
                // Same branch order as OwnerName (guardianship, then minor representative, else
                // trustee), but without the trailing colon.
                string sThirdPartyTabItemName = "Доверенное лицо";

                if (this.Document.MetadataObject.IsInheritsFrom(this.GuardianshipDocumentType))
                {
                    sThirdPartyTabItemName = "Опекун";
                }
                else if (this.Document.MetadataObject.IsInheritsFrom(this.minorRepresentativeDocumentType))
                {
                    sThirdPartyTabItemName = "Представитель несовершеннолетнего";
                }

                return sThirdPartyTabItemName;
            }
        }

        IEnumerable<string> trustAvailableCoditions;

        /// <summary>
        /// Возможные условия действия
        /// </summary>
        public IEnumerable<string> TrustAvailableConditions
        {
            get
            {
                // The user collection is fetched on the first read, and the projected name
                // sequence is kept in the field for every later read.
                if (this.trustAvailableCoditions == null)
                {
                    this.trustAvailableCoditions = RUserCollectionPull.GetUserCollection(RUserCollectionTypes.TrustAvailableConditions).Select(item => item.Name);                    
                }

                return this.trustAvailableCoditions; 
            }
        }

        /// <summary>
        /// Условие доверенности
        /// </summary>
        public string TrustCondition
        {
            get
            {
                // A non-empty stored condition wins. Otherwise the first available condition is
                // shown without being written to the document; OnTrustConstructor writes that
                // default into DocCondition when the stored value is blank.
                if (!string.IsNullOrEmpty(this.Document.DocCondition))
                {
                    return this.Document.DocCondition;
                }

                return this.TrustAvailableConditions.FirstOrDefault();
            }

            set
            {
                // Writes the document's condition directly and raises no change notification.
                this.Document.DocCondition = value;
            }
        }

        ICommand saveTrustRestrictionsCommand;

        /// <summary>
        /// Выполнить сохранение на краточки ограничений
        /// </summary>
        public ICommand SaveTrustRestrictionsCommand
        {

            get
            {
                // The command is built on the first read and reused. Its delegates call the
                // virtual execute and can-execute methods, so overrides in derived view models
                // take effect.
                if (this.saveTrustRestrictionsCommand == null)
                {
                    this.saveTrustRestrictionsCommand = new RDelegateCommand(() => this.SaveTrustRestrictionsCommandExecute(),
                       () => this.SaveTrustRestrictionsCommandCanExecute());
                }

                return this.saveTrustRestrictionsCommand;
            }
        }

        ICommand getTrustRestrictionCommand;

        /// <summary>
        /// Получить краткие параметры ограничения
        /// </summary>
        public ICommand GetTrustRestrictionCommand
        {
            get
            {
                if (this.getTrustRestrictionCommand == null)
                {
                    // Built lazily and reused in the same way. The private
                    // GetTrustRestrictionCommandExecute is also called directly from
                    // OnTrustConstructor.
                    this.getTrustRestrictionCommand = new RDelegateCommand(() => this.GetTrustRestrictionCommandExecute(),
                       () => this.GetTrustRestrictionCommandCanExecute());
                }

                return getTrustRestrictionCommand;
            }
        }

        /// <summary>
        /// Проверка на возможность добавления доверенного лица
        /// </summary>
        /// <returns>Признак возможности добавления доверенного лица</returns>
        protected override bool AddThirdPartyCommandCanExecute()
        {                        
            // Only one third party may be attached: the base rule must allow adding and the list
            // must still be empty.
            return base.AddThirdPartyCommandCanExecute() && this.ThirdPartyList.Count() == 0;
        }

        /// <summary>
        /// Проверка на возможность добавления договора
        /// </summary>
        /// <returns>Признак возможности добавления договора</returns>
        protected override bool AddAgreementCommandCanExecute()
        {
            // The extra limit applies only to documents whose TypeID is 104, the ID also passed to
            // RTypePull for trustDocumentType. For those, a trust in favour of a third party or
            // one ending with its agreement allows a single agreement. Example: in-favour true
            // with one agreement attached gives false.
            if (this.Document.TypeID == 104)
            {
                if (this.IsInFavourOfThirdParty || this.IsFinishesSimultaneouslyWithTrustedAgree)
                {
                    return base.AddAgreementCommandCanExecute() && this.AgreementList.Count() == 0;
                }
                else
                {
                    return base.AddAgreementCommandCanExecute();
                }
            }
            else
            {
                return base.AddAgreementCommandCanExecute();
            }
        }

        /// <summary>
        /// Выполнить сохранение параметров ограничений
        /// </summary>
        protected virtual void SaveTrustRestrictionsCommandExecute()
        {
            // Does nothing when no typical restriction is selected, so count, sum and usage values
            // typed into the form are not stored in that case.
            if (this.SelectedRestrictionIndex > -1)
            {
                // The selected typical restriction and the current form values are stored for
                // every agreement selected on the view, keyed by the agreement's ID.
                ITypicalRestriction typicalRestriction = this.DocumentTypicalRestrictions.ElementAt(this.SelectedRestrictionIndex);

                foreach (ThirdPartyAgreementViewModel agreeVM in this.SelectedOnViewAgreements)
                {
                    // An existing entry for the agreement is removed and added again, so the
                    // dictionary keeps exactly one entry per agreement ID and never throws on a
                    // duplicate key.
                    if (this.trustRestrictionsBrief.ContainsKey(agreeVM.ThirdPartyAgreement.ID))
                    {
                        this.trustRestrictionsBrief.Remove(agreeVM.ThirdPartyAgreement.ID);
                        this.trustRestrictionsBrief.Add(agreeVM.ThirdPartyAgreement.ID,
                                new ShortObjectRestrictionParams(false)
                                {
                                    TypicalRestriction = typicalRestriction,
                                    RestrictionOperationCount = this.RestrictionOperationCount,
                                    RestrictionSumma = this.RestrictionSumma,
                                    IsRestrictionUsed = this.IsRestrictionUsed
                                });
                    }
                    else
                    {
                        this.trustRestrictionsBrief.Add(agreeVM.ThirdPartyAgreement.ID,
                        new ShortObjectRestrictionParams(false)
                        {
                            TypicalRestriction = typicalRestriction,
                            RestrictionOperationCount = this.RestrictionOperationCount,
                            RestrictionSumma = this.RestrictionSumma,
                            IsRestrictionUsed = this.IsRestrictionUsed
                        });

                        // After a first-time entry, the sum and count bindings are refreshed so
                        // they show the values just stored.
                        this.RaisePropertyChanged(() => this.RestrictionSummaAmount);
                        this.RaisePropertyChanged(() => this.RestrictionOperationCount);
                    }
                }
            }
        }

        /// <summary>
        /// Проверка наличия параметров ограничения для заполнения
        /// </summary>
        /// <returns>Признак доступа к заполнению</returns>
        protected virtual bool SaveTrustRestrictionsCommandCanExecute()
        {
            // Always allowed; any check on restriction parameters happens in OnValidate.
            return true;
        }

        /// <summary>
        /// Загрузить параметры ограничения для выбранного договора
        /// </summary>
        private void GetTrustRestrictionCommandExecute()
        {
            // Stored restrictions are copied into trustRestrictionsBrief only while the base flag
            // m_bFirstRestrictionParamsLoad is set, and this call clears it. Later calls skip
            // straight to refreshing the form fields from the dictionary.
            if (this.m_bFirstRestrictionParamsLoad)
            {
                this.m_bFirstRestrictionParamsLoad = false;

                if (this.Trust.ObjectRestrictionCollection != null)
                {
                    foreach (RObjectRestriction restriction in this.Trust.ObjectRestrictionCollection)
                    {
                        // For each stored restriction, the first link with an account on either
                        // end is taken. Restrictions without such a link are skipped and get no
                        // brief entry.
                        RObjectLink link = restriction.ObjectLinkCollection.Where(l => l.Member.TypeID == (long)RObjectStandardTypes.Account ||
                            l.Owner.TypeID == (long)RObjectStandardTypes.Account).FirstOrDefault() as RObjectLink;

                        if (link != null)
                        {
                            // The agreement is the owner of whichever end of the link is the
                            // account. The Owner side is checked first.
                            RBaseAgree agreement = link.Owner.TypeID == (long)RObjectStandardTypes.Account ? (link.Owner as RAccount).Owner as RBaseAgree :
                                (link.Member as RAccount).Owner as RBaseAgree;

                            // The stored restriction type must be one of
                            // DocumentTypicalRestrictions, matched by ID. Otherwise an exception
                            // is thrown; during construction OnTrustConstructor catches it and
                            // terminates the activity.
                            ITypicalRestriction typicalRestriction = this.DocumentTypicalRestrictions.Where(r => r.ID == restriction.RestrictionType.ID).FirstOrDefault();
                            if (typicalRestriction == null)
                            {
                                throw new RGeneralException("Не найдено типовое ограничение с ИД=" + restriction.RestrictionType);
                            }

                            // Warns when stored counters hold values the typical restriction no
                            // longer keeps. Example: SourceCount 3 with OperationCountersEnabled
                            // false triggers the warning. Loading continues, and the entry still
                            // carries those values.
                            if ((restriction.SourceCount > 0 && !typicalRestriction.OperationCountersEnabled) ||
                                (restriction.SourceSum != null && restriction.SourceSum.Amount > 0 && !typicalRestriction.SummaCountersEnabled))
                            {
                                MessageBox.Show("Параметры типового ограничения изменились, значения счетчиков будут потеряны при сохранении",
                                                "Предупреждение", MessageBoxServiceButton.OK, MessageBoxServiceImage.Warning);
                            }

                            // Every entry loaded from storage is marked as used. Dictionary.Add
                            // throws if two stored restrictions resolve to the same agreement ID.
                            this.trustRestrictionsBrief.Add(agreement.ID, new ShortObjectRestrictionParams(false)
                            {
                                TypicalRestriction = typicalRestriction,
                                RestrictionOperationCount = restriction.SourceCount,
                                RestrictionSumma = (RSum)restriction.SourceSum,
                                IsRestrictionUsed = true
                            });
                        }
                    }
                }

            }

            // With no agreement selected on the view, the form fields keep their current values.
            if (this.SelectedOnViewAgreements.Count > 0)
            {
                /*
                 * Ограничения доступны для одного выбранного договора,
                 * поэтому можно брать только первое значение
                 */
                IBaseAgree baseAgree = ((ThirdPartyAgreementViewModel)this.SelectedOnViewAgreements[0]).ThirdPartyAgreement;
                // CRRM of the first selected agreement's currency, taken before its entry is
                // looked up.
                RestrictionCurrencyCRRM = baseAgree.AgreeCurrency.CRRM;

                // Count, sum and usage are assigned before the index. The index setter raises
                // notifications for RestrictionOperationCount and RestrictionSummaAmount, so the
                // bound fields re-read them once the selection is in place.
                if (this.trustRestrictionsBrief.ContainsKey(baseAgree.ID))
                {
                    ShortObjectRestrictionParams restrictParams = this.trustRestrictionsBrief[baseAgree.ID];
                    this.RestrictionOperationCount = restrictParams.RestrictionOperationCount;                    
                    this.RestrictionSumma = restrictParams.RestrictionSumma;
                    this.IsRestrictionUsed = restrictParams.IsRestrictionUsed;
                    // The saved typical restriction object is looked up in
                    // DocumentTypicalRestrictions to recover the list position.
                    this.SelectedRestrictionIndex = this.DocumentTypicalRestrictions.IndexOf(restrictParams.TypicalRestriction);
                }
                else
                {
                    // An agreement without an entry resets the form: no selection, empty count, an
                    // empty sum in the agreement's currency, and usage switched off.
                    this.SelectedRestrictionIndex = -1;
                    this.RestrictionOperationCount = null;
                    this.RestrictionSumma = new RSum { Amount = null, Currency = baseAgree.AgreeCurrency };
                    this.IsRestrictionUsed = false;
                }
            }
        }

        /// <summary>
        /// Проверка доступа к редактированию параметров ограничения
        /// </summary>
        /// <returns>Признак доступа к редактированию</returns>
        private bool GetTrustRestrictionCommandCanExecute()
        {
            // Always allowed, so loading can be triggered at any time.
            return true;
        }

        /// <summary>
        /// Обработка перехвата команды OK на кнопке
        /// </summary>
        /// <param name="param">Параметр</param>
        protected override void OnOkCommand(object param)
        {
            // A null parameter means SaveNew. Any other value is cast to TrustSaveModes, and the
            // cast throws if the parameter is of another type.
            TrustSaveModes mode = param == null ? TrustSaveModes.SaveNew : (TrustSaveModes)param;

            // Only New and Edit modes act on OK. In other modes nothing is saved and the form
            // stays open.
            if (this.EditMode == ViewModelEditMode.Edit || this.EditMode == ViewModelEditMode.New)
            {
                string message = string.Empty;

                // Picks the confirmation text for the mode; a mode not listed leaves an empty
                // message.
                switch (mode)
                {                    
                    case TrustSaveModes.SaveNew:
                        message = "Сохранить?";
                        break;
                    case TrustSaveModes.SaveAsActive:
                        message = "Сделать документ представителя клиента действующим?";
                        break;
                    case TrustSaveModes.Delete:
                        message = "Удалить документ представителя клиента?";
                        break;
                }

                MessageBoxServiceResult result = MessageBox.Show(message, "Подтверждение операции",
                    MessageBoxServiceButton.YesNo, MessageBoxServiceImage.Question);

                if (result == MessageBoxServiceResult.Yes)
                {

                    // A save provider is taken from the pool and disposed when the using block
                    // ends. It is locked for the whole save, including the retry.
                    using (IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider())
                    lock(provider)
                    {
                        try
                        {
                            //Открываем транзакцию для сохранения
                            provider.BeginTransaction(this.ScriptState);

                            // SaveTrust runs inside the open transaction. The form is closed
                            // through base.OnOkCommand only after Commit returns.
                            this.SaveTrust(mode, provider);

                            provider.Commit(); //Подтверждаем транзакцию
                            base.OnOkCommand(); //Если сохранение было успешным, то закрываем окно
                        }
                        catch (RGeneralException ex)
                        {
                            // On a business exception the transaction is rolled back and the
                            // document state restored. If ShowErrors returns true, the whole save
                            // is run a second time in a new transaction.
                            if (provider.IsTransactionActive)
                            {
                                provider.Rollback();
                                this.Trust.State = this.savepointState;
                                this.RaisePropertyChanged(() => this.Trust);
                            }

                            bool bRet = this.ShowErrors(ex.ErrorCollection);

                            if (bRet)
                            {
                                try
                                {
                                    provider.BeginTransaction(this.ScriptState);
                                    this.SaveTrust(mode, provider);
                                    provider.Commit(); //Подтверждаем транзакцию
                                    base.OnOkCommand(); //Если сохранение было успешным, то закрываем окно
                                }
                                catch (RGeneralException warningException)
                                {
                                    // In the retry, an exception whose collection has no real
                                    // errors (GetOnlyErrorsCollection is empty) still commits the
                                    // open transaction and closes the form. Real errors roll back
                                    // and are added to ScriptState's error collection.
                                    if (warningException.ErrorCollection.GetOnlyErrorsCollection.Count > 0)
                                    {
                                        if (provider.IsTransactionActive)
                                        {
                                            provider.Rollback();
                                            this.Trust.State = this.savepointState;
                                            this.RaisePropertyChanged(() => this.Trust);
                                        }

                                        this.ScriptState.ErrorCollection.Add(warningException);
                                        this.ShowErrors(warningException.ErrorCollection);
                                    }
                                    else if (provider.IsTransactionActive)
                                    {
                                        provider.Commit(); //Подтверждаем транзакцию
                                        base.OnOkCommand(); //Если сохранение было успешным, то закрываем окно
                                    }
                                }
                                catch (Exception exceptionWarningList)
                                {
                                    // Any other exception during the retry rolls back, restores
                                    // the state, and is recorded and shown. The form stays open.
                                    if (provider.IsTransactionActive)
                                    {
                                        provider.Rollback();
                                        this.Trust.State = this.savepointState;
                                        this.RaisePropertyChanged(() => this.Trust);
                                    }

                                    this.ScriptState.ErrorCollection.Add(exceptionWarningList);
                                    this.ShowErrors(exceptionWarningList);
                                }
                            }
                        }
                        catch (Exception exceptionList)
                        {
                            //Если работает транзакция, то отменяем её
                            if (provider.IsTransactionActive)
                            {
                                // A non-business exception on the first attempt is handled the
                                // same way, rollback and report, with no retry.
                                provider.Rollback();
                                this.Trust.State = this.savepointState;
                                this.RaisePropertyChanged(() => this.Trust);
                            }

                            this.ScriptState.ErrorCollection.Add(exceptionList);
                            this.ShowErrors(exceptionList);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Выполнить сохранение
        /// </summary>
        /// <param name="mode">Режим сохранения</param>
        /// <param name="provider">Провайдер сохранения</param>
        protected virtual void SaveTrust(TrustSaveModes mode, IRSaveProvider provider)
        {
            // SaveGeneralParameters runs first because it takes the savepointState snapshot before
            // anything changes. SaveRestrictions runs before Trust.Save, so restrictions it
            // creates or marks deleted are already attached to the document when it is saved.
            this.SaveGeneralParameters(mode);
            this.SaveAgreements();
            this.SaveRestrictions(provider);
            this.SaveThirdPartyList();
            Trust.Save(provider);
        }

        /// <summary>
        /// Сохранить основные параметры формы
        /// </summary>
        /// <param name="mode">Режим сохранения</param>
        private void SaveGeneralParameters(TrustSaveModes mode)
        {
            // The state is captured before the mode switch changes ApplicationState or Deleted, so
            // a rollback also undoes those changes.
            this.savepointState = this.Trust.State;

            switch (mode)
            {
                // A plain save stamps the current user's ID into OIDS.
                case TrustSaveModes.SaveNew:
                    this.Trust.OIDS = (decimal)REnvironment.Current.User.ID;
                    break;
                case TrustSaveModes.SaveAsActive:
                    // Making the document active always sets Confirmed and stamps the current user
                    // into OIDS, whatever value OIDS held before.
                    if (this.Trust.OIDS == 0 && this.Trust.OIDS.HasValue)
                    {
                        this.Trust.OIDS = (decimal)REnvironment.Current.User.ID;
                    }

                    this.Trust.ApplicationState = TrustState.Confirmed;
                    this.Trust.OIDS = (decimal)REnvironment.Current.User.ID;
                    break;
                case TrustSaveModes.Delete:
                    // Delete sets Deleted only while the document is still Created. In any other
                    // state nothing is flagged, but the rest of the save still runs.
                    if (this.Trust.ApplicationState == TrustState.Created)
                    {
                        this.Trust.Deleted = true;
                    }
                    break;
            }

            // Owner, client, identity document type and agreement come from the form lists. An
            // empty list makes FirstOrDefault return null, the member access throws, and
            // OnOkCommand reports it through its general catch.
            this.Trust.Owner = this.DocumentOwner;
            this.Trust.Client = this.ThirdPartyList.FirstOrDefault().ThirdParty;
            this.Trust.DCTP = (int)this.ThirdPartyList.FirstOrDefault().SelectedIdentDoc.Type.ID;
            this.Trust.Agreement = this.AgreementList.FirstOrDefault().ThirdPartyAgreement as RBaseAgree;

            // The notary registration date is stored only for notarial documents and cleared for
            // all others.
            if (this.IsNotaryDocument)
            {
                this.Trust.DateNotaryRegistration = this.NotaryDate;
            }
            else
            {
                this.Trust.DateNotaryRegistration = null;
            }
        }

        /// <summary>
        /// Сохранить ограничения
        /// </summary>
        /// <param name="provider">Провайдер сохранеия</param>
        protected virtual void SaveRestrictions(IRSaveProvider provider)
        {
            //Среди ограничений документа узнаем ограничения, связанные с счетом договора
            var availableRestrictionLinks = Document.ObjectRestrictionCollection.
                SelectMany(r => r.ObjectLinkCollection.Where(link => link.Member.TypeID == (long)RObjectStandardTypes.Account ||
                        link.Owner.TypeID == (long)RObjectStandardTypes.Account));

            //Получаем коллекцию ограничений через договор,
            //т.е. ограничения среди которых найдем добавленные/измененные ограничения и удаленные ограничения
            var availableRestrictions = availableRestrictionLinks.Select(link => new
            {
                LinkID = link.ID,
                Restriction = link.Owner as RObjectRestriction,
                Agreement = (link.Member as RAccount).Owner
            }).
            Where(a => a.Agreement.TypeID == (long)RObjectStandardTypes.Agree);

            //Обработка изменения ограничений
            foreach (ThirdPartyAgreementViewModel agreeVM in this.AgreementList)
            {
                // Only agreements with a brief entry whose usage is switched on are created or
                // updated here. Entries with usage off are handled in the deletion pass below.
                if (this.trustRestrictionsBrief.ContainsKey(agreeVM.ThirdPartyAgreement.ID))
                {
                    ShortObjectRestrictionParams restrictParams = this.trustRestrictionsBrief[agreeVM.ThirdPartyAgreement.ID];

                    if (restrictParams.IsRestrictionUsed)
                    {
                        // An existing restriction linked through this agreement's account is
                        // reused; otherwise a new one is created below.
                        var restrictionLink = availableRestrictions.Where(a => a.Agreement.ID == agreeVM.ThirdPartyAgreement.ID).FirstOrDefault();
                        RObjectRestriction restriction;

                        if (restrictionLink != null)
                        {
                            restriction = restrictionLink.Restriction;

                            if (!restrictParams.IsRestrictionUsed ||
                                (restrictParams.RestrictionPart == 0 &&
                                 (restrictParams.RestrictionSumma == null || restrictParams.RestrictionSumma.Amount == 0)))
                            {
                                // An existing restriction is flagged deleted when RestrictionPart
                                // is 0 and the sum is missing or zero. Its fields are still
                                // updated below.
                                restriction.Deleted = true;
                            }
                        }
                        else
                        {
                            // New restrictions come from the business object factory and take the
                            // trust as owner. Their state mirrors a Created, Confirmed or Blocked
                            // trust; for any other trust state the factory default is kept.
                            restriction = RBusinessObjectFactory.Current.CreateObject(typeof(RObjectRestriction)) as RObjectRestriction;
                            restriction.New = true;
                            restriction.Comment = "Ограничение, созданное по документу";
                            restriction.Flag = restrictParams.TypicalRestriction.Flag;
                            restriction.Owner = this.Trust;

                            if (this.Trust.ApplicationState == TrustState.Created)
                            {
                                restriction.ApplicationState = RObjectRestrictionState.Created;
                            }
                            if (this.Trust.ApplicationState == TrustState.Confirmed)
                            {
                                restriction.ApplicationState = RObjectRestrictionState.Confirmed;
                            }
                            if (this.Trust.ApplicationState == TrustState.Blocked)
                            {
                                restriction.ApplicationState = RObjectRestrictionState.Blocked;
                            }

                            // Running counters of a new restriction start at zero: count 0 and a
                            // zero sum in the agreement currency.
                            restriction.TempCount = 0;
                            restriction.TempSum = new RSum { AmountInMinimalUnit = 0, Currency = agreeVM.ThirdPartyAgreement.AgreeCurrency };
                        }

                        // A source limit is written only when its counter is in use; otherwise it
                        // is null. Example: a count of 5 with IsRestrictionOperationCountUsed
                        // false is stored as null.
                        restriction.SourceCount = restrictParams.IsRestrictionOperationCountUsed ?
                                restrictParams.RestrictionOperationCount : null;
                        restriction.SourceSum = restrictParams.IsRestrictionSummaUsed ?
                                restrictParams.RestrictionSumma : null;
                        restriction.RestrictionType = restrictParams.TypicalRestriction;
                        // The restriction's validity period copies the document's start and finish
                        // dates.
                        restriction.BeginDate = this.Document.StartDate;
                        restriction.EndDate = this.Document.FinishDate;
                        
                        //Получим основной счет
                        var mainAccount = agreeVM.ThirdPartyAgreement.MainAccounts.FirstOrDefault();

                        //если не найден основной счет выдадим ошибку
                        if (mainAccount == null)
                        {
                            // Without a main account the save fails with the agreement's name, ID
                            // and the operating date. The exception reaches OnOkCommand, which
                            // rolls the transaction back.
                            RErrorCollection coll = new RErrorCollection("TEXT", string.Format("Не найден основной счет договора №={0},ID={1}, действующий на дату {2}",
                                agreeVM.ThirdPartyAgreement.Name, agreeVM.ThirdPartyAgreement.ID, REnvironment.Current.OperDate));
                            throw new RGeneralException(coll);
                        }

                        //Проверим, содержится ли основной счет в коллекции ограничений
                        ITypicalLink tLink = RTypicalLink.GetTypicalLink(8);
                        // A link to the main account is built every time, in the NotActive state.
                        // It is added only when no existing link already has that account as its
                        // member, so the account is never linked twice.
                        var link = tLink.GetLink(restriction, mainAccount, RTypicalLinkMemberState.NotActive);
                        if (restriction.ObjectLinkCollection.Where(a => a.Member.ID == mainAccount.ID).Count() == 0)
                            restriction.ObjectLinkCollection.Add(link);

                        // Only newly created restrictions are appended to the document's
                        // collection; reused ones are already in it.
                        if (restriction.New && restrictionLink == null)
                        {
                            this.Trust.ObjectRestrictionCollection.Add(restriction);
                        }
                    }
                }
            }

            //Обработка удаления ограничений
            List<decimal> alteredRestrictions = new List<decimal>();

            // Deletion pass: a stored restriction whose agreement has no brief entry has its
            // account link and itself flagged deleted. AgreementList_CollectionChanged removes the
            // entry when an agreement is removed from the list.
            foreach (var restrictionVM in availableRestrictions)
            {
                if (!this.trustRestrictionsBrief.ContainsKey(restrictionVM.Agreement.ID))
                {
                    // The lookups assume the restriction and link from availableRestrictions are
                    // still in the collection. FirstOrDefault would give null, and the assignment
                    // would then throw.
                    this.Trust.ObjectRestrictionCollection.
                        Where(r => r.ID == restrictionVM.Restriction.ID).FirstOrDefault().
                        ObjectLinkCollection.Where(l => l.ID == restrictionVM.LinkID).FirstOrDefault().Deleted = true;
                    var index = this.Trust.ObjectRestrictionCollection.IndexOf(this.Trust.ObjectRestrictionCollection.Where(r => r.ID == restrictionVM.Restriction.ID).FirstOrDefault());
                    if (index != -1)
                    {
                        this.Trust.ObjectRestrictionCollection[index].Deleted = true;
                    }
                }
                else
                {
                    ShortObjectRestrictionParams restrictParams = this.trustRestrictionsBrief[restrictionVM.Agreement.ID];

                    if (!restrictParams.IsRestrictionUsed)
                    {
                        // Entries kept but switched off are only collected here and flagged in the
                        // loop below.
                        alteredRestrictions.Add(restrictionVM.Restriction.ID);
                    }
                }
            }

            //Помечаем для удаления ограничения
            foreach (decimal restrictionID in alteredRestrictions)
            {
                // Each collected ID is looked up again in the document's collection and flagged
                // deleted.
                var restriction = this.Trust.ObjectRestrictionCollection.Where(r => r.ID == restrictionID).FirstOrDefault();
                restriction.Deleted = true;
            }
        }

        /// <summary>
        /// Добавить доверенный договор
        /// </summary>
        /// <param name="agree">Догового</param>
        /// <param name="bSetOwner">Признак установки собственника в документе</param>
        protected override void _addAgreementHandler(IBaseAgree agree, bool bSetOwner = false)
        {
            // After the base adds the agreement, a trust tied to its agreement copies the
            // deactivation date only when exactly one agreement is attached. A second agreement
            // leaves the date unchanged.
            base._addAgreementHandler(agree, bSetOwner);

            //Если доверенность закрывается вместе с договором, надо установить это в документе
            if (this.IsFinishesSimultaneouslyWithTrustedAgree)
            {
                if (this.AgreementList.Count() == 1)
                {
                    this.Document.FinishDate = this.AgreementList.First().ThirdPartyAgreement.AgreeDeActivateDate;
                }
            }

            //Определяем возможность установки срока действия
            this.RaisePropertyChanged(() => this.IsFinishDateCheckBoxEnabled);
        }

        /// <summary>
        /// Обработка создания страницы создания представителя клиента
        /// </summary>
        /// <param name="activity">Деятельность</param>
        protected virtual void OnTrustConstructor(IActivity activity)
        {
            // Base-class settings for this document kind: the link IDs for agreements and third
            // parties, the base document type, and the style names used for the owner, agreement
            // and third-party parts.
            this.m_nDocumentAgreeLinkId = 11;
            this.m_nDocumentThirdPartyLinkId = 163;

            // OBTP starts at 0. In New mode it comes from the activity's DocumentTypeID, and in
            // every path it is finally set from Trust.TypeID.
            this.m_nDocumentOBTP = 0;
            this.m_BaseDocumentType = typeof(RTrust);

            this.m_sDocumentOwnerOsStyle = "AddPrincipalOsStyle";
            this.m_sAgreementOsStyle = "AddAgreementOsStyle";
            this.m_sThirdPartyOsStyle = "AddTrusteeOsStyle";

            this.IsFormEnabled = true;
            this.DocumentTypicalRestrictionCategory = TypicalRestricitonCategory.TypicalRestrictionForTrust;
            try
            {
                // A new document is created by type ID through the factory; a missing
                // DocumentTypeID gives type 0. A result that is not an RTrust becomes null and
                // raises an error.
                if (this.PhaseActivity.WorkingMode == ViewModelEditMode.New)
                {                    
                    this.m_nDocumentOBTP = (long)(this.PhaseActivity.DocumentTypeID.HasValue ? this.PhaseActivity.DocumentTypeID.Value : 0);

                    this.Trust = RBusinessObjectFactory.Current.CreateObject(this.m_nDocumentOBTP) as RTrust;

                    if (this.Trust == null)
                    {
                        throw new RGeneralException("Не удалось создать документ представителя клиента с переданным ИД типа=" + m_nDocumentOBTP);
                    }

                    this.Trust.New = true;
                    // The number is generated from the current local time. The finish date comes
                    // from the activity when given, otherwise from CalculateFinishDate.
                    this.Trust.GenerateNumber(DateTime.Now);

                    if (this.PhaseActivity.DocumentFinishDate.HasValue)
                    {
                        this.Trust.FinishDate = this.PhaseActivity.DocumentFinishDate;
                    }
                    else
                    {
                        this.Trust.CalculateFinishDate();
                    }

                }
                else if (!this.Trust.IsLoad)
                {
                    // An existing document is loaded only if it is not loaded yet, and a New flag
                    // left on it is cleared, so a later save treats it as existing.
                    this.Trust.Load();

                    if (this.Trust.New)
                    {
                        this.Trust.New = false;
                    }
                }

                // From here on the type ID always reflects the actual document, whether it was
                // created or loaded.
                this.m_nDocumentOBTP = this.Trust.TypeID;

                //Устанавливаем условие доверенности в первое значение
                if (string.IsNullOrWhiteSpace(this.Document.DocCondition))
                {
                    this.Document.DocCondition = this.TrustAvailableConditions.FirstOrDefault();
                }

                // Handlers are attached once the document exists. Stored restrictions are loaded
                // before OnCreateDocument adds the agreements and clients from the activity.
                this.AgreementSelectionChanged += new EventHandler(TrustViewModel_AgreementSelectionChanged);
                this.AgreementList.CollectionChanged += AgreementList_CollectionChanged;

                //Загружем параметры ограничения
                this.GetTrustRestrictionCommandExecute();

                //Добавим договоры и доверенных лиц
                this.OnCreateDocument();
            }
            catch (Exception ex)
            {
                //Очистим колекцию ошибок активности
                this.ScriptState.ErrorCollection.Clear();
                // Any failure replaces the activity's previous errors with this single exception
                // and terminates the activity, so the form does not open in a half-built state.
                this.ScriptState.ErrorCollection.Add(ex);

                this.Activity.Terminate();
            }
        }
        /// <summary>
        /// Коллекция договоров наблюдаемая
        /// </summary>
        /// <param name="sender">Отправитель</param>
        /// <param name="e">Аргумент сообщения</param>
        private void AgreementList_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Only removals are handled. Their brief entries are dropped so the deletion pass in
            // SaveRestrictions flags their restrictions deleted. The checkbox state is refreshed
            // because it depends on the agreement count.
            if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Remove)
            {
                foreach (ThirdPartyAgreementViewModel removedAgree in e.OldItems)
                {
                    this.trustRestrictionsBrief.Remove(removedAgree.ThirdPartyAgreement.ID);
                }

                this.RaisePropertyChanged(() => this.IsFinishDateCheckBoxEnabled);
            }
        }
        /// <summary>
        /// Обработка события изменения договора в списке ДДС
        /// </summary>
        /// <param name="sender">Отправитель</param>
        /// <param name="e">Аргумент события</param>
        private void TrustViewModel_AgreementSelectionChanged(object sender, System.EventArgs e)
        {
            // The selected agreements decide whether restriction editing and its parameter fields
            // are enabled, so both are refreshed.
            this.RaisePropertyChanged(() => this.IsRestrictionParamsEnabled);
            this.RaisePropertyChanged(() => this.IsRestrictionEnabled);
        }

        /// <summary>
        /// Флаг доступности кнопки добавления собственника
        /// </summary>
        /// <returns>Признак доступности</returns>
        protected override bool VirtThirdPartyOSIsEnabled()
        {
            // The button is enabled only while no third party is attached, matching the
            // single-third-party rule in AddThirdPartyCommandCanExecute.
            return this.ThirdPartyList.Count < 1;
        }

        /// <summary>
        /// Создание документа
        /// </summary>
        protected override void OnCreateDocument()
        {
            // Base creation runs first, and then the trust-specific filling from the activity.
            base.OnCreateDocument();

            this.OnCreateTrustDocument();
        }

        /// <summary>
        /// Создать документ "представитель дебитора\кредитора
        /// </summary>
        protected virtual void OnCreateTrustDocument()
        {
            // Only new documents are filled from the activity: its agreements and clients are
            // added, and the in-favour flag is copied when the activity provides one.
            if (this.EditMode == ViewModelEditMode.New)
            {
                this.AddAgreementsFromList(this.PhaseActivity.AgreeList, false);
                this.AddThirdPartiesFromList(this.PhaseActivity.ClientList);

                if (this.PhaseActivity.InFavourOfThirdParty.HasValue)
                {
                    this.IsInFavourOfThirdParty = this.PhaseActivity.InFavourOfThirdParty.Value;
                }

                if (this.IsInFavourOfThirdParty)
                {
                    // A trust in favour of a third party needs an agreement. The document owner
                    // becomes the third party linked to the first agreement.
                    if (this.AgreementList.Count() == 0)
                    {
                        throw new RGeneralException("Не указан доверенный договор!");
                    }

                    this.Document.Owner = this.GetAgreementFutureOwner(this.AgreementList.First().ThirdPartyAgreement);
                }

                //Если доверенность автоподтверждается, устанавливаем состояние "подтвержден" и даем обновление привязки
                if (this.PhaseActivity.AutoConfirm.HasValue && this.PhaseActivity.AutoConfirm.Value)
                {
                    // Auto-confirmed documents switch to Confirmed before the first save, and the
                    // state caption is refreshed.
                    this.Trust.ApplicationState = TrustState.Confirmed;
                    this.RaisePropertyChanged(() => this.DocumentStateName);
                }
            }
        }

        /// <summary>
        /// Получить будущего собственника договора
        /// </summary>
        /// <param name="agree">Договор</param>
        /// <returns>Собственник движения по счетам договора</returns>
        protected RClient GetAgreementFutureOwner(IBaseAgree agree)
        {
            var lst = agree.ObjectLinkCollection.Where((testlink) =>
            {
                // Candidate links are those whose typical link member ID equals
                // m_nAgreeThirdPersonPairId and whose application state ID is 1.
                return testlink.TypicalLinkMember.ID == m_nAgreeThirdPersonPairId && testlink.State.ApplicationStateID == 1;
            });

            if (lst.Count() == 0)
            {
                // With no such link, an error naming the agreement ID is thrown.
                throw new RGeneralException(string.Format("К договору ИД={0} третье лицо не привязано!", agree.ID));
            }

            var lnk = lst.FirstOrDefault();
            RClient ownerClient;

            // Of the first matching link, the client end is returned, with the Owner side checked
            // first. A link with no client on either end throws.
            if (lnk.Owner.TypeID == (long)RObjectStandardTypes.Client)
            {
                ownerClient = lnk.Owner as RClient;
            }
            else if (lnk.Member.TypeID == (long)RObjectStandardTypes.Client)
            {
                ownerClient = lnk.Member as RClient;
            }
            else
            {
                throw new RGeneralException("Ошибка получения третьего лица из связи");
            }

            return ownerClient;
        }

        /// <summary>
        /// Обработка валидации параметров из формы
        /// </summary>
        /// <param name="param">Параметр валидации</param>
        protected override void OnValidate(object param)
        {
            // Errors from earlier validations are cleared, so only the current findings are
            // reported. Delete mode skips every check below.
            this.m_ValidationErrors.Clear();
            TrustSaveModes mode = param == null ? TrustSaveModes.SaveNew : (TrustSaveModes)param;

            if (mode != TrustSaveModes.Delete)
            {
                //Устанавливаем собственника
                if (this.DocumentOwner == null)
                {
                    m_ValidationErrors.Add(new RGeneralException("TEXT", "Не указан доверитель"));
                }

                if (this.ThirdPartyList.Count == 0)
                {
                    m_ValidationErrors.Add(new RGeneralException("TEXT", "Не выбраны доверенные лица"));
                }

                if (this.AgreementList.Count == 0)
                {
                    m_ValidationErrors.Add(new RGeneralException("TEXT", "Не указаны договоры, входящие в документ "));
                }

                // Restrictions switched on in the form while no agreement has a brief entry means
                // the parameters were never stored.
                if (this.trustRestrictionsBrief.Count() == 0 && this.IsRestrictionUsed)
                {
                    m_ValidationErrors.Add(new RGeneralException("TEXT", "Не заполнены параметры ограничения"));
                }

                BrokenRestrictionTypes.Clear();
                foreach (KeyValuePair<decimal, ShortObjectRestrictionParams> agreeParams in this.trustRestrictionsBrief)
                {
                    ShortObjectRestrictionParams restrictParams = agreeParams.Value;

                    if (restrictParams.IsRestrictionUsed)
                    {
                        // When an entry's restriction is not fully set, each counter that is in
                        // use but missing adds its own error, naming the agreement fetched through
                        // the factory.
                        if (!restrictParams.IsRestrictionSet)
                        {
                            if (restrictParams.IsRestrictionSummaUsed && !restrictParams.IsRestrictionSummaSet)
                            {
                                m_ValidationErrors.Add(new RGeneralException("TEXT",
                                   string.Format("Для ограничения по договору {0} должна быть задана сумма ограничения",
                                   RBusinessObjectFactory.Current.GetObject(agreeParams.Key, RObjectStandardTypes.Agree).Name)));
                            }

                            if (restrictParams.IsRestrictionOperationCountUsed && !restrictParams.IsRestrictionOperationCountSet)
                            {
                                m_ValidationErrors.Add(new RGeneralException("TEXT",
                                    string.Format("Для ограничения по договору {0} должно быть задано количество операций",
                                    RBusinessObjectFactory.Current.GetObject(agreeParams.Key, RObjectStandardTypes.Agree).Name)));
                            }
                        }
                    }

                    //Если выбрано типовое ограничение не учитывающие счетчик операций и сумм 
                    //добавим ошибку в ScriptState (MessageBoxServiceImage.Warning)
                    if (restrictParams.IsRestrictionUsed &&
                        !restrictParams.TypicalRestriction.OperationCountersEnabled &&
                        !restrictParams.TypicalRestriction.SummaCountersEnabled &&
                        !BrokenRestrictionTypes.Contains(restrictParams.TypicalRestriction.ID))
                    {
                        // A typical restriction keeping neither counter is reported once per type
                        // ID. BrokenRestrictionTypes records IDs already reported and is cleared
                        // at the start of each validation.
                        BrokenRestrictionTypes.Add(restrictParams.TypicalRestriction.ID);
                        var error = new RGeneralException(string.Format("Типовое ограничение '{0}' не может быть использовано, т.к. по нему не ведется ни счетчик операции, ни сумм", restrictParams.TypicalRestriction.Name));
                        m_ValidationErrors.Add(error);
                    }
                }
            }

            // The base implementation handles the collected m_ValidationErrors.
            base.OnValidate();
        }

        /// <summary>
        /// Связь между контрактом и представителем
        /// </summary>
        public static decimal m_nTrustTrustedAgreementPairId = 206;

        /// <summary>
        /// Связь между документом и представителем
        /// </summary>
        public static decimal m_nTrustTrusteePairId = 207;

        /// <summary>
        /// Связь между представителем и вложениями
        /// </summary>
        public static decimal m_nTrustAttachedFilePairId = 260;

        /// <summary>
        /// Связь между контрактом и третьим лицом
        /// </summary>
        public static decimal m_nAgreeThirdPersonPairId = 254;

        /// <summary>
        /// Per-validation list of typical restriction IDs already reported by OnValidate, used to
        /// avoid duplicate errors.
        /// </summary>
        private List<decimal> BrokenRestrictionTypes = new List<decimal>();
        /// <summary>
        /// Type declarations are looked up once per instance when fields are initialised. OwnerName
        /// and ThirdPartyTabItemName test inheritance against the minor-representative and
        /// guardianship declarations.
        /// </summary>
        IType minorRepresentativeDocumentType = RTypePull.GetTypeDeclaration(147);
        IType trustDocumentType = RTypePull.GetTypeDeclaration(104);
        IType GuardianshipDocumentType = RTypePull.GetTypeDeclaration(146);

        /// <summary>
        /// Краткие параметры ограничений
        /// </summary>
        protected Dictionary<decimal, ShortObjectRestrictionParams> trustRestrictionsBrief = new Dictionary<decimal, ShortObjectRestrictionParams>();

    }
}
