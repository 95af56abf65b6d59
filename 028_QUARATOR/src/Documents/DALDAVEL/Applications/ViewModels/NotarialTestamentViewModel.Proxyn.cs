/*
 * Backs the form for a notarial testament tied to a probate case, on top of the shared trust view
 * model. OnTrustConstructor sets link and style settings, can create and number a new document,
 * loads stored restrictions into trustRestrictionsBrief, copies the case's legacy agreements into
 * AgreementList, then calls OnCreateDocument. ProbateCaseDocument and PayOffAgreementList load
 * lazily on first read: from the script state for a new object, or from the document's own links
 * otherwise. Saving writes the probate-case link before the base save, and the SaveAgreements and
 * SaveRestrictions overrides reconcile payoff-agreement links and per-agreement restrictions with
 * the document.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Collections.ObjectModel;
using System.Linq;

using QUARATOR.Activity.Core;
using QUARATOR.Collection;
using QUARATOR.Controller;
using QUARATOR.Controller.Core;
using QUARATOR.Core;
using QUARATOR.ViewModel.Core;
using QUARATOR.View.Core;

using QUARATOR.Business.Agree;
using QUARATOR.Business.Document;

namespace QUARATOR.Documents.DALDAVEL.Applications.ViewModels
{
    public class NotarialTestamentViewModel : TrustViewModel
    {
        /// <summary>
        /// Cache for the typed activity; filled on first read of NotorialTestamentActivity.
        /// </summary>
        private QUARATOR.Documents.DALDAVEL.Applications.Activities.NotarialTestamentActivity m_NotorialTestamentActivity;
        /// <summary>
        /// Backing value for ProbateCaseDocument; it stays null until the getter resolves a case or
        /// the setter assigns one.
        /// </summary>
        private QUARATOR.Business.Document.RProbateCaseDocument m_ProbateCaseDocument;
        /// <summary>
        /// While true, the next read of ProbateCaseDocument runs the lookup. The getter clears it
        /// after one attempt, even when no case is found.
        /// </summary>
        private bool m_bIsProbateCaseFirstLoad = true;
        /// <summary>
        /// While true, the next read of PayOffAgreementList adds agreements to
        /// m_PayOffAgreementList. Assigning ProbateCaseDocument sets it back to true.
        /// </summary>
        private bool m_bIsPayOffAgreementFirstLoad = true;

        private ObservableCollection<ThirdPartyAgreementViewModel> m_PayOffAgreementList = new ObservableCollection<ThirdPartyAgreementViewModel>();

        public NotarialTestamentViewModel(IActivity activity)
            : base(activity)
        {
        }

        private decimal LegacyPayOffLinkId
        {
            get
            {
                return 177;
            }
        }

        /// <summary>
        /// Typical-link member ID that marks the link between this document and its probate case.
        /// The ProbateCaseDocument getter and SaveProbateCaseDocument both use it.
        /// </summary>
        private decimal LegacyPayOffPairId
        {
            get
            {
                return RTrust.m_nLegacyPayOffPairId;
            }
        }

        private decimal TestamentLegacyAgreementPairId
        {
            get
            {
                return RTrust.m_nTestamentLegacyAgreementPairId;
            }
        }

        /// <summary>
        /// Returns null when Activity is some other activity type, because the cast uses as.
        /// </summary>
        private QUARATOR.Documents.DALDAVEL.Applications.Activities.NotarialTestamentActivity NotorialTestamentActivity
        {
            get
            {
                if (m_NotorialTestamentActivity == null)
                {
                    m_NotorialTestamentActivity = Activity as QUARATOR.Documents.DALDAVEL.Applications.Activities.NotarialTestamentActivity;
                }

                return m_NotorialTestamentActivity;
            }
        }

        /// <summary>
        /// Typed view of the base Document. The getter returns null when Document holds another
        /// document type. The setter replaces Document and raises the change notification.
        /// </summary>
        public QUARATOR.Business.Document.RNotarialTestamentDocument NotarialTestamentDocument
        {
            get
            {
                QUARATOR.Business.Document.RNotarialTestamentDocument returnValue;

                returnValue = Document as QUARATOR.Business.Document.RNotarialTestamentDocument;

                return returnValue;
            }
            set
            {
                Document = value;

                RaisePropertyChanged(() => this.NotarialTestamentDocument);
            }
        }

        /// <summary>
        /// Resolves the probate case only once. It is not looked up again until the setter assigns
        /// a value directly.
        /// </summary>
        public QUARATOR.Business.Document.RProbateCaseDocument ProbateCaseDocument
        {
            get
            {
                if (m_bIsProbateCaseFirstLoad)
                {
                    if (IsNewObject)
                    {
                        // The case is taken only when exactly one operation document is present
                        // and its PrimaryObjectID is positive. For example, with two operation
                        // documents, or one whose ID is 0, the case stays null.
                        if (ScriptState.OperationDocuments.Count == 1 &&
                            ScriptState.OperationDocuments[0].PrimaryObjectID > 0)
                        {
                            m_ProbateCaseDocument = QUARATOR.BusinessFactory.RBusinessObjectFactory.Current.GetObject(ScriptState.OperationDocuments[0].PrimaryObjectID,
                                QUARATOR.Core.RObjectStandardTypes.ProbateCaseDocument) as QUARATOR.Business.Document.RProbateCaseDocument;

                            // The testator comes from the case owner as a side effect of this
                            // read. The owner is cast with as, so an owner that is not INatural
                            // sets DocumentOwner to null.
                            DocumentOwner = m_ProbateCaseDocument.Owner as QUARATOR.Business.Client.INatural;
                        }
                    }
                    else
                    {
                        // For a saved document, the case is found through its own links that carry
                        // the LegacyPayOffPairId member.
                        var links = Document.ObjectLinkCollection.Where(testlink => testlink.TypicalLinkMember.ID == LegacyPayOffPairId);
                        var ProbateCaseDocuments = from link in links
                                                   select QUARATOR.BusinessFactory.RBusinessObjectFactory.Current.GetObject(link.Member.ID, link.Member.TypeID) as QUARATOR.Business.Document.RProbateCaseDocument;

                        // The query is deferred, so FirstOrDefault loads objects only until the
                        // first match. No matching link leaves the case null.
                        m_ProbateCaseDocument = ProbateCaseDocuments.FirstOrDefault();
                    }

                    m_bIsProbateCaseFirstLoad = false;
                }

                return m_ProbateCaseDocument;
            }

            set
            {
                m_ProbateCaseDocument = value;

                // Changing the case marks the payoff list for reloading on its next read.
                m_bIsPayOffAgreementFirstLoad = true;

                RaisePropertyChanged(() => this.ProbateCaseDocument);
            }
        }

        /// <summary>
        /// Locks the case picker when a new document already got its case from the script state. In
        /// every other situation the picker follows IsEnabled.
        /// </summary>
        public bool IsProbateCaseChangingEnabled
        {
            get
            {
                return (IsNewObject && ProbateCaseDocument != null) ? false : IsEnabled;
            }
        }

        /// <summary>
        /// Restrictions can be edited only when there is at least one payoff agreement. Reading
        /// PayOffAgreementList for a new object can throw when the case or its payoff agreement is
        /// missing.
        /// </summary>
        public override bool IsRestrictionEnabled
        {
            get
            {
                return IsEnabled && PayOffAgreementList.Count > 0;
            }
        }

        /// <summary>
        /// Restriction parameters also require that a restriction is switched on. Reading
        /// PayOffAgreementList carries the same exception risk as IsRestrictionEnabled.
        /// </summary>
        public override bool IsRestrictionParamsEnabled
        {
            get
            {
                return PayOffAgreementList.Count > 0 && this.IsRestrictionUsed && IsEnabled;
            }
        }

        /// <summary>
        /// Adds an AgreementList parameter to the base list when a probate case is known. Its value
        /// is the comma-joined IDs of the agreements linked to the case; for example, linked IDs 12
        /// and 40 give "12,40".
        /// </summary>
        protected override RNamedNullableValueListBase OnGetAgreementTypicalOperationParametersList()
        {
            RNamedNullableValueListBase returnValue = base.OnGetAgreementTypicalOperationParametersList();

            if (ProbateCaseDocument != null)
            {
                RNamedNullableValue namedNullableValue;

                var agreementIDs = from testlink in ProbateCaseDocument.ObjectLinkCollection
                                   where testlink.TypicalLinkMember.ID == RProbateCaseDocument.m_nProbateCaseDocumentAgreePairId
                                   select testlink.Member.ID;

                string sAgreementList = string.Join(",", (from nId in agreementIDs select nId.ToString()).ToArray());
                namedNullableValue = new RNamedNullableValue("AgreementList", new StringWrapper(sAgreementList));

                returnValue.Add(namedNullableValue);
            }

            return returnValue;
        }

        protected override void OnCreateTrustDocument()
        {
            // Copies the activity's agreement and client lists into the document only in Edited
            // mode. Other modes leave the lists as the base code filled them.
            if (EditMode == ViewModelEditMode.Edited)
            {
                AddAgreementsFromList(NotorialTestamentActivity.AgreeList, false);
                AddThirdPartiesFromList(NotorialTestamentActivity.ClientList);
            }
        }

        /// <summary>
        /// An agreement becomes SelectedAgreement only if the link-permission check and the legacy
        /// check both pass. Because of &amp;&amp;, the legacy check and its message box are skipped
        /// when the permission check fails.
        /// </summary>
        protected override void _addAgreementHandler(QUARATOR.Business.Agree.IBaseAgree agree, bool bSetOwner = false)
        {
            bool bResult = _checkAgreeLinkPermission(agree, 160, RTrust.m_nTestamentLegacyAgreementPairId);
            bResult = bResult && _checkLegacyAgreement(agree);

            if (bResult)
            {
                SelectedAgreement = agree;
            }
        }

        /// <summary>
        /// Accepts the agreement only if the probate case links to an agreement with the same ID
        /// and the same TypeID.
        /// </summary>
        private bool _checkLegacyAgreement(QUARATOR.Business.Agree.IBaseAgree a)
        {
            bool bResult;
            var linksColl = from link in ProbateCaseDocument.ObjectLinkCollection
                            where link.TypicalLinkMember.ID == RProbateCaseDocument.m_nProbateCaseDocumentAgreePairId &&
                                  a.ID == link.Member.ID && a.TypeID == link.Member.TypeID
                            select a;

            // On no match, shows an error dialog saying the agreement is not listed in the probate
            // case, then returns false.
            if (linksColl.Count() == 0)
            {
                bResult = false;
                MessageBox.Show("Вы выбрали договор, не указанный в наследственном деле, для которого создается завещание!",
                                "Ошибка", MessageBoxServiceButton.OK, MessageBoxServiceImage.Error);
            }
            else
            {
                bResult = true;
            }

            return bResult;
        }

        //перезагрузка параметров доверенности
        private void RefreshTestamentRestrictions()
        {
            QUARATOR.Business.Agree.IBaseAgree iBaseAgree;
            ShortObjectRestrictionParams shortObjectRestriction;

            if (m_bFirstRestrictionParamsLoad)
            {
                m_bFirstRestrictionParamsLoad = false;

                if (Trust.ObjectRestrictionCollection != null)
                {
                    QUARATOR.Business.Core.RObjectLink link;
                    QUARATOR.Business.Agree.RBaseAgree agree;
                    QUARATOR.Business.TypeManager.ITypicalRestriction typicalRestriction;

                    foreach (QUARATOR.Common.RObjectRestriction restriction in Trust.ObjectRestrictionCollection)
                    {
                        // Picks the first restriction link that has a type-105 object on either
                        // end. A restriction without such a link is skipped.
                        link = restriction.ObjectLinkCollection.Where(l => (decimal)l.Member.TypeID == 105 || (decimal)l.Owner.TypeID == 105).FirstOrDefault() as QUARATOR.Business.Core.RObjectLink;

                        if (link != null)
                        {
                            // Whichever end of the link has type 105 is read as an RAccount, and
                            // that account's owner is taken as the agreement.
                            agree = (decimal)link.Owner.TypeID == 105 ? (link.Owner as QUARATOR.Business.Financial.RAccount).Owner as QUARATOR.Business.Agree.RBaseAgree : (link.Member as QUARATOR.Business.Financial.RAccount).Owner as QUARATOR.Business.Agree.RBaseAgree;

                            typicalRestriction = DocumentTypicalRestrictions.Where(r => r.ID == restriction.RestrictionType.ID).FirstOrDefault();

                            // A stored restriction whose type is not in
                            // DocumentTypicalRestrictions stops the load with an exception. The
                            // constructor's catch block reports it and terminates the activity.
                            if (typicalRestriction == null)
                            {
                                throw new QUARATOR.Common.RGeneralException(string.Format("Не найдено типовое ограничение с ИД={0}", restriction.RestrictionType));
                            }

                            // && binds tighter than ||, so either of two conditions raises the
                            // warning. For example, a SourceCount of 3 with operation counters
                            // disabled warns, as does a positive SourceSum with sum counters
                            // disabled.
                            if (restriction.SourceCount > 0 && !typicalRestriction.OperationCountersEnabled ||
                                restriction.SourceSum != null && restriction.SourceSum.Amount > 0 && !typicalRestriction.SummaCountersEnabled)
                            {
                                MessageBox.Show("Параметры типового ограничения изменились, значения счетчиков будут потеряны при сохранении",
                                            "Предупреждение", MessageBoxServiceButton.OK, MessageBoxServiceImage.Warning);
                            }

                            trustRestrictionsBrief.Add(agree.ID, new ShortObjectRestrictionParams(false)
                            {
                                TypicalRestriction = typicalRestriction,
                                RestrictionOperationCount = restriction.SourceCount,
                                RestrictionSumma = (QUARATOR.Business.Money.RSum)restriction.SourceSum,
                                IsRestrictionUsed = true
                            });
                        }
                    }
                }
            }

            // The form edits one restriction at a time. Its currency and values come from the
            // first payoff agreement.
            if (PayOffAgreementList.Count > 0)
            {
                iBaseAgree = PayOffAgreementList.FirstOrDefault().ThirdPartyAgreement;

                RestrictionCurrencyCRRM = iBaseAgree.AgreeCurrency.CRRM;

                if (trustRestrictionsBrief.ContainsKey(iBaseAgree.ID))
                {
                    shortObjectRestriction = trustRestrictionsBrief[iBaseAgree.ID];

                    RestrictionOperationCount = shortObjectRestriction.RestrictionOperationCount;
                    RestrictionSumma = shortObjectRestriction.RestrictionSumma;
                    IsRestrictionUsed = shortObjectRestriction.IsRestrictionUsed;

                    // IndexOf returns -1 when the stored typical restriction is not in the list,
                    // which leaves nothing selected.
                    SelectedRestrictionIndex = DocumentTypicalRestrictions.IndexOf(shortObjectRestriction.TypicalRestriction);
                }
                else
                {
                    // With no stored entry, the form resets: nothing selected, an empty amount in
                    // the agreement's currency, and the restriction switched off.
                    SelectedRestrictionIndex = -1;
                    RestrictionSumma = new QUARATOR.Business.Money.RSum()
                    {
                        Amount = null,
                        Currency = iBaseAgree.AgreeCurrency
                    };
                    IsRestrictionUsed = false;
                }
            }
        }

        protected override void OnTrustConstructor(IActivity activity)
        {
            // These link IDs and style names must be set before the document and lists are built
            // below.
            m_nDocumentAgreeLinkId = 160;
            m_nDocumentThirdPartyLinkId = 163;
            m_nDocumentOBTP = 777;
            m_sDocumentOwnerOsStyle = "AddPrincipalOsStyle";
            m_sAgreementOsStyle = "AddAgreementOsStyle";
            m_sThirdPartyOsStyle = "AddTrusteeOsStyle";

            IsFormEnabled = true;

            DocumentTypicalRestrictionCategory = QUARATOR.Business.TypeManager.TypicalRestricitonCategory.ProtectedContractOperations;

            try
            {
                // The activity is cast directly, not with as. In Edited mode a fresh document is
                // created and numbered from the current time.
                if (((QUARATOR.Documents.DALDAVEL.Applications.Activities.NotarialTestamentActivity)activity).WorkingMode == ViewModelEditMode.Edited)
                {
                    NotarialTestamentDocument = new RNotarialTestamentDocument(true);
                    NotarialTestamentDocument.GenerateNumber(DateTime.Now);
                }

                Document.DocCondition = TrustAvailableConditions.FirstOrDefault();
                // The order matters. Restriction refresh reads PayOffAgreementList, which for a
                // new object resolves the probate case and throws if it is missing.
                // ReadLegacyFromProbateCase then throws when the case has no legacy agreements.
                // Either exception skips OnCreateDocument.
                RefreshTestamentRestrictions();

                ReadLegacyFromProbateCase();

                OnCreateDocument();
            }
            catch (QUARATOR.Common.RGeneralException e)
            {
                // RGeneralException errors move into the script's error collection, and the
                // activity ends. Other exception types are not caught here.
                ScriptState.ErrorCollection.AddRange(e.ErrorCollection);
                Activity.Terminate();
            }
        }

        /// <summary>
        /// Appends a view model for each legacy agreement of the case to AgreementList. A case
        /// without legacy agreements throws instead, which the constructor turns into termination.
        /// </summary>
        protected void ReadLegacyFromProbateCase()
        {
            if (ProbateCaseDocument.LegacyAgreements.Count > 0)
            {
                AgreementList.AddRange(from agree in ProbateCaseDocument.LegacyAgreements
                                       select new ThirdPartyAgreementViewModel(agree));

                RaisePropertyChanged(() => this.AgreementList);
            }
            else
            {
                throw new QUARATOR.Common.RGeneralException("В выбранном наследственном деле не найдены договора наследства!");
            }
        }

        /// <summary>
        /// Does nothing while no typical restriction is selected (index -1). Otherwise the current
        /// form values are written into trustRestrictionsBrief for every payoff agreement.
        /// </summary>
        protected override void SaveTrustRestrictionsCommandExecute()
        {
            QUARATOR.Business.TypeManager.ITypicalRestriction typicalRestriction;

            if (SelectedRestrictionIndex > -1)
            {
                typicalRestriction = DocumentTypicalRestrictions.ElementAt(SelectedRestrictionIndex);

                foreach (ThirdPartyAgreementViewModel a in PayOffAgreementList)
                {
                    // An existing entry is removed and added again, so the agreement's new values
                    // replace the old ones.
                    if (trustRestrictionsBrief.ContainsKey(a.ThirdPartyAgreement.ID))
                    {
                        trustRestrictionsBrief.Remove(a.ThirdPartyAgreement.ID);

                        trustRestrictionsBrief.Add(a.ThirdPartyAgreement.ID, new ShortObjectRestrictionParams(false)
                        {
                            TypicalRestriction = typicalRestriction,
                            RestrictionOperationCount = RestrictionOperationCount,
                            RestrictionSumma = RestrictionSumma,
                            IsRestrictionUsed = IsRestrictionUsed
                        });
                    }
                    else
                    {
                        trustRestrictionsBrief.Add(a.ThirdPartyAgreement.ID, new ShortObjectRestrictionParams(false)
                        {
                            TypicalRestriction = typicalRestriction,
                            RestrictionOperationCount = RestrictionOperationCount,
                            RestrictionSumma = RestrictionSumma,
                            IsRestrictionUsed = IsRestrictionUsed
                        });

                        // These notifications are raised only when the agreement had no entry
                        // before.
                        RaisePropertyChanged(() => RestrictionSummaAmount);
                        RaisePropertyChanged(() => RestrictionOperationCount);
                    }
                }
            }
        }

        /// <summary>
        /// After the base save, brings the payoff links in line with PayOffAgreementList. For
        /// example, if the document links A and B and the list holds B and C, a link to C is added
        /// and the link to A is marked deleted.
        /// </summary>
        protected override void SaveAgreements()
        {
            base.SaveAgreements();

            QUARATOR.Business.TypeManager.ITypicalLink tl;
            QUARATOR.Business.Core.RObjectLink l;

            foreach (ThirdPartyAgreementViewModel avm in PayOffAgreementList)
            {
                // New links come from typical link 11 in the active state and start at the current
                // time. They are added only when no link under the trusted-agreement pair exists
                // for that agreement yet.
                if (Document.ObjectLinkCollection.FindLink(RTrust.m_nTestamentTrustedAgreementPairId, avm.ThirdPartyAgreement) == null)
                {
                    tl = QUARATOR.Business.TypeManager.RTypicalLink.GetTypicalLink(11);
                    l = tl.GetLink(Document, avm.ThirdPartyAgreement, QUARATOR.Business.TypeManager.RTypicalLinkMemberState.Active) as QUARATOR.Business.Core.RObjectLink;
                    l.StartDate = DateTime.Now;

                    Document.ObjectLinkCollection.Add(l);
                }
            }

            var linksCollection = from link in Document.ObjectLinkCollection
                                  where link.TypicalLinkMember.ID == RTrust.m_nTestamentTrustedAgreementPairId
                                  select link;

            foreach (QUARATOR.Business.Core.RObjectLink link in linksCollection)
            {
                var cnt = from aVM in PayOffAgreementList
                          where aVM.ThirdPartyAgreement.ID == link.Member.ID
                          select aVM;

                // Links are compared by member ID. Links are only flagged Deleted and never
                // removed from the collection.
                if (cnt.Count() == 0)
                {
                    link.Deleted = true;
                }
            }
        }

        /// <summary>
        /// SaveTrust calls this before the base save, so the case link exists when the document is
        /// written.
        /// </summary>
        private void SaveProbateCaseDocument()
        {
            // Adds a case link from typical link 177 only when the document has none for the
            // current case. ProbateCaseDocument must not be null here.
            if (Document.ObjectLinkCollection.FindLink(LegacyPayOffPairId, ProbateCaseDocument) == null)
            {
                QUARATOR.Business.TypeManager.ITypicalLink tl = QUARATOR.Business.TypeManager.RTypicalLink.GetTypicalLink(177);
                QUARATOR.Business.Core.RObjectLink l = tl.GetLink(Document, ProbateCaseDocument, QUARATOR.Business.TypeManager.RTypicalLinkMemberState.Active) as QUARATOR.Business.Core.RObjectLink;
                l.StartDate = DateTime.Now;

                Document.ObjectLinkCollection.Add(l);
            }

            //оставляем только связи с этим наследственным делом
            foreach (QUARATOR.Business.Core.RObjectLink l in Document.ObjectLinkCollection.Where(link => link.TypicalLinkMember.ID == LegacyPayOffPairId))
            {
                // Both ends are checked because the case may sit on either side of a link. For
                // example, with case 7 selected, a link whose owner and member are both other than
                // 7 is marked deleted.
                if (ProbateCaseDocument.ID != l.Owner.ID && ProbateCaseDocument.ID != l.Member.ID)
                {
                    l.Deleted = true;
                }
            }
        }

        protected override void SaveRestrictions(QUARATOR.Common.IRSaveProvider provider)
        {
            // Collects the restriction links whose owner or member has type 105.
            var links = from objectRestriction in Document.ObjectRestrictionCollection
                        from link in objectRestriction.ObjectLinkCollection
                        where (decimal)(link.Member.TypeID) == 105 ||
                              (decimal)(link.Owner.TypeID) == 105
                        select link;

            // For each of those links, keeps the link ID, the owning restriction, and the owner of
            // the member account, and drops any whose owner's TypeID is not 101. The query is
            // deferred, so it is evaluated again each time it is enumerated below.
            var existingRestrictions =
                from link in links
                select new
                {
                    linkID = link.ID,
                    restrictionLink = link.Owner as QUARATOR.Common.RObjectRestriction,
                    agreement = (link.Member as QUARATOR.Business.Financial.RAccount).Owner
                } into a
                where (decimal)(a.agreement.TypeID) == 101
                select a;

            QUARATOR.Common.RObjectRestriction r;

            ShortObjectRestrictionParams shortObjectRestriction;

            // First pass: each payoff agreement with a brief entry that is in use gets an existing
            // restriction updated, or a new one created.
            foreach (ThirdPartyAgreementViewModel agreeVM in PayOffAgreementList)
            {
                if (trustRestrictionsBrief.ContainsKey(agreeVM.ThirdPartyAgreement.ID))
                {
                    shortObjectRestriction = trustRestrictionsBrief[agreeVM.ThirdPartyAgreement.ID];

                    if (shortObjectRestriction.IsRestrictionUsed)
                    {
                        var ex = existingRestrictions.Where(a => a.agreement.ID == agreeVM.ThirdPartyAgreement.ID).FirstOrDefault();
                        if (ex != null)
                        {
                            r = ex.restrictionLink;

                            // An existing restriction is marked deleted when its part is 0 and it
                            // has no sum amount, for example RestrictionPart 0 with a null sum or
                            // Amount 0.
                            if (!shortObjectRestriction.IsRestrictionUsed ||
                                (shortObjectRestriction.RestrictionPart == 0 && (shortObjectRestriction.RestrictionSumma == null || shortObjectRestriction.RestrictionSumma.Amount == 0)))
                            {
                                r.Deleted = true;
                            }
                        }
                        else
                        {
                            r = QUARATOR.BusinessFactory.RBusinessObjectFactory.Current.CreateObject(typeof(QUARATOR.Common.RObjectRestriction)) as QUARATOR.Common.RObjectRestriction;
                            r.New = true;
                            r.Comment = "Ограничение, созданное по доверенности";
                            r.Flag = shortObjectRestriction.TypicalRestriction.Flag;
                            r.Owner = Trust;

                            // The new restriction's state follows the trust state: UserDefined
                            // gives Undefined, New gives Draft, and Active gives Work. Other trust
                            // states leave the default.
                            if (Trust.ApplicationState == QUARATOR.Business.Document.TrustState.UserDefined)
                            {
                                r.ApplicationState = QUARATOR.Common.RObjectRestrictionState.Undefined;
                            }

                            if (Trust.ApplicationState == QUARATOR.Business.Document.TrustState.New)
                            {
                                r.ApplicationState = QUARATOR.Common.RObjectRestrictionState.Draft;
                            }

                            if (Trust.ApplicationState == QUARATOR.Business.Document.TrustState.Active)
                            {
                                r.ApplicationState = QUARATOR.Common.RObjectRestrictionState.Work;
                            }

                            // A new restriction starts with zero temporary counters, in the
                            // agreement's currency.
                            r.TempCount = 0;
                            r.TempSum = new QUARATOR.Business.Money.RSum()
                                            {
                                                AmountInMinimalUnit = 0,
                                                Currency = agreeVM.ThirdPartyAgreement.AgreeCurrency
                                            };
                        }

                        // Counts and sums that are not in use are stored as null, not kept.
                        r.SourceCount = shortObjectRestriction.IsRestrictionOperationCountUsed ? shortObjectRestriction.RestrictionOperationCount : null;
                        r.SourceSum = shortObjectRestriction.IsRestrictionSummaUsed ? shortObjectRestriction.RestrictionSumma : null;

                        r.RestrictionType = shortObjectRestriction.TypicalRestriction;

                        r.BeginDate = Trust.StartDate;
                        r.EndDate = Trust.FinishDate;

                        QUARATOR.Business.Financial.IAccount mainAccount = agreeVM.ThirdPartyAgreement.MainAccounts.FirstOrDefault();
                        // An agreement without a main account stops the save with an exception.
                        // The message reports the agreement's name, its ID and the current
                        // operation date.
                        if (mainAccount == null)
                        {
                            QUARATOR.Common.RErrorCollection ecol = new QUARATOR.Common.RErrorCollection("TEXT", string.Format("Не найден основной счет договора №={0},ID={1}, действующий на дату {2}",
                                                                                                     agreeVM.ThirdPartyAgreement.Name,
                                                                                                     agreeVM.ThirdPartyAgreement.ID,
                                                                                                     QUARATOR.Common.REnvironment.Current.OperDate));

                            throw new QUARATOR.Common.RGeneralException(ecol);
                        }

                        // A link is built from typical link 8 on every pass, but it is added only
                        // when the restriction has no link to that account yet.
                        QUARATOR.Business.TypeManager.ITypicalLink tl = QUARATOR.Business.TypeManager.RTypicalLink.GetTypicalLink(8);
                        QUARATOR.Business.Core.IObjectLink rl = tl.GetLink(r, mainAccount, QUARATOR.Business.TypeManager.RTypicalLinkMemberState.Active);
                        if (r.ObjectLinkCollection.Where(link => link.Member.ID == mainAccount.ID).Count() == 0)
                        {
                            r.ObjectLinkCollection.Add(rl);
                        }

                        // Only newly created restrictions join the trust's collection; existing
                        // ones are already in it.
                        if (r.New && ex == null)
                        {
                            Trust.ObjectRestrictionCollection.Add(r);
                        }
                    }
                }
            }

            // Second pass: a stored restriction whose agreement has no brief entry has its account
            // link and the restriction itself marked deleted. Those whose entry is switched off
            // are collected here and marked deleted after the loop.
            List<decimal> restrictionsToDelete = new List<decimal>();
            
            foreach (var a in existingRestrictions)
            {
                if (!trustRestrictionsBrief.ContainsKey(a.agreement.ID))
                {
                    Trust.ObjectRestrictionCollection.Where(res => res.ID == a.restrictionLink.ID).FirstOrDefault().ObjectLinkCollection.
                            Where(l => l.ID == a.linkID).FirstOrDefault().Deleted = true;

                    int i = Trust.ObjectRestrictionCollection.IndexOf(Trust.ObjectRestrictionCollection.Where(res => res.ID == a.restrictionLink.ID).FirstOrDefault());

                    if (i != -1)
                    {
                        Trust.ObjectRestrictionCollection[i].Deleted = true;
                    }
                }
                else
                {
                    shortObjectRestriction = trustRestrictionsBrief[a.agreement.ID];
                    if (!shortObjectRestriction.IsRestrictionUsed)
                    {
                        restrictionsToDelete.Add(a.restrictionLink.ID);
                    }
                }
            }

            foreach (decimal restrictionID in restrictionsToDelete)
            {
                Trust.ObjectRestrictionCollection.Where(res => res.ID == restrictionID).FirstOrDefault().Deleted = true;
            }
        }

        protected override void OnValidate(Object param)
        {
            m_ValidationErrors.Clear();

            // A null parameter counts as SaveNew. Delete mode skips every field check.
            TrustSaveModes mode = param == null ? TrustSaveModes.SaveNew : (TrustSaveModes)param;
            if (mode != TrustSaveModes.Delete)
            {
                if (ProbateCaseDocument == null)
                {
                    m_ValidationErrors.Add(new QUARATOR.Common.RGeneralException("TEXT", "Не задано наследственное дело в рамках которого открыто завещание"));
                }

                if (Trust.StartDate == null)
                {
                    m_ValidationErrors.Add(new QUARATOR.Common.RGeneralException("TEXT", "Не задана дата регистрации"));
                }

                if (Trust.FinishDate == null)
                {
                    m_ValidationErrors.Add(new QUARATOR.Common.RGeneralException("TEXT", "Не задана дата окончания действия"));
                }

                if (String.IsNullOrEmpty(Trust.Name))
                {
                    m_ValidationErrors.Add(new QUARATOR.Common.RGeneralException("TEXT", "Не заполнено поле номер документа"));
                }

                if (DocumentOwner == null)
                {
                    m_ValidationErrors.Add(new QUARATOR.Common.RGeneralException("TEXT", "Не определен завещатель"));
                }

                if (ThirdPartyList.Count == 0)
                {
                    m_ValidationErrors.Add(new QUARATOR.Common.RGeneralException("TEXT", "Не выбран наследник"));
                }

                if (AgreementList.Count == 0)
                {
                    m_ValidationErrors.Add(new QUARATOR.Common.RGeneralException("TEXT", "Не указаны наследуемые договоры"));
                }

                if (PayOffAgreementList.Count == 0)
                {
                    m_ValidationErrors.Add(new QUARATOR.Common.RGeneralException("TEXT", "Не задан договор выплаты"));
                }

                // A missing restriction adds an RWarning, not an error. The other checks add
                // RGeneralException entries.
                if (!IsRestrictionUsed)
                {
                    m_ValidationErrors.Add(new QUARATOR.Common.RWarning("TEXT", "Ограничение не задано"));
                }
            }

            base.OnValidate();
        }

        protected override void SaveTrust(TrustSaveModes mode, QUARATOR.Common.IRSaveProvider provider)
        {
            SaveProbateCaseDocument();

            base.SaveTrust(mode, provider);
        }

        /// <summary>
        /// The restriction currency is that of the first payoff agreement. The list must not be
        /// empty.
        /// </summary>
        protected override QUARATOR.Business.Money.ICurrency RestrictionCurrency()
        {
            return PayOffAgreementList.FirstOrDefault().ThirdPartyAgreement.AgreeCurrency;
        }

        /// <summary>
        /// Loads only while m_bIsPayOffAgreementFirstLoad is set. A new object takes the single
        /// payoff agreement of its probate case and throws when the case or that agreement is
        /// missing. A saved document wraps, as a fresh RBaseAgree, each agreement linked under the
        /// trusted-agreement pair.
        /// </summary>
        public ObservableCollection<ThirdPartyAgreementViewModel> PayOffAgreementList
        {
            get
            {
                if (IsNewObject)
                {
                    if (m_bIsPayOffAgreementFirstLoad)
                    {
                        if (ProbateCaseDocument == null)
                        {
                            throw new QUARATOR.Common.RGeneralException("Не задано наследственное дело в рамках которого открыто завещание");
                        }

                        if (ProbateCaseDocument.PayOffAgreement == null)
                        {
                            throw new QUARATOR.Common.RGeneralException("В выбранном наследственном деле не задан договор выплаты!");
                        }

                        m_PayOffAgreementList.Add(new ThirdPartyAgreementViewModel(ProbateCaseDocument.PayOffAgreement));

                        m_bIsPayOffAgreementFirstLoad = false;
                    }
                }
                else
                {
                    if (m_bIsPayOffAgreementFirstLoad)
                    {
                        var agreesCollection = from link in Document.ObjectLinkCollection
                                               where link.TypicalLinkMember.ID == RTrust.m_nTestamentTrustedAgreementPairId
                                               select new ThirdPartyAgreementViewModel(new QUARATOR.Business.Agree.RBaseAgree(link.Member.ID));

                        m_PayOffAgreementList.AddRange(agreesCollection);

                        m_bIsPayOffAgreementFirstLoad = false;
                    }
                }

                return m_PayOffAgreementList;
            }
        }        
    }
}
