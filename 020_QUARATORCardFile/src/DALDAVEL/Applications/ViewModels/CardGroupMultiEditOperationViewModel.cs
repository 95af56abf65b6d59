/*
 * Builds the choice lists and the chosen values used to edit several group-operation documents at
 * once: card groups, BIN ranges, designs, validity dates, embossing name and distribution
 * department. The group and range lists are built lazily from either all documents or the real
 * selection, merged across documents by ID, and dropped whenever MultiIsAllDocuments changes so
 * they are rebuilt for the new scope. Each editable value has an IsChecked flag that its setter
 * turns on when a non-empty value is chosen. Choosing a group pushes its design and BIN range into
 * those properties, and a group or range with an expiry month recomputes the expiry date from the
 * starting date. CanGroupModeOk allows confirming once at least one of five flags is on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QUARATOR.Core;
using QUARATOR.Core.DALDAVEL.Applications.ViewModels;
using QUARATOR.Activity;
using QUARATOR.Activity.Core;
using QUARATOR.Controls.DataControlExBase;
using QUARATOR.Utility;
using System.Windows;
using QUARATOR.Utility.Controls.MVVM.DALDAVEL.Applications.ViewModels;
using QUARATOR.Card.Operations.Client.DALDAVEL;
using QUARATOR.Business;
using QUARATOR.Business.Core;
using QUARATOR.Business.BankTopology;
using QUARATOR.Business.Money;
using QUARATOR.Business.Card;
using QUARATOR.Business.Agree;
using QUARATOR.Business.CardResident;
using QUARATOR.Business.Specialized;
using QUARATOR.Business.BankTopology.Format;
using QUARATOR.Card.Model.Implementation;
using QUARATOR.Card.Model.UIModels.Implementation;
using QUARATOR.Card.Operations.Implementation.DALDAVEL;
using QUARATOR.Utility.Implementation.DALDAVEL;
using QUARATOR.Specialized.Implementation.DALDAVEL;
using QUARATOR.Business.ExternalSystem.Implementation;
using QUARATOR.DataAccess;
using QUARATOR.Schemas;
using QUARATOR.Business.Agree.Implementation;
using QUARATOR.Business.Card.Implementation;
using QUARATOR.Card.Core.Services.Factory;
using QUARATOR.BankTopology.Implementation;
using QUARATOR.Card.Model.UIModels.Implementation.DALDAVEL;

namespace QUARATOR.CardFile.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// Провайдер модели для множественного групп основных данных документов групповой операции
    /// </summary>
    public abstract class CardGroupMultiEditOperationViewModel : CardGroupOperationViewModel
    {
        /// <summary>
        /// Cache for MultiCardGroups; null means the list is built on the next read.
        /// </summary>
        private RCardGroupCollection multiCardGroups;
        /// <summary>
        /// A null here is read as the empty group placeholder, so the getter never returns null.
        /// </summary>
        private RCardGroup selectedMultiCardGroup;
        /// <summary>
        /// Cache for MultiCardRanges, cleared together with the group cache when the document scope
        /// changes.
        /// </summary>
        private RCardDataRangeCollection multiCardRanges;
        private RCardRange multiCardBinRange;
        private RCardDisingCollection multiCardDesigns;
        private RCardDising multiCardDesign;
        /// <summary>
        /// Kept normalized to the first day of its month by the MultiStartingDate setter.
        /// </summary>
        private DateTime? multiStartingDate;
        /// <summary>
        /// Kept normalized to the last day of its month by the MultiDateOfExpiry setter.
        /// </summary>
        private DateTime? multiDateOfExpiry;
        private string multiCompanyEmbossingName;
        private IDepartment multiDistributionDepartment;
        /// <summary>
        /// Each of these flags is raised by the setter of its value and, except the group flag,
        /// read by CanGroupModeOk.
        /// </summary>
        private bool isCheckedMultiCardRanges;
        private bool isCheckedMultiDate;
        private bool isCheckedMultiCardDesign;
        private bool isCheckedMultiCardGroup;
        private bool isCheckedMultiCompanyEmbossingName;
        private bool isCheckedMultiDistributionDepartment;

        /// <summary>
        /// Создает экземпляр класса
        /// </summary>
        /// <param name="activity">Активность пользовательского интерфейса</param>
        public CardGroupMultiEditOperationViewModel(IActivity activity)
            : base(activity)
        { }
        #region MultiCardGroups
        /// <summary>
        /// Возвращает пул Групповых режимов множественного ввода
        /// </summary>
        public RCardGroupCollection MultiCardGroups
        {
            // Built once and cached; the source of the groups depends on whether
            // RCardGroupCollectionPull.HaveChooseTree is set.
            get
            {
                if (multiCardGroups == null)
                {
                    if (RCardGroupCollectionPull.HaveChooseTree)
                    {
                        multiCardGroups = new RCardGroupCollection();
                        List<RBaseCardSourceDoc> selectedDocs = new List<RBaseCardSourceDoc>();

                        // The scope is Documents when MultiIsAllDocuments is on, otherwise
                        // RealSelectedDocuments.
                        if (MultiIsAllDocuments)
                            selectedDocs.AddRange(Documents);
                        else
                        {
                            foreach (RBaseCardSourceDoc selectedDoc in RealSelectedDocuments)
                            {
                                selectedDocs.Add(selectedDoc);
                            }
                        }
                        RCardGroupCollection compareGroups = new RCardGroupCollection();

                        // Groups are merged across documents by ID, skipping ones already
                        // collected: if one document gives groups 1 and 2 and another gives 2 and
                        // 3, compareGroups ends with 1, 2 and 3.
                        foreach (RBaseCardSourceDoc doc in selectedDocs)
                        {
                            RCardGroupCollection localGroups = null;
                            localGroups = GetCardGroupsForOperationDocument(doc);
                            RCardGroupCollection rangesForDepartment = localGroups;
                            IEnumerable<ICardGroup> rangesNotInCommon = rangesForDepartment.Where(current => !compareGroups.Any(m => m.ID == current.ID));
                            compareGroups.AddRange(new RCardGroupCollection(rangesNotInCommon));
                        }
                        // The merged groups are filtered through GetActualCardGroups before they
                        // fill the list.
                        multiCardGroups.AddRange(RCardGroupCollectionPull.GetActualCardGroups(compareGroups));
                    }
                    else
                    {
                        // Without a choice tree the groups come from the BIN ranges in
                        // MultiCardRanges, which builds that list first if needed; obsolete groups
                        // are dropped and the rest sorted by name.
                        multiCardGroups = new RCardGroupCollection(RCardGroupCollectionPull.GetCardGroupsForCardRanges(MultiCardRanges).Where(p => !p.IsObsolete).OrderBy(p => p.Name));
                    }
                    // The empty group goes at index 0 only when AddEmptyCardGroup is set; it is
                    // also the fallback value of SelectedMultiCardGroup.
                    if (AddEmptyCardGroup)
                        multiCardGroups.Insert(0, RCardGroupCollectionPull.EmptyCardGroup);
                }
                return multiCardGroups;
            }
        }

        /// <summary>
        /// Групповой режим множественного ввода
        /// </summary>
        public RCardGroup SelectedMultiCardGroup
        {
            get
            {
                if (selectedMultiCardGroup == null)
                {
                    this.selectedMultiCardGroup = RCardGroupCollectionPull.EmptyCardGroup;
                }
                return this.selectedMultiCardGroup;
            }
            set
            {

                // Null is stored as the empty group so the comparisons with EmptyCardGroup below
                // and in other members keep working.
                this.selectedMultiCardGroup = value ?? RCardGroupCollectionPull.EmptyCardGroup;

                RaisePropertyChanged(() => this.SelectedMultiCardGroup);

                // A real group copies its design and BIN range into MultiCardDesign and
                // MultiCardBinRange, whose setters raise their own flags; choosing the empty group
                // leaves both as they were.
                if (selectedMultiCardGroup != RCardGroupCollectionPull.EmptyCardGroup)
                {
                    this.MultiCardDesign = selectedMultiCardGroup.CardDesign;
                    this.MultiCardBinRange = selectedMultiCardGroup.CardBinRange as RCardRange;
                }
                // The group flag follows whether a real group is chosen; its setter then has
                // nothing to reset, since either the flag is on or the selection is already empty.
                IsCheckedMultiCardGroup = selectedMultiCardGroup == RCardGroupCollectionPull.EmptyCardGroup ? false : true;
                // Recomputed only for a positive ExpiryMonth and when a starting date exists. This
                // runs after the BIN range setter above, so when both the range and the group have
                // an expiry month, the group's expiry date is the one kept.
                if (selectedMultiCardGroup != null && selectedMultiCardGroup.ExpiryMonth > 0 && selectedMultiCardGroup.ExpiryMonth != null)
                {
                    if (this.MultiStartingDate != null)
                        this.MultiDateOfExpiry = selectedMultiCardGroup.GetCardDateOfExpiry(null, this.MultiStartingDate.Value);
                }
            }
        }

        /// <summary>
        /// Признак доступности режима установки групповогй группы
        /// </summary>
        public bool IsCheckedMultiCardGroup
        {
            get
            {
                return this.isCheckedMultiCardGroup;
            }
            set
            {
                this.isCheckedMultiCardGroup = value;
                RaisePropertyChanged(() => this.IsCheckedMultiCardGroup);
                // Turning the flag off drops the selection to the empty group by writing the field
                // directly, so the setter's design, range and date side effects do not run.
                if (
                        !this.isCheckedMultiCardGroup
                            &&
                        this.SelectedMultiCardGroup != RCardGroupCollectionPull.EmptyCardGroup
                    )
                {
                    this.selectedMultiCardGroup = RCardGroupCollectionPull.EmptyCardGroup;
                    RaisePropertyChanged(() => this.SelectedMultiCardGroup);
                }
            }
        }

        public RCardDataRangeCollection MultiCardRanges
        {
            get
            {
                // Built once and cached, from the same document scope as MultiCardGroups.
                if (multiCardRanges == null)
                {
                    multiCardRanges = new RCardDataRangeCollection();
                    List<RBaseCardSourceDoc> selectedDocs = new List<RBaseCardSourceDoc>();

                    if (MultiIsAllDocuments)
                        selectedDocs.AddRange(Documents);
                    else
                    {
                        foreach (RBaseCardSourceDoc selectedDoc in RealSelectedDocuments)
                        {
                            selectedDocs.Add(selectedDoc);
                        }
                    }
                    List<decimal> departmentIDs = new List<decimal>();
                    foreach (RBaseCardSourceDoc doc in selectedDocs)
                    {
                        RCardDataRangeCollection localRanges = null;
                        // With a choice tree each document supplies its own ranges; otherwise they
                        // are taken from the document's department.
                        if (RCardDataRangeCollectionPull.HaveChooseTree)
                        {
                            localRanges = GetCardRangesForOperationDocument(doc);
                        }
                        else
                        {
                            decimal currentDepID;
                            // The department ID is cached per OperationDocumentID in
                            // sourceDocDepartmentCash, so the ReissueCard.Agree.CreateDepartment
                            // chain is walked once per document.
                            bool isCashed = sourceDocDepartmentCash.TryGetValue(doc.OperationDocumentID, out currentDepID);
                            if (!isCashed)
                            {
                                currentDepID = doc.ExtendedCardSourceDoc.ReissueCard.Agree.CreateDepartment.ID;
                                sourceDocDepartmentCash.Add(doc.OperationDocumentID, currentDepID);
                            }
                            if (departmentIDs.IndexOf(currentDepID) < 0)
                            {
                                localRanges = new RCardDataRangeCollection(GetCardRangesForDepartment(doc));
                            }
                        }                        
                        RCardDataRangeCollection rangesForDepartment = localRanges;
                        // Ranges are merged by ID against the list being built, so a range shared
                        // by several documents appears once.
                        IEnumerable<ICardRange> rangesNotInCommon = rangesForDepartment.Where(current => !multiCardRanges.Any(m => m.ID == current.ID));
                        multiCardRanges.AddRange(new RCardDataRangeCollection(rangesNotInCommon));
                    }
                    // After the merge, prepaid-card ranges are removed and the rest sorted by name
                    // into a new collection that replaces the field.
                    multiCardRanges = new RCardDataRangeCollection(multiCardRanges.Where(p => !p.IsForPrepaidCard).OrderBy(p => p.Name));
                    // The empty range at index 0 is also what MultiCardBinRange falls back to when
                    // unset.
                    multiCardRanges.Insert(0, RCardDataRangeCollectionPull.EmptyCardRange);
                }
                return multiCardRanges;
            }
        }

        public RCardRange MultiCardBinRange
        {
            get
            {
                if (multiCardBinRange == null)
                {
                    // The getter substitutes the empty range for null, so bindings always see a
                    // value.
                    multiCardBinRange = RCardDataRangeCollectionPull.EmptyCardRange as RCardRange;
                }
                return this.multiCardBinRange;
            }
            set
            {
                multiCardBinRange = value;
                RaisePropertyChanged(() => MultiCardBinRange);
                // The range flag is on whenever the assigned value differs from the EmptyCardRange
                // placeholder.
                IsCheckedMultiCardRanges = multiCardBinRange == RCardDataRangeCollectionPull.EmptyCardRange ? false : true;
                // The same expiry recomputation as for a group, using the range's own
                // GetCardDateOfExpiry and the current starting date.
                if (multiCardBinRange != null && multiCardBinRange.ExpiryMonth > 0 && multiCardBinRange.ExpiryMonth != null)
                {
                    if (this.MultiStartingDate != null)
                        this.MultiDateOfExpiry = multiCardBinRange.GetCardDateOfExpiry(null, this.MultiStartingDate.Value);
                }
            }
        }

        public bool IsCheckedMultiCardRanges
        {
            get
            {
                return this.isCheckedMultiCardRanges;
            }
            set
            {
                this.isCheckedMultiCardRanges = value;
                RaisePropertyChanged(() => this.IsCheckedMultiCardRanges);
            }
        }

        public RCardDisingCollection MultiCardDesigns
        {
            get
            {
                if (multiCardDesigns == null)
                {
                    // Built once from all designs sorted by name and filtered by GetActualDesigns,
                    // with the empty design at index 0; the cache is not reset by the scope change
                    // that resets groups and ranges.
                    this.multiCardDesigns = RCardDesignCollectionPull.GetActualDesigns(new RCardDisingCollection(RCardDesignCollectionPull.AllCardDesigns.OrderBy(p => p.Name)));
                    multiCardDesigns.Insert(0, RCardDesignCollectionPull.EmptyCardDesign);
                }
                return multiCardDesigns;
            }
        }

        public RCardDising MultiCardDesign
        {
            get
            {
                if (multiCardDesign == null)
                {
                    this.multiCardDesign = RCardDesignCollectionPull.EmptyCardDesign as RCardDising;
                }
                return this.multiCardDesign;
            }
            set
            {
                this.multiCardDesign = value;
                RaisePropertyChanged(() => this.MultiCardDesign);
                // The design flag is on only for a design other than EmptyCardDesign.
                IsCheckedMultiCardDesign = multiCardDesign == RCardDesignCollectionPull.EmptyCardDesign ? false : true;
            }
        }

        public bool IsCheckedMultiCardDesign
        {
            get
            {
                return this.isCheckedMultiCardDesign;
            }
            set
            {
                this.isCheckedMultiCardDesign = value;
                RaisePropertyChanged(() => this.IsCheckedMultiCardDesign);
            }
        }

        /// <summary>
        /// Дата с которой действителен выпущенный продукт 
        /// </summary>
        public DateTime? MultiStartingDate
        {
            get
            {
                return multiStartingDate;
            }
            set
            {
                // The starting date is stored as day 1 of its month: day 17 of a month becomes day
                // 1 of that month.
                if (value != null)
                {
                    DateTime dt = value.Value;
                    multiStartingDate = new DateTime(dt.Year, dt.Month, 1);
                }
                else
                    multiStartingDate = null;
                RaisePropertyChanged(() => MultiStartingDate);
                // The date flag is switched on automatically once both dates are set; this setter
                // never turns it off, so clearing a date leaves an already raised flag on.
                if(!IsCheckedMultiDate)
                {
                    IsCheckedMultiDate = this.multiStartingDate.HasValue && this.multiDateOfExpiry.HasValue;
                }
            }
        }

        /// <summary>
        /// Дата по которую действителен выпущенный продукт 
        /// </summary>
        public DateTime? MultiDateOfExpiry
        {
            get
            {
                return multiDateOfExpiry;
            }
            set
            {
                if (value != null)
                {
                    DateTime dt = value.Value;
                    // The expiry date is stored as the last day of its month; DaysInMonth covers
                    // leap years, so month 2 of a leap year gives day 29.
                    multiDateOfExpiry = new DateTime(dt.Year, dt.Month, System.DateTime.DaysInMonth(dt.Year, dt.Month));
                }
                else
                    multiDateOfExpiry = null;
                RaisePropertyChanged(() => MultiDateOfExpiry);

                // Same rule as in MultiStartingDate: the flag is raised only when both dates have
                // values and is not cleared here.
                if (!IsCheckedMultiDate)
                {
                    IsCheckedMultiDate = this.multiStartingDate.HasValue && this.multiDateOfExpiry.HasValue;
                }

            }
        }

        public bool IsCheckedMultiDate
        {
            get
            {
                return this.isCheckedMultiDate;
            }
            set
            {
                this.isCheckedMultiDate = value;
                RaisePropertyChanged(() => this.IsCheckedMultiDate);                
            }
        }
        
        public bool IsCheckedMultiCompanyEmbossingName
        {
            get
            {
                return this.isCheckedMultiCompanyEmbossingName;
            }
            set
            {
                this.isCheckedMultiCompanyEmbossingName = value;
                RaisePropertyChanged(() => this.IsCheckedMultiCompanyEmbossingName);
            }
        }

        public bool IsCheckedMultiDistributionDepartment
        {
            get
            {
                return this.isCheckedMultiDistributionDepartment;
            }
            set
            {
                this.isCheckedMultiDistributionDepartment = value;
                RaisePropertyChanged(() => this.IsCheckedMultiDistributionDepartment);
            }
        }
        
        public string MultiCompanyEmbossingName
        {
            get
            {
                // A null name is turned into an empty string, so the binding always gets a string.
                if (String.IsNullOrEmpty(multiCompanyEmbossingName))
                {
                    multiCompanyEmbossingName = String.Empty;
                }
                return this.multiCompanyEmbossingName;
            }
            set
            {
                this.multiCompanyEmbossingName = value;
                RaisePropertyChanged(() => MultiCompanyEmbossingName);
                // The embossing flag is on only for a non-empty name.
                IsCheckedMultiCompanyEmbossingName = String.IsNullOrEmpty(multiCompanyEmbossingName) ? false : true;
            }
        }

        public IDepartment MultiDistributionDepartment
        {
            get
            {
                return this.multiDistributionDepartment;
            }
            set
            {
                this.multiDistributionDepartment = value;
                RaisePropertyChanged(() => MultiDistributionDepartment);
                // The department flag is on whenever a department is assigned and off for null.
                IsCheckedMultiDistributionDepartment = multiDistributionDepartment == null ? false : true;
            }
        }

        /// <summary>
        /// Признак выполения операции для всех выделенных документов
        /// </summary>
        public override bool MultiIsAllDocuments
        {
            get { return base.MultiIsAllDocuments; }
            set
            {
                // Changing the scope drops both cached lists and raises their notifications, so
                // bindings read them again and they are rebuilt for the new set of documents.
                // Ranges are cleared first because, without a choice tree, the group list is built
                // from them.
                base.MultiIsAllDocuments = value;
                multiCardRanges = null;
                RaisePropertyChanged(() => MultiCardRanges);
                multiCardGroups = null;
                RaisePropertyChanged(() => MultiCardGroups);
            }
        }

        #endregion

        #region RPagedViewModel

        public override bool CanGroupModeOk()
        {
            // Confirming needs at least one flag on. The group flag is not checked here; a chosen
            // group can count through the design and range flags its setter raises.
            return IsCheckedMultiCardRanges ||
                   IsCheckedMultiCardDesign ||
                   IsCheckedMultiDate ||
                   IsCheckedMultiCompanyEmbossingName ||
                   IsCheckedMultiDistributionDepartment;
        }

        #endregion
    }
}
