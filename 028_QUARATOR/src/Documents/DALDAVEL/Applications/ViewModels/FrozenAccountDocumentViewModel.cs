/*
 * Edits a document that freezes a client's accounts. It records the freeze reason and the stoplist
 * or decision details, and saves one account restriction per listed agreement. The stoplist and
 * decision fields are not stored on their own: each one is a positional token inside the
 * document's DocCondition string, read and rewritten through the code helper, and every setter
 * revalidates and raises change notifications. In create mode the constructor builds and numbers a
 * new document, adds the activity's agreements, and for a preset Reason1 binds the owner's IsKfm
 * stoplist entry. On OK, after the user confirms, SaveDocument runs inside one provider
 * transaction, with a single retry that the user can allow from the error dialog.
 */
namespace QUARATOR.Documents.DALDAVEL.Applications.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Globalization;
    using System.Linq;
    using System.Windows.Input;
    using Activities;
    using Activity.Core;
    using Business.Agree;
    using Business.Client;
    using Business.Core;
    using Business.Document;
    using Business.Financial;
    using Business.Legal;
    using Business.Money;
    using Business.TypeManager;
    using BusinessFactory;
    using Collection;
    using Common;
    using Controls;
    using Core;
    using FinancialMonitoring;
    using FinancialMonitoring.Oes;
    using Unity.Core;
    using View.Core;
    using ViewModel.Core;

    /// <summary>
    /// The base class is closed over FrozenAccountDocumentState. Document, AgreementList,
    /// DocumentOwner, AddError/RemoveError and RunOperation are not declared here and are used as
    /// the base provides them.
    /// </summary>
    public class FrozenAccountDocumentViewModel : ThirdPartyRightsDocumentViewModel<FrozenAccountDocumentState>
    {
        #region private & protected fields

        /// <summary>
        /// Null until first read; the FreezeAssetsStoplistSubjectCodeHelper property resolves it
        /// once from ServiceLocator and then reuses it.
        /// </summary>
        private IFreezeAssetsStoplistSubjectCodeHelper m_FreezeAssetsStoplistSubjectCodeHelper;
        /// <summary>
        /// Resolved lazily by the StoplistManager property, like the code helper above.
        /// </summary>
        private IStoplistManager m_StoplistManager;

        private ICommand m_ShowClientInfoCommand;
        private ICommand m_ShowStoplistEntryInfoCommand;

        private ICommand m_SetStoplistSubjectCommand;

        /// <summary>
        /// Both typical operations are looked up once per view model instance, in field
        /// initialisers that run before the constructor body. SetStoplistSubjectTypicalOperation
        /// returns this one for an INatural owner and the Jur one for an ILegal owner.
        /// </summary>
        private ITypicalOperation
            m_SetStoplistSubjectFisTypicalOperation =
                REnvironment.Current.SystemPreferences.TypicalOperationManager.GetTypicalOperation(
                    TypicalOperationSystemName.ACTIVITY_STOPLIST_SUBJECT_SET_FIS);

        private ITypicalOperation
            m_SetStoplistSubjectJurTypicalOperation =
                REnvironment.Current.SystemPreferences.TypicalOperationManager.GetTypicalOperation(
                    TypicalOperationSystemName.ACTIVITY_STOPLIST_SUBJECT_SET_JUR);

        /// <summary>
        /// A single list instance that the SetStoplistSubjectTypicalOperationParameterList getter
        /// clears and refills on every read. A reference taken earlier therefore changes after the
        /// next read.
        /// </summary>
        private RNamedNullableValueListBase
            objSetStoplistSubjectTypicalOperationParameterList = new RNamedNullableValueList();

        /// <summary>
        /// Set by LoadDocumentRestriction, and copied onto every restriction that SaveRestrictions
        /// keeps or creates.
        /// </summary>
        private ITypicalRestriction m_DocumentTypicalRestriction;
        /// <summary>
        /// True only when the chosen typical restriction has ID 83, whether it was picked for a new
        /// document or read from an existing one.
        /// </summary>
        private Boolean m_IsDefaultRestrictionUsed;

        private ICommand m_AddAllAgreementsCommand;

        #endregion

        #region ctor

        /// <summary>
        /// The constructor never lets an exception escape. Anything thrown in the try block becomes
        /// the only entry in ScriptState.ErrorCollection, and the activity is terminated.
        /// </summary>
        public FrozenAccountDocumentViewModel(IActivity activity) : base(activity)
        {
            m_nDocumentAgreeLinkId = (Decimal) 190;
            m_nDocumentOBTP = 922;
            IsFormEnabled = true;

            DocumentTypicalRestrictionCategory = TypicalRestricitonCategory.TypicalRestrictionForFrozenAccountDocument;

            try
            {
                // Only create mode builds a document here. In other modes FrozenAccountDocument is
                // read from the base Document, and LoadDocumentRestriction then reads its saved
                // restrictions.
                if (PhaseActivity.WorkingMode == ViewModelEditMode.Create)
                {
                    FrozenAccountDocument = new RFrozenAccountDocument(true);
                    FrozenAccountDocument.GenerateNumber(DateTime.Now);
                    // Must run after the document is assigned, because the base logic and the
                    // freeze-reason setter below both write into FrozenAccountDocument.
                    OnCreateDocument();

                    // A preset Reason1 fixes the reason: IsFreezeReasonEnabled and
                    // SetStoplistSubjectCommand are both disabled for it. The owner must therefore
                    // already sit in a stoplist whose IsKfm is set.
                    if (PhaseActivity.FreezeReason != null &&
                        PhaseActivity.FreezeReason.Value == FreezeAssetsReason.Reason1)
                    {
                        // The setter calls InitIdCode, which resets DocCondition for the reason.
                        // The subject number written next goes into that fresh template.
                        SelectedFreezeReason = PhaseActivity.FreezeReason.Value;
                        // DocumentOwner is cast to IClientInStoplist, and the first entry of any
                        // IsKfm stoplist is taken. If there are several such entries, the order of
                        // StoplistEntries decides which one wins.
                        var match = ((IClientInStoplist) DocumentOwner).StoplistEntries
                            .Where(sle => sle.Stoplist.IsKfm).FirstOrDefault();
                        if (match == null)
                        {
                            throw new RGeneralException(
                                "Невозможно создать документ о замораживании средств, т.к. клиент не включен в стоп-лист экстремистов");
                        }
                        // Only the entry's Number is stored, as token 3. Stoplist date and number
                        // stay empty, so the CheckProperty call below flags them until the user
                        // fills them in.
                        StoplistEntry = match;
                    }
                }
                // Restriction loading comes before validation. An existing document with no
                // restrictions throws there and ends the activity through the catch below.
                LoadDocumentRestriction();
                CheckProperty();
            }
            catch (Exception ex)
            {
                // The collection is cleared first so the constructor failure is reported alone,
                // without leftovers from earlier steps.
                ScriptState.ErrorCollection.Clear();
                ScriptState.ErrorCollection.Add(ex);
                Activity.Terminate();
            }
        }

        #endregion

        #region public & protected properties

        /// <summary>
        /// Narrows the base PhaseActivity. If the activity is of another type this returns null,
        /// and members that read FreezeReason, AgreeList or Owner from it will throw.
        /// </summary>
        private FrozenAccountDocumentActivity PhaseActivity
        {
            get { return base.PhaseActivity as FrozenAccountDocumentActivity; }
        }

        private IFreezeAssetsStoplistSubjectCodeHelper FreezeAssetsStoplistSubjectCodeHelper
        {
            get
            {
                if (m_FreezeAssetsStoplistSubjectCodeHelper == null)
                {
                    m_FreezeAssetsStoplistSubjectCodeHelper =
                        ServiceLocator.Instance.Resolve<IFreezeAssetsStoplistSubjectCodeHelper>();
                }
                return m_FreezeAssetsStoplistSubjectCodeHelper;
            }
        }

        /// <summary>
        /// Has no storage of its own: it is a typed view of the base Document, and the setter
        /// raises a change notification for this name as well.
        /// </summary>
        public RFrozenAccountDocument FrozenAccountDocument
        {
            get { return Document as RFrozenAccountDocument; }
            set
            {
                Document = value;
                RaisePropertyChanged(() => FrozenAccountDocument);
            }
        }

        public Boolean IsDocumentClosed
        {
            // Reads the document's application state on every call, so it reflects state changes
            // without a notification of its own.
            get { return FrozenAccountDocument.ApplicationState == FrozenAccountDocumentState.CLOSED; }
        }

        protected IStoplistManager StoplistManager
        {
            get
            {
                if (m_StoplistManager == null)
                {
                    m_StoplistManager = ServiceLocator.Instance.Resolve<IStoplistManager>();
                }
                return m_StoplistManager;
            }
        }

        #endregion

        #region protected methods

        protected override void OnCreateDocument()
        {
            base.OnCreateDocument();

            AddAgreementsFromList(PhaseActivity.AgreeList, false);
        }

        /// <summary>
        /// Check document properties
        /// </summary>
        private void CheckProperty()
        {
            // Recomputes field errors from the current reason and tokens. Each check either adds
            // or removes its key, so calling this after every edit keeps the error set in step
            // with the data.
            if (SelectedFreezeReason == FreezeAssetsReason.NotSet)
            {
                AddError("SelectedFreezeReason", new RError("TEXT", "Не задано основание замораживания"));
            }
            else
            {
                RemoveError("SelectedFreezeReason");
            }

            // Reason1 needs stoplist date, stoplist number and subject number. Decision errors
            // left over from an earlier Reason2 are cleared.
            if (SelectedFreezeReason == FreezeAssetsReason.Reason1)
            {
                if (StoplistDate == null)
                {
                    AddError("StoplistDate", new RError("TEXT", "Дата перечня должна быть задана"));
                }
                else
                {
                    RemoveError("StoplistDate");
                }

                // The stoplist number is kept as a raw string, so blank or whitespace counts as
                // missing. The other fields are missing when their token does not parse.
                if (String.IsNullOrWhiteSpace(StoplistNumber))
                {
                    AddError("StoplistNumber", new RError("TEXT", "Номер перечня должен быть задан"));
                }
                else
                {
                    RemoveError("StoplistNumber");
                }

                if (StoplistSubjectNumber == null)
                {
                    AddError("StoplistSubjectNumber", new RError("TEXT", "Номер записи должен быть задан"));
                }
                else
                {
                    RemoveError("StoplistSubjectNumber");
                }

                RemoveError("DecisionDate");
                RemoveError("DecisionNumber");
            }
            else if (SelectedFreezeReason == FreezeAssetsReason.Reason2)
            {
                // Reason2 needs decision date and decision number, and clears the Reason1 field
                // errors. Because the decision fields share tokens 1 and 2 with the stoplist
                // fields, both checks read the same string.
                if (DecisionDate == null)
                {
                    AddError("DecisionDate", new RError("TEXT", "Дата решения должна быть задана"));
                }
                else
                {
                    RemoveError("DecisionDate");
                }

                if (DecisionNumber == null)
                {
                    AddError("DecisionNumber", new RError("TEXT", "Номер решения должен быть задан"));
                }
                else
                {
                    RemoveError("DecisionNumber");
                }

                RemoveError("StoplistDate");
                RemoveError("StoplistNumber");
                RemoveError("StoplistSubjectNumber");
            }

            // This final block runs after the per-reason checks. NotSet clears every field error.
            if (SelectedFreezeReason == FreezeAssetsReason.NotSet)
            {
                RemoveError("StoplistNumber");
                RemoveError("StoplistSubjectNumber");
                RemoveError("StoplistDate");
                RemoveError("DecisionDate");
                RemoveError("DecisionNumber");
            }
            else if (FrozenAccountDocument.DocCondition.Length > 24)
            {
                AddError("StoplistNumber", new RError("TEXT", "Превышено максимально допустимое количество знаков"));
                AddError("StoplistSubjectNumber",
                    new RError("TEXT", "Превышено максимально допустимое количество знаков"));
            }
            else if (SelectedFreezeReason != FreezeAssetsReason.Reason1)
            {
                RemoveError("StoplistNumber");
                RemoveError("StoplistSubjectNumber");
            }
        }

        /// <summary>
        /// Override method OnValidate
        /// </summary>
        protected override void OnValidate()
        {
            // The list is cleared before the agreement check so earlier runs leave nothing behind.
            // An empty AgreementList adds an error, and the base checks run after it.
            m_ValidationErrors.Clear();
            if (AgreementList.Count == 0)
            {
                m_ValidationErrors.Add(new RGeneralException("TEXT", "Не указаны договоры, входящие в документ "));
            }
            base.OnValidate();
        }

        /// <summary>
        /// Загрузить ограничение документа
        /// </summary>
        private void LoadDocumentRestriction()
        {
            // A new document takes the typical restriction with ID 83 from
            // DocumentTypicalRestrictions. An existing one reuses the RestrictionType of its first
            // saved restriction.
            if (IsNewObject)
            {
                DocumentTypicalRestriction = DocumentTypicalRestrictions.Where(restr => restr.ID == 83).FirstOrDefault();
            }
            else if (FrozenAccountDocument.ObjectRestrictionCollection.Count > 0)
            {
                DocumentTypicalRestriction = FrozenAccountDocument.ObjectRestrictionCollection.FirstOrDefault().RestrictionType;
            }
            else
            {
                // An existing document with no restrictions cannot be edited; the constructor's
                // catch turns this into a terminated activity.
                throw new RGeneralException(new RError("TEXT", "Ошибка чтения ограничений по документу"));
            }

            IsDefaultRestrictionUsed = (DocumentTypicalRestriction.ID == 83);
        }

        protected virtual void SaveDocument(IRSaveProvider provider)
        {
            // Order matters: restrictions are reconciled and attached to
            // ObjectRestrictionCollection before FrozenAccountDocument.Save runs on the same
            // provider and transaction.
            SaveGeneralParameters();
            SaveAgreements();
            SaveRestrictions(provider);
            FrozenAccountDocument.Save(provider);
        }

        private void SaveGeneralParameters()
        {
            // OIDS is set to the current user's ID only when the document is new; edits keep the
            // stored value.
            if (IsNewObject)
            {
                FrozenAccountDocument.OIDS = Convert.ToDecimal(REnvironment.Current.User.ID);
            }
        }

        /// <summary>
        /// Reconciles the document's restrictions with AgreementList. Each listed agreement ends up
        /// with one restriction linked to its main account, and every other restriction is flagged
        /// Deleted.
        /// </summary>
        protected virtual void SaveRestrictions(IRSaveProvider provider)
        {
            // Collects every link, from every document restriction, in which either end has the
            // account type.
            var FindedRestrictionsOwnership =
                from r in Document.ObjectRestrictionCollection
                from link in r.ObjectLinkCollection
                where
                (link.Member.TypeID == (Decimal) RObjectStandardTypes.RSTAND_TYPE_ACCOUNT ||
                 link.Owner.TypeID == (Decimal) RObjectStandardTypes.RSTAND_TYPE_ACCOUNT)
                select link;

            // Projects each link to its owning restriction and the agreement that owns the linked
            // account, then keeps only rows whose owner has the Agree type. Both queries are
            // deferred, so every lookup in the loop below re-reads the current collection.
            var FindedRestrictions =
                from link in FindedRestrictionsOwnership
                select new
                {
                    restriction_id = link.ID,
                    restriction = link.Owner as RObjectRestriction,
                    agree = (link.Member as IAccount).Owner
                } into a
                where a.agree.TypeID == (Decimal) RObjectStandardTypes.Agree
                select a;

            // Example: the document has restrictions for agreements A and B, and AgreementList now
            // holds only A. A's restriction is reused and kept, while B's, with its links, gets
            // Deleted set after the loop.
            var keptRestrictions = new List<RObjectRestriction>();

            foreach (ThirdPartyAgreementViewModel agreeVM in AgreementList)
            {
                // Matches by agreement ID. If more than one restriction belongs to the same
                // agreement, only the first is reused and kept; the rest fall into the delete
                // pass.
                var matchedTask =
                    FindedRestrictions.Where(a => a.agree.ID == agreeVM.ThirdPartyAgreement.ID).
                        FirstOrDefault();

                RObjectRestriction restriction;
                if (matchedTask != null)
                {
                    restriction = matchedTask.restriction;
                }
                else
                {
                    // A new restriction is created with the document as its Owner. Its state
                    // mirrors the document: INITIAL, WORKING and CLOSED map one to one, and any
                    // other document state leaves the factory default.
                    restriction = RBusinessObjectFactory.Current.CreateObject(typeof(RObjectRestriction)) as RObjectRestriction;
                    restriction.New = true;
                    restriction.Comment = "Ограничение, созданное по документу";
                    restriction.Flag = DocumentTypicalRestriction.Flag;
                    restriction.Owner = FrozenAccountDocument;

                    if (FrozenAccountDocument.ApplicationState ==
                        FrozenAccountDocumentState.INITIAL)
                    {
                        restriction.ApplicationState = RObjectRestrictionState.INITIAL;
                    }

                    if (FrozenAccountDocument.ApplicationState ==
                        FrozenAccountDocumentState.WORKING)
                    {
                        restriction.ApplicationState = RObjectRestrictionState.WORKING;
                    }

                    if (FrozenAccountDocument.ApplicationState ==
                        FrozenAccountDocumentState.CLOSED)
                    {
                        restriction.ApplicationState = RObjectRestrictionState.CLOSED;
                    }
                }

                // Type, dates and sum are written to reused restrictions as well. Changing the
                // document's start or finish date therefore updates every kept restriction on
                // save.
                restriction.RestrictionType = DocumentTypicalRestriction;

                restriction.BeginDate = FrozenAccountDocument.StartDate;
                restriction.EndDate = FrozenAccountDocument.FinishDate;
                // The sum amount is always 0; only the currency varies, found through the
                // agreement's CURC.
                restriction.SourceSum = new RSum(
                    RCurrencyCollection.CurrencyCollection.Find(agreeVM.ThirdPartyAgreement.CURC), 0);

                //  Найдем основной счет договора
                IAccount mainAccount = agreeVM.ThirdPartyAgreement.MainAccounts.FirstOrDefault();

                //Если не найден - ошибка
                if (mainAccount == null)
                {
                    // The exception carries the agreement's name, its ID and the current operation
                    // date. OnOkCommand's RGeneralException handler rolls back and shows it.
                    RErrorCollection errors = new RErrorCollection("TEXT", String.Format("Не найден основной счет договора №={0},ID={1}, действующий на дату {2}", agreeVM.ThirdPartyAgreement.Name, agreeVM.ThirdPartyAgreement.ID, REnvironment.Current.OperDate));
                    throw new RGeneralException(errors);
                }

                // A link is obtained from typical link 8 on every pass, but it is added only when
                // the restriction has no link to this account ID yet, so repeated saves do not
                // duplicate links.
                var typicalLink = RTypicalLink.GetTypicalLink(8);
                var restrLink = typicalLink.GetLink(restriction, mainAccount,
                    RTypicalLinkMemberState.LINK_RIGHT_UNCONDITIONAL);

                if (restriction.ObjectLinkCollection.Where((link) => link.Member.ID == mainAccount.ID).Count() == 0)
                    restriction.ObjectLinkCollection.Add(restrLink);

                // Only restrictions created in this pass are appended, so reused ones are not
                // added a second time.
                if (restriction.New && matchedTask == null)
                {
                    FrozenAccountDocument.ObjectRestrictionCollection.Add(restriction);
                }

                keptRestrictions.Add(restriction);
            }

            // The restrictions kept by the agreement loop are excluded from the query below;
            // every other restriction on the document, together with all its links, has its
            // Deleted flag set.
            var FindedForDeleteRestrictions = FrozenAccountDocument.ObjectRestrictionCollection.Where((restr) => !keptRestrictions.Any(kept => kept.ID == restr.ID));
                
            foreach (var item in FindedForDeleteRestrictions)
            {
                item.Deleted = true;
                foreach (var restrLinkItem in item.ObjectLinkCollection)
                {
                    restrLinkItem.Deleted = true;
                }
            }
        }

        /// <summary>
        /// Override method OnCanOkCommand
        /// </summary>
        protected override Boolean OnCanOkCommand()
        {
            // OK is disabled while GetTemporaryErrors yields anything, on top of the base
            // conditions.
            return base.OnCanOkCommand() && (GetTemporaryErrors.Count() == 0) ;
        }

        /// <summary>
        /// Override method OnOkCommand
        /// </summary>
        protected override void OnOkCommand()
        {
            // Saving happens only in Create or Delete mode. In any other mode this override does
            // nothing, not even base.OnOkCommand.
            if (EditMode == ViewModelEditMode.Create ||
                EditMode == ViewModelEditMode.Delete)
            {
                var result =
                    MessageBox.Show("Сохранить", "Подтверждение операции",
                        MessageBoxServiceButton.YesNo, MessageBoxServiceImage.Question);

                // Answering No leaves the document unsaved and the dialog open.
                if (result == MessageBoxServiceResult.Yes)
                {
                    // The provider comes from a pool and is disposed at the end of the using
                    // block. The lock keeps the whole save and retry sequence exclusive on this
                    // provider object.
                    using (var provider = REnvironment.Current.SaveProviderPool.GetProvider())
                    {
                        lock (provider)
                        {
                            try
                            {
                                provider.BeginTransaction(ScriptState);
                                SaveDocument(provider);
                                provider.Commit();
                                // The base OK handling runs only after a successful commit.
                                base.OnOkCommand();
                            }
                            catch (RGeneralException orderError)
                            {
                                // The first RGeneralException rolls back any active transaction
                                // and refreshes bindings. ShowErrors then returns whether the save
                                // may be tried again; when it returns false, the error is not
                                // added to ScriptState.ErrorCollection.
                                if (provider.IsTransactionActive)
                                {
                                    provider.Rollback();
                                    RaisePropertyChanged(() => FrozenAccountDocument);
                                }

                                Boolean bPossibleToledit = ShowErrors(orderError.ErrorCollection);

                                //пробуем сохранить заново
                                if (bPossibleToledit)
                                {
                                    try
                                    {
                                        // The retry repeats the whole save, including
                                        // SaveRestrictions, against the object state left after
                                        // the rollback.
                                        provider.BeginTransaction(ScriptState);
                                        SaveDocument(provider);
                                        provider.Commit();
                                        base.OnOkCommand();
                                    }
                                    catch (RGeneralException orderError2)
                                    {
                                        // The retry fails only if GetOnlyErrorsCollection has
                                        // entries. Otherwise, if the transaction is still active,
                                        // it is committed and the dialog completes.
                                        if (orderError2.ErrorCollection.GetOnlyErrorsCollection.Count > 0)
                                        {
                                            if (provider.IsTransactionActive)
                                            {
                                                provider.Rollback();
                                                RaisePropertyChanged(() => FrozenAccountDocument);
                                            }

                                            ScriptState.ErrorCollection.Add(orderError2);

                                            ShowErrors(orderError2.ErrorCollection);
                                        }
                                        else
                                        {
                                            if (provider.IsTransactionActive)
                                            {
                                                provider.Commit();
                                                base.OnOkCommand();
                                            }
                                        }
                                    }
                                    catch (Exception error)
                                    {
                                        // Any other exception during the retry rolls back, is
                                        // recorded in ScriptState and is shown; there is no
                                        // further retry.
                                        if (provider.IsTransactionActive)
                                        {
                                            provider.Rollback();
                                            RaisePropertyChanged(() => FrozenAccountDocument);
                                        }

                                        ScriptState.ErrorCollection.Add(error);

                                        ShowErrors(error);
                                    }
                                }
                            }
                            catch (Exception error)
                            {
                                // A non-RGeneralException on the first attempt is reported without
                                // a retry.
                                if (provider.IsTransactionActive)
                                {
                                    provider.Rollback();
                                    RaisePropertyChanged(() => FrozenAccountDocument);
                                }

                                ScriptState.ErrorCollection.Add(error);

                                ShowErrors(error);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Override method OnCloseCommand
        /// </summary>
        protected override void OnCloseCommand()
        {
            // The error collection is replaced with USER_CANCEL, so the caller sees the dialog as
            // cancelled rather than failed.
            ScriptState.ErrorCollection.Clear();
            ScriptState.ErrorCollection.Add(RError.USER_CANCEL);
            base.OnCloseCommand();
        }

        #endregion

        #region view properties & commands

        public IDictionary<FreezeAssetsReason, String> FreezeReasonList
        {
            // A new dictionary is built on every read.
            get { return EnumUtility.GetDictionary<FreezeAssetsReason>(false); }
        }

        public FreezeAssetsReason SelectedFreezeReason
        {
            get { return FrozenAccountDocument.FreezeAssetsReason; }
            // Changing the reason calls InitIdCode, which overwrites DocCondition with the
            // helper's template for the new reason. For example, switching from Reason1 to Reason2
            // drops the stoplist date, number and subject tokens.
            set
            {
                FrozenAccountDocument.FreezeAssetsReason = value;
                InitIdCode();
                CheckProperty();

                RaisePropertyChanged(() => SelectedFreezeReason);
                // The two grid flags are derived from the reason, so they are notified here; the
                // view has no other trigger for them.
                RaisePropertyChanged(() => IsGridPart1Visible);
                RaisePropertyChanged(() => IsGridPart2Visible);
            }
        }

        public Boolean IsGridPart1Visible
        {
            get { return (SelectedFreezeReason == FreezeAssetsReason.Reason1); }
        }

        public Boolean IsGridPart2Visible
        {
            get { return (SelectedFreezeReason == FreezeAssetsReason.Reason2); }
        }

        public Boolean IsClientTypeEnabled
        {
            // The client type can be chosen only when the phase activity has no Owner.
            get { return (IsEnabled && (PhaseActivity.Owner == null) ); }
        }

        /// <summary>
        /// Token layout is shared. Position 1 holds StoplistDate or DecisionDate, position 2
        /// StoplistNumber or DecisionNumber, and position 3 the subject number. Which pair is
        /// meaningful depends on SelectedFreezeReason.
        /// </summary>
        public String StoplistNumber
        {
            get
            {
                return GetIdCodeToken(2);
            }

            set
            {
                SetIdCodeToken(value, 2);
                CheckProperty();
                RaisePropertyChanged(() => StoplistNumber);
            }
        }

        public DateTime? StoplistDate
        {
            get
            {
                // Parsing is exact: eight digits, day then month then four-digit year, with the
                // invariant culture. An empty or malformed token yields null.
                var dateToken = GetIdCodeToken(1);

                DateTime? result = null;

                DateTime res;
                if (DateTime.TryParseExact(dateToken, "ddMMyyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out res))
                {
                    result = res;
                }

                return result;
            }
            set
            {
                // A null date writes an empty token, which the getter then reads back as null.
                var dateToken = String.Empty;

                if (value != null)
                {
                    dateToken = value.Value.ToString("ddMMyyyy");
                }

                SetIdCodeToken(dateToken, 1);
                CheckProperty();
                RaisePropertyChanged(() => StoplistDate);
            }
        }

        public Decimal? StoplistSubjectNumber
        {
            get
            {
                var token = GetIdCodeToken(3);

                Decimal? result = null;

                Decimal res;
                // Parsed with the current culture. A token that is not a number gives null, and
                // CheckProperty treats that as missing.
                if (Decimal.TryParse(token, out res))
                {
                    result = res;
                }

                return result;
            }
            set
            {
                // The boxed Decimal? is passed to the helper as is, so null handling depends on
                // SetIdCodeToken.
                SetIdCodeToken(value, 3);
                CheckProperty();
                RaisePropertyChanged(() => StoplistSubjectNumber);
            }
        }

        /// <summary>
        /// Nothing is cached: each read creates a new entry object and loads it from KfmStoplist by
        /// the current subject number. It returns null when there is no subject number.
        /// </summary>
        private IStoplistEntry StoplistEntry
        {
            get
            {
                var result = default(IStoplistEntry);
                if (StoplistSubjectNumber != null)
                {
                    result = RBusinessObjectFactory.Current.CreateObject<IStoplistEntry>();
                    result.Load(StoplistManager.KfmStoplist, StoplistSubjectNumber.Value);
                }
                return result;
            }
            // Only the entry's Number is kept, so reading the property back reloads the entry by
            // that number.
            set { StoplistSubjectNumber = value.Number; }
        }

        public Boolean IsFreezeReasonEnabled
        {
            // Disabled when the activity preset Reason1. The non-short-circuit & evaluates both
            // sides even when IsEnabled is false.
            get { return (IsEnabled & ((PhaseActivity.FreezeReason == null) || (PhaseActivity.FreezeReason.Value != FreezeAssetsReason.Reason1))); }
        }

        public DateTime? DecisionDate
        {
            get
            {
                // Reads token 1, the same position as StoplistDate, with the same exact ddMMyyyy
                // parsing.
                var dateToken = GetIdCodeToken(1);

                DateTime? result = null;

                DateTime res;
                if (DateTime.TryParseExact(dateToken, "ddMMyyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out res))
                {
                    result = res;
                }

                return result;
            }
            set
            {
                var dateToken = String.Empty;

                if (value != null)
                {
                    dateToken = value.Value.ToString("ddMMyyyy");
                }

                SetIdCodeToken(dateToken, 1);
                CheckProperty();
                RaisePropertyChanged(() => DecisionDate);
            }
        }

        public Decimal? DecisionNumber
        {
            get
            {
                // Reads token 2, the position StoplistNumber returns as a raw string, and parses
                // it as a Decimal.
                var token = GetIdCodeToken(2);

                Decimal? result = null;

                Decimal res;
                if (Decimal.TryParse(token, out res))
                {
                    result = res;
                }

                return result;
            }
            set
            {
                SetIdCodeToken(value, 2);
                CheckProperty();
                RaisePropertyChanged(() => DecisionNumber);
            }
        }

        public ICommand ShowClientInfoCommand
        {
            get
            {
                // Each command is created once, on first read. RDelegateCommand receives both the
                // execute and can-execute delegates.
                if (m_ShowClientInfoCommand == null)
                {
                    m_ShowClientInfoCommand = new RDelegateCommand(() => ShowClientInfoCommandExecute(),
                                                                 () => ShowClientInfoCommandCanExecute());
                }
                return m_ShowClientInfoCommand;
            }
        }

        private void ShowClientInfoCommandExecute()
        {
            OperationEngineHelper.ExecuteTransitionBySystemName(TransitionSystemName.ACTIVITY_INFO,
                DocumentOwner);
        }

        private Boolean ShowClientInfoCommandCanExecute()
        {
            // Without a document owner there is no client to show.
            if (DocumentOwner == null)
                return false;

            return OperationEngineHelper.CanExecuteTransitionBySystemName(DocumentOwner, TransitionSystemName.ACTIVITY_INFO);
        }

        public ICommand ShowStoplistEntryInfoCommand
        {
            get
            {
                if (m_ShowStoplistEntryInfoCommand == null)
                {
                    m_ShowStoplistEntryInfoCommand = new RDelegateCommand(() => ShowStoplistEntryInfoCommandExecute(),
                                                                 () => ShowStoplistEntryInfoCommandCanExecute());
                }
                return m_ShowStoplistEntryInfoCommand;
            }
        }

        private void ShowStoplistEntryInfoCommandExecute()
        {
            OperationEngineHelper.ExecuteTransitionBySystemName(TransitionSystemName.ACTIVITY_INFO,
                StoplistEntry);
        }

        private Boolean ShowStoplistEntryInfoCommandCanExecute()
        {
            try
            {
                // False when there is no entry or the subject number is null or 0. Each
                // StoplistEntry read here reloads the entry.
                return ((StoplistEntry == null) || (StoplistSubjectNumber == null) || (StoplistSubjectNumber.Value == 0))
                           ? false
                           : OperationEngineHelper.CanExecuteTransitionBySystemName(StoplistEntry,
                               TransitionSystemName.ACTIVITY_INFO);
            }
            catch
            {
                // Any exception, for example from loading the entry, disables the command instead
                // of reaching the UI.
                return false;
            }
        }

        public ICommand SetStoplistSubjectCommand
        {
            get
            {
                if (m_SetStoplistSubjectCommand == null)
                {
                    m_SetStoplistSubjectCommand = new RDelegateCommand(() => SetStoplistSubjectCommandExecute(),
                                                                       () => SetStoplistSubjectCommandCanExecute());
                }
                return m_SetStoplistSubjectCommand;
            }
        }

        private void SetStoplistSubjectCommandExecute()
        {
            // The handler runs when the operation finishes. The operation itself may be null when
            // the owner is neither INatural nor ILegal.
            RunOperation(SetStoplistSubjectTypicalOperation,
                SetStoplistSubjectTypicalOperationParameterList,
                SetStoplistSubjectHandler);
        }

        private Boolean SetStoplistSubjectCommandCanExecute()
        {
            // Allowed while creating or editing, with an owner present, and only if the activity
            // did not preset Reason1.
            return (IsEditObject || IsNewObject) && (DocumentOwner != null) &&
                   ((PhaseActivity.FreezeReason == null) ||
                    (PhaseActivity.FreezeReason.Value != FreezeAssetsReason.Reason1));
        }

        private void SetStoplistSubjectHandler(IActivity sender)
        {
            // The base handler runs first; SelectedObjectID is then read, and 0 is treated as
            // nothing chosen.
            OperationFinishedHandler(sender);

            if (SelectedObjectID != 0)
            {
                var sle = RBusinessObjectFactory.Current.GetObject<IStoplistEntry>(SelectedObjectID);
                // Setting the number rewrites token 3 and revalidates, whatever the current reason
                // is.
                StoplistSubjectNumber = sle.Number;

                // Only under Reason1 with an IsKfm stoplist are date and number filled in. They
                // come from the stoplist version in force on the date the owner was matched to
                // this entry; with no match or no version they stay unchanged.
                if (SelectedFreezeReason == FreezeAssetsReason.Reason1 && sle.Stoplist.IsKfm)
                {
                    var match = DocumentOwner.StoplistMatches.Where(m => m.StoplistEntryID == sle.ID).FirstOrDefault();
                    if (match != null)
                    {
                        var version = sle.Stoplist.VersionHistory.GetVersion(match.MatchDate);
                        if (version != null)
                        {
                            StoplistDate = version.Date;
                            StoplistNumber = version.Version;
                        }
                    }
                }
            }
        }

        public ITypicalOperation SetStoplistSubjectTypicalOperation
        {
            get
            {
                // The choice depends only on the owner's runtime type: INatural, then ILegal,
                // otherwise null.
                if (DocumentOwner != null)
                {
                    if (DocumentOwner is INatural)
                        return m_SetStoplistSubjectFisTypicalOperation;
                    if (DocumentOwner is ILegal)
                        return m_SetStoplistSubjectJurTypicalOperation;
                    return null;
                }
                return null;
            }
        }

        public RNamedNullableValueListBase SetStoplistSubjectTypicalOperationParameterList
        {
            get
            {
                // Cleared first so entries from the previous read do not pile up.
                objSetStoplistSubjectTypicalOperationParameterList.Clear();

                String strFilter = "";

                objSetStoplistSubjectTypicalOperationParameterList.Add(new RNamedNullableValue("SelectObject",
                    new NumberWrapper("1")));

                IClient cl = DocumentOwner;

                if (cl is INatural)
                {
                    INatural n = cl as INatural;
                    // For a natural person the client ID and a *-delimited surname/name/patronymic
                    // string are passed. The string ends with a directive that sets the field's
                    // IsEnabled to False.
                    objSetStoplistSubjectTypicalOperationParameterList.AddRange(new RNamedNullableValueList()
                    {
                        new RNamedNullableValue("ИдКлиента", new NumberWrapper(n.ID)),
                        new RNamedNullableValue("Имя", new StringWrapper(String.Format("*{0}*{1}*{2}*;Имя.IsEnabled=False",
                            n.NAMF, n.NAMI, n.NAMO)))
                    });
                }
                else if (cl is ILegal)
                {
                    ILegal l = cl as ILegal;
                    // For a legal entity the client ID and the *-wrapped name are passed, with the
                    // same IsEnabled=False directive.
                    objSetStoplistSubjectTypicalOperationParameterList.AddRange(new RNamedNullableValueList()
                    {
                        new RNamedNullableValue("ИдКлиента", new NumberWrapper(l.ID)),
                        new RNamedNullableValue("Наименование", new StringWrapper(String.Format("*{0}*;Наименование.IsEnabled=False",
                            l.Name)))
                    });
                }


                if (!String.IsNullOrEmpty(strFilter))
                {
                    objSetStoplistSubjectTypicalOperationParameterList.Add(new RNamedNullableValue(
                        "ПараметрыФильтра", new StringWrapper(strFilter)));
                }

                return objSetStoplistSubjectTypicalOperationParameterList;
            }
        }

        public ITypicalRestriction DocumentTypicalRestriction
        {
            get
            {
                return m_DocumentTypicalRestriction;
            }

            set
            {
                // A plain stored value; LoadDocumentRestriction and any binding set it through
                // here so the change is notified.
                m_DocumentTypicalRestriction = value;
                RaisePropertyChanged(() => DocumentTypicalRestriction);
            }
        }

        public Boolean IsDefaultRestrictionUsed
        {
            get
            {
                return m_IsDefaultRestrictionUsed;
            }

            set
            {
                m_IsDefaultRestrictionUsed = value;
                RaisePropertyChanged(() => IsDefaultRestrictionUsed);
            }
        }

        private String GetIdCodeToken(Int32 position)
        {
            // Every token read goes to the helper with the current DocCondition string. Only
            // positions 1 to 3 are used in this class.
            return FreezeAssetsStoplistSubjectCodeHelper.GetIdCodeToken(FrozenAccountDocument.DocCondition, position);
        }

        private void SetIdCodeToken(Object value, Int32 position)
        {
            // The helper returns the whole new DocCondition, and it replaces the document's
            // string.
            FrozenAccountDocument.DocCondition = FreezeAssetsStoplistSubjectCodeHelper.SetIdCodeToken(FrozenAccountDocument.DocCondition, value, position);
            // All five projections are notified, because positions are shared and any token change
            // can alter several of them.
            RaisePropertyChanged(() => StoplistDate);
            RaisePropertyChanged(() => StoplistNumber);
            RaisePropertyChanged(() => StoplistSubjectNumber);
            RaisePropertyChanged(() => DecisionDate);
            RaisePropertyChanged(() => DecisionNumber);
        }

        private void InitIdCode()
        {
            String code;
            // The helper builds the template from the reason alone, so the previous DocCondition
            // is not carried over.
            FreezeAssetsStoplistSubjectCodeHelper.InitIdCode(SelectedFreezeReason, out code);
            FrozenAccountDocument.DocCondition = code;
        }
        protected override ObservableCollection<Object> OnGetAgreementGridToolBarItems()
        {
            // Built once and cached in the inherited field. The three items bind to add, add-all
            // and delete, and delete receives "agree" as its parameter.
            if (m_AgrementGridToolbarItems == null)
            {
                m_AgrementGridToolbarItems = new ObservableCollection<Object>
                                                 {
                                                     new RViewModelMenuItem
                                                     {
                                                         Icon = Images.Plus32X32BitmapImage,
                                                         Header = "Добавить",
                                                         ToolTip = "Добавить",
                                                         ItemCommand = AddAgreementCommand
                                                     },
                                                     new RViewModelMenuItem
                                                     {
                                                         Icon = Images.PlusAll32X32BitmapImage,
                                                         Header = "Добавить все договора клиента",
                                                         ToolTip = "Добавить все договора клиента",
                                                         ItemCommand = AddAllAgreementsCommand
                                                     },
                                                     new RViewModelMenuItem
                                                     {
                                                         Icon = Images.Delete32X32BitmapImage,
                                                         Header = "Удалить",
                                                         ToolTip = "Удалить",
                                                         ItemCommand = DeleteObjectFromListCommand,
                                                         ItemCommandParameter = "agree"
                                                     }
                                                 };
            }
            return m_AgrementGridToolbarItems;
        }

        public ICommand AddAllAgreementsCommand
        {
            get
            {
                if (m_AddAllAgreementsCommand == null)
                {
                    m_AddAllAgreementsCommand = new RDelegateCommand(() => AddAllAgreementsCommandExecute(),
                                                               () => AddAllAgreementsCommandCanExecute());
                }
                return m_AddAllAgreementsCommand;
            }
        }

        public void AddAllAgreementsCommandExecute()
        {
            // Loads all agreements of the document owner on every run. Only those whose DateEnd
            // equals DateTime.MinValue, the default, are passed to the add handler.
            ClientAgreementCollection clientAgreementCollection =
                new ClientAgreementCollection(DocumentOwner);

            clientAgreementCollection.Load();
            foreach (IBaseAgree agree in clientAgreementCollection)
            {
                if (agree.DateEnd == DateTime.MinValue)
                {
                    _addAgreementHandler(agree, false);
                }
            }
        }

        public Boolean AddAllAgreementsCommandCanExecute()
        {
            // Same edit-mode and owner conditions as SetStoplistSubjectCommand, but with no
            // freeze-reason restriction.
            return (IsEditObject || IsNewObject) && (DocumentOwner != null);
        }

        #endregion
    }
}
