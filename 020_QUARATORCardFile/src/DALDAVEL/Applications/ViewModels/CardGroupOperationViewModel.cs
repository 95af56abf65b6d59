/*
 * Base view model for group operations on card source documents, where the user sets each
 * document's distribution department, BIN range, card group and card design. Lookup lists for the
 * selected document are built lazily and kept in dictionaries keyed by operation document ID,
 * department ID or source document ID, so going back to a document reuses earlier loads. Setting a
 * card group pushes its range and design through the CardBinRange and CardDesign setters. A new
 * range drops and reloads the design list, and picks the design automatically when only one is
 * available. Validation turns each document's own messages into errors or warnings that start with
 * the masked card number.
 */
namespace QUARATOR.CardFile.DALDAVEL.Applications.ViewModels
{
    #region Using

    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using QUARATOR.Activity.Core;
    using QUARATOR.Business.BankTopology;
    using QUARATOR.Business.Card;
    using QUARATOR.Business.TypeManager;
    using QUARATOR.Card.Model.Implementation;
    using QUARATOR.Card.DALDAVEL.Presentation;
    using QUARATOR.CardFile.DALDAVEL.Applications.Activities;
    using QUARATOR.CardFile.DALDAVEL.Core;
    using QUARATOR.CardFile.DALDAVEL.Services;
    using QUARATOR.Collection;
    using QUARATOR.Common;
    using QUARATOR.Core;
    using QUARATOR.CardFile.DALDAVEL.CurrencyCardIssueOrder.ViewModels;

    #endregion

    /// <summary>
    /// Derived types must implement OnChangeCardBinRange, which the CardBinRange setter calls only
    /// after a non-null range is stored and the design list has been reset.
    /// </summary>
    public abstract class CardGroupOperationViewModel : BaseMultiEditCardGroupOperationViewModel
    {
        #region Fields

        /// <summary>
        /// Filtered card ranges keyed by department ID, filled by GetCardRangesForDepartment.
        /// Nothing here removes entries, so each department's ranges load at most once per view
        /// model.
        /// </summary>
        private readonly Dictionary<decimal, RCardDataRangeCollection> cardRangesDepartmentCash = new Dictionary<decimal, RCardDataRangeCollection>();

        /// <summary>
        /// Design lists keyed by source document ID. RecalculateDesigns and
        /// CheckCardRangeForSelectedDocument remove the selected document's entry so that the next
        /// CardDesigns read reloads it.
        /// </summary>
        protected readonly Dictionary<decimal, RCardDisingCollection> cardDesignsSourceDocCash = new Dictionary<decimal, RCardDisingCollection>();

        /// <summary>
        /// Card ranges keyed by operation document ID. These are used when
        /// RCardDataRangeCollectionPull.HaveChooseTree is true.
        /// </summary>
        private readonly Dictionary<decimal, RCardDataRangeCollection> cardRangesOperationDocumentCash = new Dictionary<decimal, RCardDataRangeCollection>();

        /// <summary>
        /// Card groups keyed by operation document ID. Each cached list already holds the empty
        /// group at index 0 when AddEmptyCardGroup is true, so the insert happens once per list.
        /// </summary>
        private readonly Dictionary<decimal, RCardGroupCollection> cardGroupsOperationDocumentCash = new Dictionary<decimal, RCardGroupCollection>();

        private RCardNumberViewContext cardNumberContext = null;

        /// <summary>
        /// Built on the first DepartmentListOperationParameters read and reused after that. The
        /// report helper it depends on is fixed in the constructor, so the parameters never change.
        /// </summary>
        private RNamedNullableValueListBase departmentListOperationParameters = null;

        private RDatePeriodDuration datePeriod = null;

        /// <summary>
        /// The per-selection lists cardRanges, cardGroups and cardDesigns use null to mean stale.
        /// The next read of the matching property rebuilds the list.
        /// </summary>
        protected RCardDataRangeCollection cardRanges = null;

        protected RCardGroupCollection cardGroups = null;

        protected RCardDisingCollection cardDesigns = null;

        private List<RPeriodCode> availablePeriodTypeDuration = null;

        /// <summary>
        /// Created once in the constructor. Its IsEmptyReport decides between plain object
        /// selection and selection from a report for the department picker.
        /// </summary>
        private RDepartmentListByReportHelper distributionDepartmentByReport = null;

        #endregion

        /// <summary>
        /// Report name and parameters stay empty strings when the activity is not an
        /// ICardSetDistributionDepartmentByReportActivity or its values are null. The helper is
        /// therefore always built with non-null strings.
        /// </summary>
        public CardGroupOperationViewModel(IActivity activity)
            : base(activity)
        {
            string reportName = string.Empty;
            string reportParameters = string.Empty;
            ICardSetDistributionDepartmentByReportActivity cardSetActivity = activity as ICardSetDistributionDepartmentByReportActivity;
            if (cardSetActivity != null)
            {
                if (cardSetActivity.DistributionDepartmentReportName.IsNull == false)
                {
                    reportName = cardSetActivity.DistributionDepartmentReportName.Value;
                }
                if (cardSetActivity.DistributionDepartmentReportParameters.IsNull == false)
                {
                    reportParameters = cardSetActivity.DistributionDepartmentReportParameters.Value;
                }
            }
            distributionDepartmentByReport = new RDepartmentListByReportHelper(reportName, reportParameters);
        }

        #region Properties

        public override RBaseCardSourceDoc SelectedDocument
        {
            get { return selectedDocument; }
            set
            {
                selectedDocument = value;
                RaisePropertyChanged(() => SelectedDocument);

                // Assigning null only stores the value and notifies. For a document, subclasses
                // react in OnSelectedDocument before CardDesigns is read for validation, so any
                // cache reset made there affects that read.
                if (selectedDocument != null)
                {
                    OnSelectedDocument();
                    SelectedDocument.ValidateEx(CardDesigns);
                    FixChangeProperty();
                }
            }
        }

        public RCardNumberViewContext CardNumberContext
        {
            get { return this.cardNumberContext; }
            set
            {
                this.cardNumberContext = value;
                RaisePropertyChanged(() => CardNumberContext);
            }
        }

        /// <summary>
        /// The getter returns RDepartment.Empty when there is no document or no department, so
        /// bindings never receive null. The setter stores Empty as null.
        /// </summary>
        public IDepartment DistributionDepartment
        {
            get { return SelectedDocument != null && SelectedDocument.ExtendedCardSourceDoc.DistributionDepartment != null ? SelectedDocument.ExtendedCardSourceDoc.DistributionDepartment : RDepartment.Empty; }
            set
            {
                // A pending selectedDocumentCurrent is promoted through the SelectedDocument
                // setter and then cleared, so the department is written to that document after its
                // full selection steps have run.
                if (selectedDocumentCurrent != null)
                {
                    SelectedDocument = selectedDocumentCurrent;
                    selectedDocumentCurrent = null;
                }

                SelectedDocument.ExtendedCardSourceDoc.DistributionDepartment = value == RDepartment.Empty ? null : value;
                RaisePropertyChanged(() => DistributionDepartment);
                FixChangeProperty();
            }
        }

        /// <summary>
        /// Picks the typical operation for the department picker: SelectObject when the helper has
        /// no report, SelectObjectFromReport otherwise. DepartmentListOperationParameters makes the
        /// matching branch of parameters.
        /// </summary>
        public ITypicalOperation TypicalOperationDepartmentList
        {
            get
            {
                if (distributionDepartmentByReport.IsEmptyReport)
                {
                    return RTypicalOperation.GetOperation(TypicalOperationSystemName.SelectObject);
                }
                else
                {
                    return RTypicalOperation.GetOperation(TypicalOperationSystemName.SelectObjectFromReport);
                }
            }
        }

        public RNamedNullableValueListBase DepartmentListOperationParameters
        {
            get
            {
                if (departmentListOperationParameters == null)
                {
                    departmentListOperationParameters = new RNamedNullableValueList();
                    RNamedNullableValue namedNativeValue;
                    if (distributionDepartmentByReport.IsEmptyReport)
                    {
                        // Plain selection passes SelectObject with the value 1. When the first
                        // SPDistricts user collection item is missing or its FullName is "0", a
                        // PAR1 string is also added: "~" followed by the ID of
                        // ScriptState.Department.ParentOwner1.
                        namedNativeValue = new RNamedNullableValue("SelectObject", new NumberWrapper(1));
                        departmentListOperationParameters.Add(namedNativeValue);
                        IStandardCollectionItem spDistricts = RUserCollectionPull.GetUserCollection(RUserCollectionTypes.SPDistricts).FirstOrDefault();
                        if (spDistricts == null || spDistricts.FullName == "0")
                        {
                            namedNativeValue = new RNamedNullableValue("PAR1", new StringWrapper("~" + ScriptState.Department.ParentOwner1.ID.ToString()));
                            departmentListOperationParameters.Add(namedNativeValue);
                        }
                    }
                    else
                    {
                        // Report-based selection passes the helper's ReportName and
                        // ReportParameters as two string parameters.
                        namedNativeValue = new RNamedNullableValue("Отчет", new StringWrapper(distributionDepartmentByReport.ReportName));
                        departmentListOperationParameters.Add(namedNativeValue);
                        namedNativeValue = new RNamedNullableValue("ПараметрыОтчета", new StringWrapper(distributionDepartmentByReport.ReportParameters));
                        departmentListOperationParameters.Add(namedNativeValue);
                    }
                }

                return departmentListOperationParameters;
            }
        }

        /// <summary>
        /// Created on first read with PeriodTypeCode None and null period count and extra days. The
        /// same instance is returned on every later read.
        /// </summary>
        public RDatePeriodDuration DatePeriod
        {
            get
            {
                if (datePeriod == null)
                {
                    datePeriod = new RDatePeriodDuration();
                    datePeriod.PeriodTypeCode = RPeriodCode.None;
                    datePeriod.NumberOfPeriods = null;
                    datePeriod.AdditionDays = null;
                }
                return datePeriod;
            }
        }

        /// <summary>
        /// Offers Month, Quarter and Year in that order. RPeriodCode.None, the default in
        /// DatePeriod, is not in this list.
        /// </summary>
        public List<RPeriodCode> AvailablePeriodTypeDuration
        {
            get
            {
                if (availablePeriodTypeDuration == null)
                {
                    availablePeriodTypeDuration = new List<RPeriodCode>();

                    availablePeriodTypeDuration.Add(RPeriodCode.Month);
                    availablePeriodTypeDuration.Add(RPeriodCode.Quarter);
                    availablePeriodTypeDuration.Add(RPeriodCode.Year);
                }
                return availablePeriodTypeDuration;
            }
        }

        /// <summary>
        /// The source list comes from the operation-document cache when HaveChooseTree is true, and
        /// from the department cache otherwise. Either way it is loaded at most once per key.
        /// </summary>
        public virtual RCardDataRangeCollection CardRanges
        {
            get
            {
                if (cardRanges == null)
                {
                    RCardDataRangeCollection source = null;
                    if (RCardDataRangeCollectionPull.HaveChooseTree)
                    {
                        source = GetCardRangesForOperationDocument(SelectedDocument);
                    }
                    else
                    {
                        source = GetCardRangesForDepartment(SelectedDocument);
                    }
                    // Prepaid ranges are dropped and the rest are sorted by Name into a new
                    // collection. For example, C, B (prepaid), A becomes A, C. The result is kept
                    // until something sets cardRanges back to null.
                    cardRanges = new RCardDataRangeCollection(source.Where(p => p.IsForPrepaidCard == false).OrderBy(p => p.Name));
                }
                return cardRanges;
            }
        }

        public virtual RCardGroupCollection CardGroups
        {
            get
            {
                if (cardGroups == null)
                {
                    // With the choose tree, the cached per-operation-document list instance is
                    // returned as is, and it already carries any empty group.
                    if (RCardGroupCollectionPull.HaveChooseTree)
                    {
                        cardGroups = GetCardGroupsForOperationDocument(SelectedDocument);
                    }
                    else
                    {
                        // Without the choose tree, groups come from CardRanges, which may trigger
                        // a range load, with obsolete groups removed and the rest sorted by name.
                        // The empty group then goes to index 0 when AddEmptyCardGroup is true.
                        cardGroups = new RCardGroupCollection(RCardGroupCollectionPull.GetCardGroupsForCardRanges(CardRanges).Where(p => p.IsObsolete == false).OrderBy(p => p.Name));
                        if (AddEmptyCardGroup)
                        {
                            cardGroups.Insert(0, RCardGroupCollectionPull.EmptyCardGroup);
                        }
                    }
                }
                return cardGroups;
            }
        }

        public virtual RCardDisingCollection CardDesigns
        {
            get
            {
                if (cardDesigns == null)
                {
                    // The cache lookup is by the selected document's ID. On a miss, the source
                    // document's designs are reduced to actual ones, sorted by Name and cached
                    // under that ID.
                    if (cardDesignsSourceDocCash.TryGetValue(SelectedDocument.ID, out cardDesigns) == false)
                    {
                        bool hasAccessToCardIssuanceApp;
                        RCardDisingCollection temp = RCardDesignCollectionPull.GetActualDesigns(RCardDesignCollectionPull.GetCardDesignsForCardSourceDocument(SelectedDocument, out hasAccessToCardIssuanceApp));
                        cardDesigns = new RCardDisingCollection(temp.OrderBy(p => p.Name));
                        cardDesignsSourceDocCash.Add(SelectedDocument.ID, cardDesigns);
                    }
                }
                return cardDesigns;
            }
        }

        public virtual RCardGroup SelectedCardGroups
        {
            get
            {
                // When no group is set, the getter returns the EmptyCardGroup sentinel so the
                // selection matches the empty entry that CardGroups inserts.
                if (SelectedDocument.ExtendedCardSourceDoc.CardGroup == null)
                {
                    return RCardGroupCollectionPull.EmptyCardGroup;
                }
                else
                {
                    return SelectedDocument.ExtendedCardSourceDoc.CardGroup;
                }
            }
            set
            {
                // The flag stays raised while the nested CardBinRange and CardDesign setters run,
                // each of which calls FixChangeProperty. It is lowered before the single
                // FixChangeProperty call at the end.
                banForFixChangeProperty = true;
                SelectedDocument.ExtendedCardSourceDoc.CardGroup = value != RCardGroupCollectionPull.EmptyCardGroup ? value : null;
                if (SelectedDocument.ExtendedCardSourceDoc.CardGroup != null)
                {
                    // The range must be set first, because its setter resets and may auto-pick the
                    // design. The group's design is then looked up by ID in the reloaded
                    // CardDesigns, giving the instance from the current list, or null if the group
                    // has no design.
                    this.CardBinRange = SelectedDocument.ExtendedCardSourceDoc.CardGroup.CardBinRange as RCardRange;
                    this.CardDesign = SelectedDocument.ExtendedCardSourceDoc.CardGroup.CardDesign != null ? CardDesigns.getDisgn(SelectedDocument.ExtendedCardSourceDoc.CardGroup.CardDesign.ID) as RCardDising : null;
                }
                RaisePropertyChanged(() => SelectedCardGroups);
                banForFixChangeProperty = false;
                FixChangeProperty();
            }
        }

        public RCardRange CardBinRange
        {
            get
            {
                if (SelectedDocument == null) return null;
                return SelectedDocument.ExtendedCardSourceDoc.CardBinRange;
            }
            set
            {
                if (SelectedDocument != null)
                {
                    SelectedDocument.ExtendedCardSourceDoc.CardBinRange = value;
                    // A non-null range drops this document's cached designs before CardDesigns is
                    // re-read, so the notification and the Count check use a fresh load. With
                    // exactly one design, that design is selected automatically.
                    if (SelectedDocument.ExtendedCardSourceDoc.CardBinRange != null)
                    {
                        RecalculateDesigns(SelectedDocument);
                        RaisePropertyChanged(() => CardDesigns);
                        if (CardDesigns.Count == 1)
                        {
                            CardDesign = CardDesigns[0] as RCardDising;
                        }
                        OnChangeCardBinRange();
                    }
                    else
                    {
                        // A null range leaves an empty design list. It is not put in the document
                        // cache, but stays in cardDesigns until something sets it to null.
                        cardDesigns = new RCardDisingCollection();
                        RaisePropertyChanged(() => CardDesigns);
                    }
                }
                RaisePropertyChanged(() => CardBinRange);
                FixChangeProperty();
            }
        }

        /// <summary>
        /// With no selected document the value is dropped, but the notification and
        /// FixChangeProperty still run.
        /// </summary>
        public virtual RCardDising CardDesign
        {
            get
            {
                if (SelectedDocument == null) return null;
                return SelectedDocument.ExtendedCardSourceDoc.CardDesign;
            }
            set
            {
                if (SelectedDocument != null)
                {
                    SelectedDocument.ExtendedCardSourceDoc.CardDesign = value;
                }
                RaisePropertyChanged(() => CardDesign);
                FixChangeProperty();
            }
        }

        /// <summary>
        /// Both department properties read straight from the report helper built in the
        /// constructor.
        /// </summary>
        public List<IDepartment> DistributionDepartmentList
        {
            get { return distributionDepartmentByReport.DepartmentList; }
        }

        public Dictionary<decimal, string> DistributionDepartmentNames
        {
            get { return distributionDepartmentByReport.DepartmentNames; }
        }

        #endregion

        #region Override methods

        /// <summary>
        /// Hook for derived classes. It runs after the design list has been refreshed for a new
        /// non-null range.
        /// </summary>
        protected abstract void OnChangeCardBinRange();

        #region Validate method

        protected override void OnValidate()
        {
            base.OnValidate();
            // Errors are cleared after base.OnValidate, so the collection ends up holding only
            // what this loop and the empty-list check add.
            ErrorCollection.Clear();
            ClearErrors();
            // An empty Documents list produces a single TEXT error.
            if (Documents.Count == 0)
            {
                SetError("TEXT", "Не указан список карт для обработки");
            }

            foreach (RBaseCardSourceDoc document in Documents)
            {
                // Every document is checked against the same CardDesigns list, the one built for
                // the selected document.
                IErrorCollection errorList = document.ValidateEx(CardDesigns);
                foreach (IError error in errorList)
                {
                    // The message prefix uses the reissue card number when the extended document
                    // has a non-empty one, and the document's CardNumber otherwise. Either number
                    // is masked by RCardBase.MaskCardNumber.
                    string cardNumber = document.CardNumber;
                    if (document.ExtendedCardSourceDoc != null && string.IsNullOrEmpty(document.ExtendedCardSourceDoc.ReissueCardNumber) == false)
                    {
                        cardNumber = document.ExtendedCardSourceDoc.ReissueCardNumber;
                    }
                    string text = string.Concat("Карта ", RCardBase.MaskCardNumber(cardNumber), ": ", error.Text);
                    IError newError;
                    // Severity is kept: a message with IsError false becomes an RWarning, and any
                    // other becomes an RError, with the original code.
                    if (error.IsError == false)
                    {
                        newError = new RWarning(error.Code, text);
                    }
                    else
                    {
                        newError = new RError(error.Code, text);
                    }
                    SetErrorOrWarning(newError);
                }
            }
        }
        
        #endregion
        
        #endregion

        #region Protected methods

        /// <summary>
        /// Documents that share an operation document share one list. On a miss, ranges are
        /// filtered by rights, then reduced to actual non-virtual ones, copied into a new
        /// collection and cached. The cached instance is returned.
        /// </summary>
        protected RCardDataRangeCollection GetCardRangesForOperationDocument(RBaseCardSourceDoc sourceDoc)
        {
            RCardDataRangeCollection list = null;
            if (cardRangesOperationDocumentCash.TryGetValue(sourceDoc.OperationDocumentID, out list) == false)
            {
                RCardDataRangeCollection temp = RCardDataRangeCollectionPull.GetHasRightCardRanges(RCardDataRangeCollectionPull.GetCardRangesForOperationDocument(sourceDoc.OperationDocumentID));
                list = new RCardDataRangeCollection(RCardDataRangeCollectionPull.GetActualNoVirtualCardRanges(temp));
                cardRangesOperationDocumentCash.Add(sourceDoc.OperationDocumentID, list);
            }
            return list;
        }

        /// <summary>
        /// The list returned by GetActualCardGroups is changed by the Insert and then cached.
        /// CardGroups hands this same instance to bindings.
        /// </summary>
        protected RCardGroupCollection GetCardGroupsForOperationDocument(RBaseCardSourceDoc sourceDoc)
        {
            RCardGroupCollection list = null;
            if (cardGroupsOperationDocumentCash.TryGetValue(sourceDoc.OperationDocumentID, out list) == false)
            {
                list = RCardGroupCollectionPull.GetActualCardGroups(RCardGroupCollectionPull.GetCardGroupsForOperationDocument(sourceDoc.OperationDocumentID));
                // AddEmptyCardGroup is read only at load time, so a cached list keeps the empty
                // group as it was then.
                if (AddEmptyCardGroup)
                {
                    list.Insert(0, RCardGroupCollectionPull.EmptyCardGroup);
                }
                cardGroupsOperationDocumentCash.Add(sourceDoc.OperationDocumentID, list);
            }
            return list;
        }

        /// <summary>
        /// Uses two caches: operation document ID to department ID, then department ID to ranges.
        /// For example, two operation documents whose reissue agreements were created by department
        /// 7 both resolve to 7 and share one range load.
        /// </summary>
        protected RCardDataRangeCollection GetCardRangesForDepartment(RBaseCardSourceDoc sourceDoc)
        {
            RCardDataRangeCollection list = null;
            decimal selectedDepartment;
            // The department comes from ExtendedCardSourceDoc.ReissueCard.Agree.CreateDepartment,
            // which this line dereferences on the first lookup for each operation document.
            if (sourceDocDepartmentCash.TryGetValue(sourceDoc.OperationDocumentID, out selectedDepartment) == false)
            {
                selectedDepartment = sourceDoc.ExtendedCardSourceDoc.ReissueCard.Agree.CreateDepartment.ID;
                sourceDocDepartmentCash.Add(sourceDoc.OperationDocumentID, selectedDepartment);
            }
            RCardDataRangeCollection temp2 = null;
            if (cardRangesDepartmentCash.TryGetValue(selectedDepartment, out temp2) == false)
            {
                RCardDataRangeCollection temp;
                temp = RCardDataRangeCollectionPull.GetHasRightCardRanges(RCardDataRangeCollectionPull.GetCardRangesForDepartmentID(selectedDepartment));
                temp2 = new RCardDataRangeCollection(RCardDataRangeCollectionPull.GetActualNoVirtualCardRanges(temp));
                cardRangesDepartmentCash.Add(selectedDepartment, temp2);
            }
            list = temp2;
            return list;
        }

        protected void CheckCardRangeForSelectedDocument()
        {
            // Rebuilds the selected document's lists and rebinds its stored range, design and
            // group to instances from the new lists by ID. Ranges are handled first because,
            // without the choose tree, the groups are derived from CardRanges.
            cardRanges = null;
            if (SelectedDocument.ExtendedCardSourceDoc.CardBinRange != null)
            {
                SelectedDocument.ExtendedCardSourceDoc.CardBinRange = this.CardRanges.getDataRange(SelectedDocument.ExtendedCardSourceDoc.CardBinRange.ID) as RCardRange;
            }
            RaisePropertyChanged(() => CardRanges);
            RaisePropertyChanged(() => CardBinRange);

            // Drops this document's cached designs so that the CardDesigns read below reloads
            // them.
            cardDesignsSourceDocCash.Remove(SelectedDocument.ID);
            cardDesigns = null;
            // The design is rebound only for a non-prepared range. Reading CardDesign and then
            // CardDesigns looks up the old design's ID in the reloaded list.
            if (SelectedDocument.ExtendedCardSourceDoc.CardBinRange != null && SelectedDocument.ExtendedCardSourceDoc.CardBinRange.IsPreparedCardRange == false)
            {
                var temp = CardDesign;
                CardDesign = temp != null ? CardDesigns.getDisgn(temp.ID) as RCardDising : null;
            }
            RaisePropertyChanged(() => CardDesigns);

            // With the choose tree, the group list depends only on the operation document and is
            // kept. Otherwise it is reset because the ranges may have changed.
            if (RCardGroupCollectionPull.HaveChooseTree == false)
            {
                cardGroups = null;
            }

            if (SelectedDocument.ExtendedCardSourceDoc.CardGroup != null)
            {
                var temp = CardGroups.getByID(SelectedDocument.ExtendedCardSourceDoc.CardGroup.ID) as RCardGroup;
                SelectedDocument.ExtendedCardSourceDoc.CardGroup = temp;
            }
            RaisePropertyChanged(() => CardGroups);
            RaisePropertyChanged(() => SelectedCardGroups);
        }

        /// <summary>
        /// SaveCardRangeIDAutonomous is called on the document before its cached designs are
        /// removed. cardDesigns is cleared whichever document is passed, so the next CardDesigns
        /// read reloads for the selected one.
        /// </summary>
        protected void RecalculateDesigns(RBaseCardSourceDoc doc)
        {
            doc.SaveCardRangeIDAutonomous();
            cardDesignsSourceDocCash.Remove(doc.ID);
            cardDesigns = null;
        }

        #endregion

        /// <summary>
        /// Returns an empty string unless a client with a non-zero ID and a BIN range are both set.
        /// Otherwise RCardBase.GetClientEmbossName builds the name from that client and range.
        /// </summary>
        protected string GetEmbossingClientName()
        {
            string name = string.Empty;
            if (SelectedDocument.ExtendedCardSourceDoc.Client != null && SelectedDocument.ExtendedCardSourceDoc.Client.ID != 0 && this.CardBinRange != null)
            {
                name = RCardBase.GetClientEmbossName(SelectedDocument.ExtendedCardSourceDoc.Client, CardBinRange);
            }
            return name;
        }

        /// <summary>
        /// Defaults to true. An override returning false removes the empty group from both
        /// CardGroups paths, for lists loaded after that.
        /// </summary>
        protected virtual bool AddEmptyCardGroup
        {
            get { return true; }
        }
    }
}
