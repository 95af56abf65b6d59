/*
 * Backs the probate case document form. It extends the third-party-rights document view model with
 * one payout agreement, a typical restriction, and a legacy list that mirrors the inherited
 * AgreementList. Agreements arrive through typical operations whose completion handlers check link
 * permission and deposit status before setting SelectedAgreement or SelectedPayOffAgreement. The
 * payout agreement and the legacy list are read lazily from the document's object links on first
 * access, guarded by first-load flags, and the AgreementListChanged handler keeps the legacy list
 * in step. On OK, one transaction saves the general fields, then the agreement and payout links,
 * then the document.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using System.Linq.Expressions;
using QUARATOR.Activity.Core;
using QUARATOR.Collection.RViews;
using QUARATOR.Business.Agree;
using QUARATOR.Business.Document;
using QUARATOR.Business.Card;
using QUARATOR.Business.Client;
using QUARATOR.Business.Core;
using QUARATOR.Business.Currency;
using QUARATOR.Business.EffectPeriod;
using QUARATOR.Business.Legal;
using QUARATOR.Business.Payment;
using QUARATOR.Business.TypeManager;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Documents.DALDAVEL.Applications.Activities;
using QUARATOR.Documents.DALDAVEL.Applications.ViewModels;
using QUARATOR.Money;
using QUARATOR.View.Core;
using QUARATOR.ViewModel.Core;
using RAgreement = QUARATOR.Business.Agree.RBaseAgree;
using QUARATOR.Business.Core.RObjects;
using System.Windows;

namespace QUARATOR.Documents.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// <para 
    ///   xml:lang = "ru">
    /// Представляет объект монитор для документа Наследственное дело
    /// </para>
    /// </summary>
    public class ProbateCaseViewModel : ThirdPartyRightsDocumentViewModel<ProbateCaseState>
    {
        /// <summary>
        /// Guards LegacyAgreementList so it is built from AgreementList and the document links only
        /// on the first read; after that, only the AgreementListChanged handler changes it.
        /// </summary>
        private bool m_bFirstAgreementParamsLoad = true;
        private Dictionary<decimal, bool> m_AgreementRestrictionType = new Dictionary<decimal, bool>();

        #region .ctor
        /// <summary>
        /// Конструктор по умолчанию
        /// Создает новый пустой документ "Наследственное дело"
        /// </summary>
        /// <param name="activity">
        /// <para 
        ///   xml:lang = "ru">
        ///   Планируюмая активность
        /// </para>
        /// </param>
        public ProbateCaseViewModel(IActivity activity)
            : base(activity)
        {
            // Set before OnCreateDocument is called at the end of the constructor, so base-class
            // logic reading these fields there sees this document type's link, operation and style
            // values.
            m_nDocumentAgreeLinkId = 160m;
            m_nDocumentThirdPartyLinkId = 161m;
            m_nDocumentOBTP = 776L;
            m_sDocumentOwnerOsStyle = "AddTestatorOsStyle";
            m_sAgreementOsStyle = "AddAgreementOsStyle";
            IsFormEnabled = true;
            DocumentTypicalRestrictionCategory = TypicalRestricitonCategory.TypicalRestrictionForProbateCase;
            try
            {
                // The cast throws if the activity is not a ProbateCaseActivity; the catch below
                // then records that exception and terminates the activity.
                if (((ProbateCaseActivity)activity).WorkingMode == ViewModelEditMode.New)
                {
                    // Only New mode creates a fresh document here, numbered from the current time
                    // and stamped with the current script user as creator.
                    ProbateCaseDocument = new RProbateCaseDocument(true);
                    ProbateCaseDocument.GenerateNumber(DateTime.Now);
                    ProbateCaseDocument.CreationUser = ScriptState.User;

                    var ae = activity as ProbateCaseActivity;

                    // The first-load flag is cleared before the agreement is set, so the
                    // SelectedPayOffAgreement getter will not later overwrite it with whatever it
                    // finds in the new document's links.
                    if (!ae.PayOffAgreementID.IsNull)
                    {
                        m_bPayOffAgreementFirstLoad = false;
                        var PayOffAgreement = ThirdPartyRightsHelper.GetAgreement(ae.PayOffAgreementID.Value.Value);
                        // The activity's payout agreement goes through the same permission and
                        // eligibility checks as one the user picks; if a check fails, no payout
                        // agreement is selected.
                        this._addPayOffAgreementHandler(PayOffAgreement);
                    }
                }
                // Subscribed before OnCreateDocument runs, so the handler sees any agreement list
                // changes made while the document is created.
                AgreementListChanged += new EventHandler(ProbateCaseViewModel_AgreementListChanged);

                this.OnCreateDocument();
            }
            catch (Exception ex)
            {
                // Any failure during construction replaces the collected errors with this single
                // exception and terminates the activity.
                ScriptState.ErrorCollection.Clear();
                ScriptState.ErrorCollection.Add(ex);
                Activity.Terminate();
            }
        }
        #endregion .ctor

        #region .prop

        ///<summary>
        ///  <para xml:lang="ru"> Активность родительского дизайнера </para>
        ///</summary>
        private ProbateCaseActivity PhaseActivity
        {
            get { return base.PhaseActivity as ProbateCaseActivity; }
        }

        /// <summary>
        /// Typical link used both to check permission for a payout agreement and to create the
        /// payout link when saving.
        /// </summary>
        private decimal ProbateCasePayOffSourceLinkId
        {
            get { return 174m; }
        }
        /// <summary>
        /// Identifies payout links among the document's object links; the legacy list, the payout
        /// getter and SaveAgreements all filter by this pair ID.
        /// </summary>
        private decimal ProbateCaseAgreePayOffSourcePairId
        {
            get { return RProbateCaseDocument.m_nProbateCaseAgreePayOffSourcePairId; }
        }

        public ITypicalRestriction SelectedProbateCaseRestriction
        {
            get { return ProbateCaseDocument.TypicalRestriction; }
            set
            {
                // Writes straight into the document, so the chosen restriction is saved with it
                // and is what OnValidate checks for null.
                ProbateCaseDocument.TypicalRestriction = value;
                RaisePropertyChanged(() => SelectedProbateCaseRestriction);            
            }
        }

        /// <summary>
        /// <para xml:lang="ru">Документ наследственного дела </para>
        /// </summary>
        public RProbateCaseDocument ProbateCaseDocument
        {
            // Uses as, so this returns null if the base Document is of another type.
            get { return Document as RProbateCaseDocument; }
            set
            {
                Document = value;
                RaisePropertyChanged(() => ProbateCaseDocument);
            }
        }

        private LegacyAgreementViewModelsCollection m_LegacyAgreementList = new LegacyAgreementViewModelsCollection();
        public LegacyAgreementViewModelsCollection LegacyAgreementList
        {
            get
            {
                // An entry is marked IsForPayOff when the document already has a payout-pair link
                // to that agreement. Example: agreements 10 and 20, with a payout link to 20, give
                // entry 20 IsForPayOff true and entry 10 disabled.
                if (m_bFirstAgreementParamsLoad)
                {
                    IEnumerable<LegacyAgreementViewModel> tempLegacyList = AgreementList.Select(agreeVM => new LegacyAgreementViewModel(agreeVM.ThirdPartyAgreement,
                        (ProbateCaseDocument.ObjectLinkCollection.Where(link => link.TypicalLinkMember.ID == ProbateCaseAgreePayOffSourcePairId && link.Member.ID == agreeVM.ThirdPartyAgreement.ID).Count() > 0
                            ), IsEnabled));
                    LegacyAgreementViewModel PayOffAgreement = tempLegacyList.Where(la => la.IsForPayOff == true).FirstOrDefault();
                    foreach (var item in tempLegacyList)
                        m_LegacyAgreementList.Add(item);
                    // When a payout entry exists, every other entry gets IsEnabled false, the
                    // negation of the payout entry's IsForPayOff. Without one, entries keep the
                    // IsEnabled value passed to their constructor.
                    foreach (var item in m_LegacyAgreementList)
                        if (PayOffAgreement != null && item.ThirdPartyAgreement.ID != PayOffAgreement.ThirdPartyAgreement.ID)
                            item.IsEnabled = !(PayOffAgreement.IsForPayOff);

                    m_bFirstAgreementParamsLoad = false;
                }

                return m_LegacyAgreementList;
            }
        }

        /// <summary>
        /// <para xml:lang="ru">ПроверЯет, добавлено ли уже типовое ограничение </para>
        /// </summary>
        public bool IsTypicalProbateCaseRestrictionExists
        {
            // True only when there is exactly one restriction; zero or several give false.
            get { return DocumentTypicalRestrictions.Count() == 1; }
        }

        private bool m_bPayOffAgreementFirstLoad = true;
        private IBaseAgree m_SelectedPayOffAgreement;
        public IBaseAgree SelectedPayOffAgreement
        {
            get
            {
                // The first read wraps the member ID of the first payout-pair link in a new
                // RAgreement, or gives null if there is none. Later reads return the cached field,
                // so link changes made after that are not re-read.
                if (m_bPayOffAgreementFirstLoad)
                {
                    var payOffAgree = ((IObject)Document).ObjectLinkCollection
                        .Where(testlink => testlink.TypicalLinkMember.ID == ProbateCaseAgreePayOffSourcePairId)
                        .Select(link => new RAgreement(link.Member.ID));
                    m_SelectedPayOffAgreement = payOffAgree.FirstOrDefault();
                    m_bPayOffAgreementFirstLoad = false;
                }
                return m_SelectedPayOffAgreement;
            }
            set
            {
                // The setter changes only the selection; the document links are reconciled in
                // SaveAgreements.
                m_SelectedPayOffAgreement = value;
                RaisePropertyChanged(() => SelectedPayOffAgreement);
            }
        }

        private ICommand m_addPayOffAgreementCommand;
        public ICommand AddPayOffAgreementCommand
        {
            get
            {
                if (m_addPayOffAgreementCommand == null)
                {
                    // Created once and cached. Adding is allowed only while the object is being
                    // edited or created.
                    m_addPayOffAgreementCommand = new RDelegateCommand(() => AddPayOffAgreementCommandExecute(),
                        () => AddPayOffAgreementCommandCanExecute());
                }
                return m_addPayOffAgreementCommand;
            }
        }
        private void AddPayOffAgreementCommandExecute()
        {
            // Runs the same typical operation and parameter list used for ordinary agreements, but
            // with AddPayOffAgreementHandler as the completion callback.
            RunOperation(SetAgreementTypicalOperation, SetAgreementTypicalOperationParameterList, AddPayOffAgreementHandler);
        }
        protected virtual bool AddPayOffAgreementCommandCanExecute()
        {
            return IsEditObject || IsNewObject;
        }

        private ICommand m_ClearPayOffAgreementCommand;
        public ICommand ClearPayOffAgreementCommand
        {
            get
            {
                if (m_ClearPayOffAgreementCommand == null)
                {
                    m_ClearPayOffAgreementCommand = new RDelegateCommand(ClearPayOffAgreementCommandExecute, ClearPayOffAgreementCommandCanExecute);
                }
                return m_ClearPayOffAgreementCommand;
            }
        }
        private void ClearPayOffAgreementCommandExecute()
        {
            // Setting null also makes ClearPayOffAgreementCommandCanExecute return false until a
            // new payout agreement is chosen.
            SelectedPayOffAgreement = null;
        }
        private bool ClearPayOffAgreementCommandCanExecute()
        {
            return SelectedPayOffAgreement != null;
        }
        private void AddPayOffAgreementHandler(IActivity sender)
        {
            // The base completion handler runs first. When SelectedObjectID is zero, no agreement
            // is loaded, but the form is still re-enabled below.
            OperationFinishedHandler(sender);
            if (SelectedObjectID != 0)
            {
                var agree = ThirdPartyRightsHelper.GetAgreement(SelectedObjectID);
                // The handler shows message boxes and raises property changes, so it runs directly
                // only on the dispatcher thread. Otherwise it is queued, and then the form flags
                // below are reset before it runs.
                if (System.Windows.Application.Current.Dispatcher.CheckAccess())
                    _addPayOffAgreementHandler(agree);
                else
                {
                    System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            _addPayOffAgreementHandler(agree);
                        }));
                }
            }
            IsFormEnabled = true;
            IsLongAction = false;
        }

        /// <summary>
        /// Outcomes: an agreement not in AgreementList returns true with no deposit check. One in
        /// the list that is not a deposit shows the deposit message and returns false. One in the
        /// list that is a deposit shows the inheritance message and returns false.
        /// </summary>
        private bool _checkPayOffAgreement(IBaseAgree agree)
        {
            bool bCanSelectPayOffAgreement = false;

            if (AgreementList.Where(agreeVM => agreeVM.ThirdPartyAgreement.ID == agree.ID).Count() != 0)
            {
                if (!((RBaseAgree)agree).BankProduct.IsDeposit)
                {
                    QUARATOR.Unity.Core.ServiceLocator.Instance.Resolve<IMessageBoxService>().Show(
                "Договор выплаты должен быть депозитного характера!",
                "Ошибка",
                MessageBoxServiceButton.Ok,
                MessageBoxServiceImage.Error);
                }
                else
                {
                    bCanSelectPayOffAgreement = false;
                    QUARATOR.Unity.Core.ServiceLocator.Instance.Resolve<IMessageBoxService>().Show(
"Вы выбрали договор, указанный в наследстве!",
"Ошибка",
MessageBoxServiceButton.Ok,
MessageBoxServiceImage.Error);
                }
            }
            else
            {
                bCanSelectPayOffAgreement = true;
            }

            return bCanSelectPayOffAgreement;
        }
        private void _addPayOffAgreementHandler(IBaseAgree agree)
        {
            // Permission is checked first, and && skips the eligibility check and its messages
            // when permission already failed.
            bool b = true;
            //проверка прав учета по указанному агреементу
            b &= _checkAgreeLinkPermission(
                agree,
                ProbateCasePayOffSourceLinkId,
                ProbateCaseAgreePayOffSourcePairId);

            b = b && _checkPayOffAgreement(agree);

            if (b)
            {
                SelectedPayOffAgreement = agree;
            }
        }
        /// <summary>
        /// Rejects the current payout agreement with a message, then rejects non-deposit
        /// agreements. Only a deposit agreement that is not the payout one returns true.
        /// </summary>
        private bool _checkAgreement(IBaseAgree agree)
        {
            bool b = false;

            if (SelectedPayOffAgreement != null && SelectedPayOffAgreement.ID == agree.ID)
            {
                b = false;
                QUARATOR.Unity.Core.ServiceLocator.Instance.Resolve<IMessageBoxService>().Show(
       "Вы выбрали договор, использующийся для выплаты!",
       "Ошибка",
       MessageBoxServiceButton.Ok,
       MessageBoxServiceImage.Error);
            }
            else
            {
                if (!((RBaseAgree)agree).BankProduct.IsDeposit)
                {
                    QUARATOR.Unity.Core.ServiceLocator.Instance.Resolve<IMessageBoxService>().Show(
                    "Договор должен быть депозитного характера!",
                    "Ошибка",
                    MessageBoxServiceButton.Ok,
                    MessageBoxServiceImage.Error);
                }
                else
                {
                    b = true;
                }
            }
            return b;
        }
        protected override void _addAgreementHandler(IBaseAgree agree, bool bSetOwner = false)
        {
            bool b = true;

            // Ordinary agreements are checked against the base agreement link and the document's
            // agreement pair, not the payout link.
            b &= _checkAgreeLinkPermission(agree, m_nDocumentAgreeLinkId, Document.DocumentAgreePairId);
            b = b && _checkAgreement(agree);

            if (b)
            {
                SelectedAgreement = agree;
            }
        }

        #endregion .prop

        #region .methods

        ///<summary>
        ///  <para xml:lang="ru"> Consts.Oep операции на подтверждение использования данных </para>
        ///</summary>
        protected override void OnOkCommand(object param)
        {
            // Only Edit and New modes save; in any other mode OK does nothing here.
            if (this.EditMode == ViewModelEditMode.Edit || this.EditMode == ViewModelEditMode.New)
            {
                MessageBoxServiceResult result;
                result = QUARATOR.Unity.Core.ServiceLocator.Instance.Resolve<IMessageBoxService>().Show("Сохранить?", "Подтверждение операции", MessageBoxServiceButton.OkCancel, MessageBoxServiceImage.Question);
                if (result == MessageBoxServiceResult.Ok)
                {
                    // The pooled provider is locked for the whole transaction, so other code
                    // locking the same provider cannot interleave its work with this save.
                    using (var provider = REnvironment.Current.SaveProviderPool.GetProvider())
                    {
                        lock (provider)
                        try
                        {
                            // base.OnOkCommand runs only after a successful commit, so the form
                            // closes only when the save has gone through.
                            provider.BeginTransaction(ScriptState);
                            SaveProbateCase(provider);
                            provider.Commit();
                            base.OnOkCommand();
                        }
                        catch (RGeneralException ex)
                        {
                            //если ошибки есть, надо откатить транзакцию
                            if (provider.IsTransactionActive) provider.Rollback();
                            //показать сообщение об ошибке
                            bool okResult = ShowErrors(ex.ErrorCollection);
                            // If ShowErrors returns true, the whole save is retried in a new
                            // transaction.
                            if (okResult)
                            {
                                try
                                {
                                    provider.BeginTransaction(ScriptState);
                                    SaveProbateCase(provider);
                                    provider.Commit();
                                    base.OnOkCommand();
                                }
                                catch (RGeneralException exc)
                                {
                                    // On the retry, the transaction is rolled back only if the
                                    // exception's error-only subset is non-empty. Otherwise, if
                                    // the transaction is still active, it is committed and the
                                    // form closes as on success.
                                    if (exc.ErrorCollection.GetOnlyErrorsCollection.Count > 0)
                                    {
                                        if (provider.IsTransactionActive) provider.Rollback();
                                        ShowErrors(exc.ErrorCollection);
                                    }
                                    else if (provider.IsTransactionActive)
                                    {
                                        provider.Commit();
                                        base.OnOkCommand();
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        private void SaveProbateCase(IRSaveProvider provider)
        {
            // Fields and links are set on the document first, because ProbateCaseDocument.Save
            // writes whatever state the document holds at that point.
            this.SaveGeneralParameters();
            this.SaveAgreements();
            ProbateCaseDocument.Save(provider);
        }

        private void SaveGeneralParameters()
        {
            // A zero OIDS is filled with the current user's ID, converted through int to decimal;
            // a value that is already set is kept.
            if (ProbateCaseDocument.OIDS == 0)
                ProbateCaseDocument.OIDS = (decimal)(int)REnvironment.Current.User.ID;
            // Every successful save marks the case Executed and copies the testator chosen in the
            // form into Owner.
            ProbateCaseDocument.ApplicationState = ProbateCaseState.Executed;
            ProbateCaseDocument.Owner = DocumentOwner;
        }
        protected override void SaveAgreements()
        {
            // The base class saves the ordinary agreement links first; this override then handles
            // only the payout pair.
            base.SaveAgreements();
        
            IBaseAgree payOffAgreement = this.SelectedPayOffAgreement;

            // If the document already links to the selected payout agreement, that link is
            // revived; otherwise a new source link is created and dated now.
            IObjectLink payOffLink = this.ProbateCaseDocument.ObjectLinkCollection.FindLink(ProbateCaseAgreePayOffSourcePairId, payOffAgreement);

            if (payOffLink == null)
            {
                var payOffTypicalLink = RTypicalLink.GetTypicalLink(ProbateCasePayOffSourceLinkId);
                var payOffRLink = (RObjectLink)payOffTypicalLink.GetLink(ProbateCaseDocument, payOffAgreement, RTypicalLinkMemberState.Source);
                payOffRLink.StartDate = DateTime.Now;
                ProbateCaseDocument.ObjectLinkCollection.Add(payOffRLink);
            }
            else
                payOffLink.Deleted = false;

            // Every other payout-pair link is marked deleted, so exactly one payout link stays
            // live. Example: links to 10 and 20 with payout 20 selected leave only the link to 20
            // undeleted.
            foreach (RObjectLink link in ProbateCaseDocument.ObjectLinkCollection.Where(link => link.TypicalLinkMember.ID == ProbateCaseAgreePayOffSourcePairId))
                if (payOffAgreement.ID != link.Member.ID)
                    link.Deleted = true;
        }

        protected override RNamedNullableValueListBase OnGetAgreementTypicalOperationParametersList()
        {
            RNamedNullableValue param;
            RNamedNullableValueListBase l = base.OnGetAgreementTypicalOperationParametersList();
            // Adds a fixed bacplist parameter to the base operation parameters for agreement
            // selection; the base list is kept and extended.
            param = new RNamedNullableValue("bacplist", new StringWrapper("~16,17"));
            l.Add(param);
            return l;
        }

        /// <summary>
        /// <para xml:lang="ru">Метод вызывается при создании нового документа</para>
        /// </summary>
        protected override void OnCreateDocument()
        {
            base.OnCreateDocument();

            // Only new documents pull agreements from the activity's AgreeList; an existing
            // document keeps its own links.
            if (EditMode == ViewModelEditMode.New)
                AddAgreementsFromList(PhaseActivity.AgreeList, false);
        }

        protected override void OnValidate(object param)
        {
            // Errors from earlier runs are cleared, and each failed check below adds one message.
            // The base validation runs last, with this list filled.
            m_ValidationErrors.Clear();
            if (String.IsNullOrEmpty(ProbateCaseDocument.Name))
            {
                m_ValidationErrors.Add(new RGeneralException(@"TEXT", "Не заполнено поле номер документа"));
            }
            if (DocumentOwner == null)
            {
                m_ValidationErrors.Add(new RGeneralException(@"TEXT", String.Format("Не указан завещатель")));
            }
            if (AgreementList.Count == 0)
            {
                m_ValidationErrors.Add(new RGeneralException(@"TEXT", String.Format("Не указаны договоры, входящие в завещание")));
            }
            if (SelectedPayOffAgreement == null)
            {
                m_ValidationErrors.Add(new RGeneralException(@"TEXT", String.Format("Не задан договор выплаты")));
            }
            else
            {
                // The owner match is checked only when a testator is set, since a missing testator
                // is already reported above.
                if (DocumentOwner != null && DocumentOwner.ID != SelectedPayOffAgreement.Owner.ID)
                {
                    m_ValidationErrors.Add(new RGeneralException(@"TEXT", String.Format("Владелец договора выплаты не является завещателем")));
                }
                // The payout agreement must be a deposit, checked again here because selection
                // paths can skip the deposit check.
                if (!((RBaseAgree)SelectedPayOffAgreement).BankProduct.IsDeposit)
                {
                    m_ValidationErrors.Add(new RGeneralException(@"TEXT", String.Format("Договор выплаты должен быть депозитного характера")));
                }
            }
            if (ProbateCaseDocument.TypicalRestriction==null)
            {
                m_ValidationErrors.Add(new RGeneralException(@"TEXT", String.Format("Не задано типовое ограничение")));
            }
            // Any number of non-deposit inherited agreements adds a single error.
            if (AgreementList.Where(agreeVM => !((RBaseAgree)agreeVM.ThirdPartyAgreement).BankProduct.IsDeposit).Count() > 0)
            {
                m_ValidationErrors.Add(new RGeneralException(@"TEXT", String.Format("Договора наследства должны быть депозитного характера")));
            }
            base.OnValidate();
        }

        #endregion .methods

        #region events

        /// <summary>
        /// Brings the legacy list in line with AgreementList in two passes. Entries whose agreement
        /// ID is gone are removed, then each missing agreement is added with IsForPayOff false.
        /// Removals are gathered first because removing while enumerating the collection would
        /// fail.
        /// </summary>
        private void ProbateCaseViewModel_AgreementListChanged(object sender, EventArgs e)
        {
            IList<LegacyAgreementViewModel> agreeRemoveList = new List<LegacyAgreementViewModel>();
            // Reading LegacyAgreementList here also triggers its first-load build if it has not
            // happened yet.
            foreach (LegacyAgreementViewModel lap in LegacyAgreementList)
            {
                if (AgreementList.Where(agreeVM => agreeVM.ThirdPartyAgreement.ID == lap.ThirdPartyAgreement.ID).Count() == 0)
                    agreeRemoveList.Add(lap);
            }        
            foreach(var item in agreeRemoveList)
                LegacyAgreementList.Remove(item);

            IList<ThirdPartyAgreementViewModel> agreeAddList = new List<ThirdPartyAgreementViewModel>();
            foreach (ThirdPartyAgreementViewModel agreeVM in AgreementList)
            {
                // Entries are matched here by agreement object reference, whereas the removal pass
                // above matches by ID.
                if(LegacyAgreementList.Where(lap => lap.ThirdPartyAgreement == agreeVM.ThirdPartyAgreement).Count() == 0)
                    agreeAddList.Add(agreeVM);
            }
            foreach (ThirdPartyAgreementViewModel vm in agreeAddList)
                LegacyAgreementList.Add(new LegacyAgreementViewModel(vm.ThirdPartyAgreement, false, IsEnabled));
        }
        #endregion events
    }
}
