/*
 * Backs a WPF dialog that adds, views, edits or deletes a card range (RCardRange), taking its mode
 * from the owning activity's WorkingMode. OnInitialize either creates a new range or loads the one
 * range named by the script's single operation document. It then derives the day-count flags and
 * the selected embossing algorithm from that range. Property setters write straight into the range
 * and rerun CheckCardRange, which rebuilds the field errors from scratch. Lookup lists for the
 * combo boxes are loaded on first read and cached. OnOkCommand asks the user to confirm, checks
 * the hash templates, saves or deletes inside a save-provider transaction, and calls the base OK
 * handler only when that succeeds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Linq.Expressions;
using QUARATOR.ViewModel.Core;
using QUARATOR.Collection;
using QUARATOR.Business.Card;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Business.ExternalSystem;
using QUARATOR.ExternalSystem.Core;
using QUARATOR.ExternalSystem.Core.Implementation;
using QUARATOR.Card.Model.Implementation;
using QUARATOR.Card.Model.Logic;
using QUARATOR.Business.Core;
using System.Windows.Controls;
using QUARATOR.ExternalSystem.Implementation;
using QUARATOR.Money;
using QUARATOR.Client.DALDAVEL.CardView;
using QUARATOR.Money.RWS.CurrencyConverterView;
using QUARATOR.CardFile.DALDAVEL.Applications.Activities;
using QUARATOR.Business.FinancialFilter;
using QUARATOR.Card;
using QUARATOR.Business.FinancialFilter.Implementation;
using QUARATOR.Business.FinancialFilter.Implementation.Collections;
using QUARATOR.Business.FinancialFilter.Implementation.Collections.Factories;

namespace QUARATOR.CardFile.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// Relies on RBaseEditablePhaseViewModel for ScriptState, ErrorCollection, ShowErrors, AddError
    /// and the OK and close plumbing. OnInitialize assigns CardBinRange, so no member that reads it
    /// may run before that.
    /// </summary>
    public class CardBinRangeEditViewModel : RBaseEditablePhaseViewModel
    {
        public CardBinRangeEditViewModel(QUARATOR.Activity.Core.IActivity activity)
            : base(activity)
        {
            // The activity must be a CardBinRangeEditActivity: for any other type the as-cast
            // yields null, and reading WorkingMode then throws NullReferenceException.
            var a = activity as CardBinRangeEditActivity;
            EditMode = a.WorkingMode;
        } 

        /// <summary>
        /// True in View and Delete modes, where the range is shown but not edited; Add and Edit
        /// leave it false.
        /// </summary>
        public Boolean IsReadOnly
        {
            get
            {
                return EditMode == ViewModelEditMode.View || EditMode == ViewModelEditMode.Delete;
            }
        }

        /// <summary>
        /// Set in OnInitialize for every mode except Add, from IsUsedOnGroups or IsUsedOnCards; a
        /// new range keeps false.
        /// </summary>
        private Boolean isUsed = false;
        public Boolean IsUsed
        {
            get
            {
                return isUsed;
            }
            set
            {
                isUsed = value;

                RaisePropertyChanged(() => IsUsed);
            }
        }

        private RCardRange cardBinRange;
        public RCardRange CardBinRange
        {
            get
            {
                return cardBinRange;
            }
            set
            {
                cardBinRange = value;

                RaisePropertyChanged(() => CardBinRange);
            }
        }

        private List<IExternalSystem> cAList;
        public List<IExternalSystem> CAList
        {
            get
            {
                // Loaded on first read, sorted by ID and cached; the field is never reset, so the
                // list reflects the state at that first read.
                if (cAList == null)
                {
                    var list = new RExternalSystemCollection(ExternalSystemObjectFlags.ISSUER_AUTH_AGENTS);

                    list.Load();

                    cAList = list.OrderBy(p => p.ID).ToList();
                }

                return cAList;
            }
        }

        private List<IExternalSystem> issuesList;
        public List<IExternalSystem> IssuesList
        {
            get
            {
                if (issuesList == null)
                {
                    // Unlike CAList and CPList, this list has no flag filter and gets its rows
                    // from the bank-objects service set as Adapter, which has to be assigned
                    // before Load.
                    var list = new RExternalSystemCollection();
                    list.Adapter = new QUARATOR.Business.ExternalSystem.Internal.Service.RExternalSystemGetBankObjectsService();
                    list.Load();

                    issuesList = list.OrderBy(p => p.ID).ToList();
                }

                return issuesList;
            }
        }

        private List<IExternalSystem> cPList;
        public List<IExternalSystem> CPList
        {
            get
            {
                if (cPList == null)
                {
                    var list = new RExternalSystemCollection(ExternalSystemObjectFlags.CardPersonalizationCenter);

                    list.Load();

                    cPList = list.OrderBy(p => p.ID).ToList();
                }

                return cPList;
            }
        }

        private IUserCollection accessTags;
        public IUserCollection AccessTags
        {
            get
            {
                if (accessTags == null)
                {
                    // Fetched by collection type through RUserCollectionPull and cached after the
                    // first read; Products follows the same pattern.
                    accessTags = RUserCollectionPull.GetUserCollection(RUserCollectionTypes.CardRangeAccess);
                }

                return accessTags;
            }
        }

        private RCardStatusCodeCollection cardStatuses;
        public RCardStatusCodeCollection CardStatuses
        {
            get
            {
                if (cardStatuses == null)
                {
                    cardStatuses = RCardStatusCodeCollectionPull.AllIssuerAvailableStatusCodes;
                }

                return cardStatuses;
            }
        }

        private IUserCollection products;
        public IUserCollection Products
        {
            get
            {
                if (products == null)
                {
                    products = RUserCollectionPull.GetUserCollection(RUserCollectionTypes.CardProducts);
                }

                return products;
            }
        }

        private IPaymentSystemCollection allPaymentSystems;
        public IPaymentSystemCollection AllPaymentSystems
        {
            get
            {
                if (allPaymentSystems == null)
                {
                    allPaymentSystems = RCardProgramCollectionPull.AllPaymentSystem;
                }

                return allPaymentSystems;
            }
        }

        private System.Collections.IList paymentSystems;
        public System.Collections.IList PaymentSystems
        {
            get
            {
                if (paymentSystems == null)
                {
                    // A separate copy of the range's payment systems, taken on first read, which
                    // the view edits. The range itself only receives these changes when
                    // SaveCardRange copies the list back.
                    paymentSystems = CardBinRange.PaymentSystems.ToList();
                }

                return paymentSystems;
            }
        }

        /// <summary>
        /// The day-count flags exist only in this view model and are never written to the range.
        /// Each one starts from whether the matching value is non-null, and CheckCardRange uses it
        /// only to demand a value while it is set.
        /// </summary>
        private Boolean isDropAutCashElectDay;
        public Boolean IsDropAutCashElectDay
        {
            get
            {
                return isDropAutCashElectDay;
            }
            set
            {
                isDropAutCashElectDay = value;
                RaisePropertyChanged(() => IsDropAutCashElectDay);

                // Rerunning CheckCardRange makes the missing-day-count error for this field appear
                // or vanish as the flag changes.
                CheckCardRange();
            }
        }

        /// <summary>
        /// Reads and writes the range directly, so the value stays stored even after the matching
        /// flag is turned off.
        /// </summary>
        public Decimal? DropAutCashElectDay
        {
            get
            {
                return CardBinRange.DropAutCashElectDay;
            }
            set
            {
                CardBinRange.DropAutCashElectDay = value;
                RaisePropertyChanged(() => DropAutCashElectDay);

                CheckCardRange();
            }
        }

        private Boolean isDropAutRetElectDay;
        public Boolean IsDropAutRetElectDay
        {
            get
            {
                return isDropAutRetElectDay;
            }
            set
            {
                isDropAutRetElectDay = value;
                RaisePropertyChanged(() => IsDropAutRetElectDay);

                CheckCardRange();
            }
        }

        public Decimal? DropAutRetElectDay
        {
            get
            {
                return CardBinRange.DropAutRetElectDay;
            }
            set
            {
                CardBinRange.DropAutRetElectDay = value;
                RaisePropertyChanged(() => DropAutRetElectDay);

                CheckCardRange();
            }
        }

        private Boolean isDropAutCashHandDay;
        public Boolean IsDropAutCashHandDay
        {
            get
            {
                return isDropAutCashHandDay;
            }
            set
            {
                isDropAutCashHandDay = value;
                RaisePropertyChanged(() => IsDropAutCashHandDay);

                CheckCardRange();
            }
        }

        public Decimal? DropAutCashHandDay
        {
            get
            {
                return CardBinRange.DropAutCashHandDay;
            }
            set
            {
                CardBinRange.DropAutCashHandDay = value;
                RaisePropertyChanged(() => DropAutCashHandDay);

                CheckCardRange();
            }
        }

        private Boolean isDropAutRetHandDay;
        public Boolean IsDropAutRetHandDay
        {
            get
            {
                return isDropAutRetHandDay;
            }
            set
            {
                isDropAutRetHandDay = value;
                RaisePropertyChanged(() => IsDropAutRetHandDay);

                CheckCardRange();
            }
        }

        public Decimal? DropAutRetHandDay
        {
            get
            {
                return CardBinRange.DropAutRetHandDay;
            }
            set
            {
                CardBinRange.DropAutRetHandDay = value;
                RaisePropertyChanged(() => DropAutRetHandDay);

                CheckCardRange();
            }
        }

        private Boolean isDayOffLineWait;
        public Boolean IsDayOffLineWait
        {
            get
            {
                return isDayOffLineWait;
            }
            set
            {
                isDayOffLineWait = value;
                RaisePropertyChanged(() => IsDayOffLineWait);

                CheckCardRange();
            }
        }

        public Decimal? DayOffLineWait
        {
            get
            {
                return CardBinRange.DayOffLineWait;
            }
            set
            {
                CardBinRange.DayOffLineWait = value;
                RaisePropertyChanged(() => DayOffLineWait);

                CheckCardRange();
            }
        }

        /// <summary>
        /// The algorithm picked in the list. OnInitialize starts it at the first algorithm, or null
        /// when there are none, and the add and delete commands reset it.
        /// </summary>
        private EmbossingNameAlgorithm selectedEmbossingNameAlgorithm;
        public EmbossingNameAlgorithm SelectedEmbossingNameAlgorithm
        {
            get
            {
                return selectedEmbossingNameAlgorithm;
            }
            set
            {
                selectedEmbossingNameAlgorithm = value;

                RaisePropertyChanged(() => SelectedEmbossingNameAlgorithm);
            }
        }

        private IDictionary<EmbossingNameAlgorithms, String> embossingNameModes;
        public IDictionary<EmbossingNameAlgorithms, String> EmbossingNameModes
        {
            get
            {
                if (embossingNameModes == null)
                {
                    // Built once from the EmbossingNameAlgorithms values and cached, keyed by the
                    // enum members.
                    embossingNameModes = EnumUtility.GetDictionary<EmbossingNameAlgorithms>(false);
                }

                return embossingNameModes;
            }
        }

        private IDictionary<EmbossingNameLanguageBans, String> embossingLanguageBans;
        public IDictionary<EmbossingNameLanguageBans, String> EmbossingLanguageBans
        {
            get
            {
                if (embossingLanguageBans == null)
                {
                    embossingLanguageBans = EnumUtility.GetDictionary<EmbossingNameLanguageBans>(false);
                }

                return embossingLanguageBans;
            }
        }

        private IDictionary<Decimal, String> binaryClientCategories;
        public IDictionary<Decimal, String> BinaryClientCategories
        {
            get
            {
                if (binaryClientCategories == null)
                {
                    // Lists the binary attributes of the registered-client metadata type, sorted
                    // by name and keyed by CategoryID, after a zero entry that stands for no
                    // category. Dictionary.Add throws ArgumentException on a repeated key, so two
                    // attributes with the same CategoryID, or one with CategoryID zero, stop the
                    // build.
                    var type = QUARATOR.TypeManager.RTypePull.GetMetadataType(RObjectStandardTypes.RegisteredClient);

                    var binaryDomains = ((QUARATOR.Business.TypeManager.IMetadataType)type).AllAttributes.Where(p => p.IsBinary).OrderBy(o => o.Name).ToList();

                    binaryClientCategories = new Dictionary<decimal, string>();

                    var pair = new KeyValuePair<Decimal, String>(decimal.Zero, "<Не задана>");

                    binaryClientCategories.Add(pair);

                    foreach (var domain in binaryDomains)
                    {
                        pair = new KeyValuePair<Decimal, String>(domain.DopInfoRealization.CategoryID, domain.Name);

                        binaryClientCategories.Add(pair);
                    }
                }

                return binaryClientCategories;
            }
        }

        public Decimal? BinaryClientCategory
        {
            // Maps between the nullable GraphClient and the zero placeholder. A stored null reads
            // as 0 so the placeholder is selected, and choosing 0 writes null back. For example, a
            // stored 7 reads as 7, while selecting the placeholder sets GraphClient to null.
            get
            {
                if (CardBinRange.GraphClient != null)
                {
                    return CardBinRange.GraphClient;
                }

                return Decimal.Zero;
            }
            set
            {
                CardBinRange.GraphClient = value == Decimal.Zero ? (Decimal?)null : value;

                RaisePropertyChanged(() => BinaryClientCategory);
            }
        }

        private IDictionary<Decimal, String> binaryCardCategories;
        public IDictionary<Decimal, String> BinaryCardCategories
        {
            get
            {
                if (binaryCardCategories == null)
                {
                    // Same construction as BinaryClientCategories over the card metadata type,
                    // with the same duplicate-key rule.
                    var type = QUARATOR.TypeManager.RTypePull.GetMetadataType(RObjectStandardTypes.GRAPH_CARD);

                    var binaryDomains = ((QUARATOR.Business.TypeManager.IMetadataType)type).AllAttributes.Where(p => p.IsBinary).OrderBy(o => o.Name).ToList();

                    binaryCardCategories = new Dictionary<decimal, string>();

                    var pair = new KeyValuePair<Decimal, String>(decimal.Zero, "<Не задана>");

                    binaryCardCategories.Add(pair);

                    foreach (var domain in binaryDomains)
                    {
                        pair = new KeyValuePair<Decimal, String>(domain.DopInfoRealization.CategoryID, domain.Name);

                        binaryCardCategories.Add(pair);
                    }
                }

                return binaryCardCategories;
            }
        }

        public Decimal? BinaryCardCategory
        {
            // Same zero-for-null mapping as BinaryClientCategory, applied to GraphCard.
            get
            {
                if (CardBinRange.GraphCard != null)
                {
                    return CardBinRange.GraphCard;
                }

                return Decimal.Zero;
            }
            set
            {
                CardBinRange.GraphCard = value == Decimal.Zero ? (Decimal?)null : value;

                RaisePropertyChanged(() => BinaryCardCategory);
            }
        }

        public Boolean IsPreparedCardRange
        {
            get
            {
                return CardBinRange.IsPreparedCardRange;
            }
            set
            {
                CardBinRange.IsPreparedCardRange = value;
                RaisePropertyChanged(() => IsPreparedCardRange);

                // Turning the prepared flag off also removes PreINJ from the special work
                // conditions. The bit is tested first because XOR toggles: on a value without
                // PreINJ it would add the bit instead of removing it.
                if (!CardBinRange.IsPreparedCardRange && (CardBinRange.SpecialCardWorkConditions & RSpecialCardWorkConditionsFlags.PreINJ) == RSpecialCardWorkConditionsFlags.PreINJ)
                {
                    CardBinRange.SpecialCardWorkConditions = CardBinRange.SpecialCardWorkConditions ^ RSpecialCardWorkConditionsFlags.PreINJ;
                }
            }
        }

        public EmbossingNameAlgorithmCollection NameAlgorithms
        {
            get
            {
                return CardBinRange.EmbossinNameAlgorithm.NameAlgorithms;
            }
        }

        /// <summary>
        /// Saves the range and, when asked, rebuilds its card hashes, returning true once a commit
        /// succeeds. A first-pass failure is passed to ShowErrors, and only if that returns true is
        /// the save run a second time. Errors from that second pass are not caught here and
        /// propagate to OnOkCommand.
        /// </summary>
        private Boolean SaveCardRange(Boolean remakeCardsHash)
        {
            var isSaveError = false;

            var result = false;

            try
            {
                // The provider comes from the pool and is disposed by the using block. The lock
                // excludes other code that locks the same provider object while the transaction
                // runs.
                using (IRSaveProvider saveProvider = REnvironment.Current.SaveProviderPool.GetProvider())
                {
                    lock (saveProvider)
                    {
                        try
                        {
                            saveProvider.BeginTransaction(ScriptState);
                            {
                                // The range's collection is replaced by the screen list on every
                                // save. The foreach casts each element to RPaymentSystem and
                                // throws InvalidCastException for any other type.
                                CardBinRange.PaymentSystems.Clear();
                                foreach (RPaymentSystem ps in PaymentSystems)
                                {
                                    CardBinRange.PaymentSystems.Add(ps);
                                }

                                CardBinRange.Save(saveProvider);

                                if (remakeCardsHash)
                                {
                                    // Running the rebuild inside the same transaction ties it to
                                    // the save, so both commit together or both roll back.
                                    CardBinRange.RemakeCardsHash(saveProvider);
                                }

                                saveProvider.Commit();

                                result = true;
                            }
                        }
                        catch (RGeneralException ge)
                        {
                            // Rolls back only while a transaction is still open, then rethrows the
                            // error list as a new RGeneralException for the outer catch.
                            if (saveProvider.IsTransactionActive) { saveProvider.Rollback(); }

                            throw new RGeneralException(ge.ErrorCollection);
                        }
                        catch (Exception e)
                        {
                            if (saveProvider.IsTransactionActive) { saveProvider.Rollback(); }

                            // Any other exception becomes an RGeneralException carrying its full
                            // text, so the outer handler deals with a single exception type.
                            throw new RGeneralException(e.ToString());
                        }
                    }
                }
            }
            catch (RGeneralException ge)
            {
                // ShowErrors decides whether the second pass runs. If it returns false, result
                // stays false and so does the return value.
                isSaveError = ShowErrors(ge.ErrorCollection);
            }

            // The second pass does not rebuild PaymentSystems, because the first pass already
            // copied the screen list into the range.
            if (isSaveError)
            {
                using (var saveProvider = REnvironment.Current.SaveProviderPool.GetProvider())
                {
                    lock (saveProvider)
                    {
                        try
                        {
                            saveProvider.BeginTransaction(ScriptState);
                            {
                                CardBinRange.Save(saveProvider);

                                if (remakeCardsHash)
                                {
                                    CardBinRange.RemakeCardsHash(saveProvider);
                                }

                                saveProvider.Commit();

                                result = true;
                            }
                        }
                        catch (RGeneralException ge)
                        {
                            // The second pass completes only when the error list holds nothing but
                            // warnings; any real error rolls back and propagates out of
                            // SaveCardRange.
                            if (!ge.ErrorCollection.ContainsOnlyWarnings)
                            {
                                if (saveProvider.IsTransactionActive) { saveProvider.Rollback(); }

                                throw new RGeneralException(ge.ErrorCollection);
                            }
                            else
                            {
                                // The assignment after Commit in the try block was skipped, so
                                // result is set here. The caller therefore treats the save as
                                // successful.
                                saveProvider.Commit();

                                result = true;
                            }
                        }
                        catch (Exception e)
                        {
                            if (saveProvider.IsTransactionActive) { saveProvider.Rollback(); }

                            throw new RGeneralException(e.ToString());
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Deletes the range in its own transaction, with the same rollback-and-rewrap handling as
        /// SaveCardRange. It returns nothing, so any failure reaches OnOkCommand as an
        /// RGeneralException.
        /// </summary>
        private void DeleteCardRange()
        {
            using (var saveProvider = REnvironment.Current.SaveProviderPool.GetProvider())
            {
                lock (saveProvider)
                {
                    try
                    {
                        saveProvider.BeginTransaction(ScriptState);
                        {
                            CardBinRange.Delete(saveProvider);
                            saveProvider.Commit();
                        }
                    }
                    catch (RGeneralException ge)
                    {
                        if (saveProvider.IsTransactionActive) { saveProvider.Rollback(); }

                        throw new RGeneralException(ge.ErrorCollection);
                    }
                    catch (Exception e)
                    {
                        if (saveProvider.IsTransactionActive) { saveProvider.Rollback(); }

                        throw new RGeneralException(e.ToString());
                    }
                }
            }
        }

        protected override void OnInitialize()
        {
            base.OnInitialize();

            try
            {
                // A new range starts with ID zero, an embossing length of 26 and a PAN length of
                // 16.
                if (EditMode == ViewModelEditMode.Add) { CardBinRange = new RCardRange(Decimal.Zero, true); CardBinRange.LenEmboss = 26; CardBinRange.PANLength = 16; }
                else
                {
                    // Every other mode needs exactly one operation document naming the range. Zero
                    // or several raise OPERDOC004 with the operation ID, so the loop below runs
                    // once.
                    if (ScriptState.OperationDocuments.Count != 1) { throw new RGeneralException("OPERDOC004", ScriptState.OPID.ToString()); }
                    
                    for (Int32 i = 0; i < ScriptState.OperationDocuments.Count; i++)
                    {
                        decimal id = ScriptState.OperationDocuments[i].PrimaryObjectID;
                        CardBinRange = QUARATOR.BusinessFactory.RBusinessObjectFactory.Current.GetObject(id, typeof(RCardRange)) as RCardRange;
                        CardBinRange.Load();

                        // Usage is computed once at load and held in IsUsed for the view.
                        IsUsed = CardBinRange.IsUsedOnGroups() || CardBinRange.IsUsedOnCards();
                    }
                }

                // Each flag starts on when the range already stores the value. These setters call
                // CheckCardRange, which reads CardBinRange, so they must follow its assignment.
                IsDropAutCashElectDay = CardBinRange.DropAutCashElectDay != null;
                IsDropAutRetElectDay = CardBinRange.DropAutRetElectDay != null;
                IsDropAutCashHandDay = CardBinRange.DropAutCashHandDay != null;
                IsDropAutRetHandDay = CardBinRange.DropAutRetHandDay != null;
                IsDayOffLineWait = CardBinRange.DayOffLineWait != null;

                SelectedEmbossingNameAlgorithm = CardBinRange.EmbossinNameAlgorithm.NameAlgorithms.Count > 0 ? CardBinRange.EmbossinNameAlgorithm.NameAlgorithms[0] : null;

                // Snapshot that OnOkCommand compares against to detect a changed hash template.
                cardHashTemplateOnLoad = CardBinRange.CardHashTemplate;

                CheckCardRange();
            }
            catch (RGeneralException ge)
            {
                // A load failure is shown, copied into the script state's errors, and the activity
                // is then terminated.
                ShowErrors(ge.ErrorCollection);
                ScriptState.ErrorCollection.AddRange(ge.ErrorCollection);
                Activity.Terminate();
            }
        }

        protected override void OnValidate()
        {
            // The range's own Validate results are added before the base validation runs.
            ErrorCollection.AddRange(CardBinRange.Validate());

            base.OnValidate();
        }

        /// <summary>
        /// Runs both template tests even when the first fails, so both messages are collected into
        /// one list, and throws only afterwards. OnOkCommand calls this before saving, so a bad
        /// template stops the save before any transaction opens.
        /// </summary>
        private void ValidateOnSave()
        {
            RErrorCollection errors = new RErrorCollection();

            try
            {
                CardBinRange.TestCardHashTemplate();
            }
            catch (RGeneralException ge)
            {
                errors.Add(new RError("TEXT", "Ошибка в шаблоне формирования хеш-кода номера карты: " + ge.ErrorCollection.ToString()));
            }

            try
            {
                CardBinRange.TestVirtualCardHashTemplate();
            }
            catch (RGeneralException ge)
            {
                errors.Add(new RError("TEXT", "Ошибка в шаблоне формирования номера виртуальной карты: " + ge.ErrorCollection.ToString()));
            }

            if (errors.Count > 0)
            {
                throw new RGeneralException(errors);
            }
        }

        protected override void OnOkCommand()
        {
            Boolean okCancel = true;

            Boolean remakeCardsHash = false;

            // Add and Edit ask whether to save and Delete asks whether to delete. View asks
            // nothing and goes on to the base OK handler with okCancel still true.
            if (EditMode == ViewModelEditMode.Add || EditMode == ViewModelEditMode.Edit)
            {
                if (MessageBox.Show("Сохранить параметры диапазона?", "Внимание", MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes) { okCancel = false; }
            }
            else
            {
                if (EditMode == ViewModelEditMode.Delete)
                {
                    if (MessageBox.Show("Удалить диапазон?", "Внимание", MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes) { okCancel = false; }
                }
            }

            if (okCancel)
            {
                try
                {
                    if (EditMode == ViewModelEditMode.Add || EditMode == ViewModelEditMode.Edit)
                    {
                        ValidateOnSave();

                        // String.Equals treats two nulls as equal, so only a real template change
                        // triggers the question. Answering No saves the new template without
                        // recomputing hashes for existing cards.
                        if (EditMode == ViewModelEditMode.Edit && !String.Equals(cardHashTemplateOnLoad, CardBinRange.CardHashTemplate))
                        {
                            if (MessageBox.Show("Для диапазона изменился алгоритм формирования хеш-кода,\n пересчитать хеш-код для существующих карт диапазона?", "Внимание", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                            {
                                remakeCardsHash = true;
                            }                            
                        }                        

                        // A false result from SaveCardRange, meaning the first pass failed and no
                        // second pass ran, leaves okCancel false, so base.OnOkCommand is skipped.
                        okCancel = SaveCardRange(remakeCardsHash);
                    }
                    else
                    {
                        if (EditMode == ViewModelEditMode.Delete)
                        {
                            DeleteCardRange();
                        }
                    }
                }
                catch (RGeneralException ge)
                {
                    // Errors from the template check, a failed second save pass or the delete end
                    // up here and also skip the base OK handler.
                    okCancel = false;
                    ShowErrors(ge.ErrorCollection);
                }
            }

            if (okCancel)
            {
                base.OnOkCommand();
            }
        }

        protected override void OnCloseCommand()
        {
            // Errors gathered earlier are discarded. Every mode except View then records
            // USER_CANCEL in the script state before the base close runs.
            ScriptState.ErrorCollection.Clear();

            if (EditMode != ViewModelEditMode.View)
            {
                ScriptState.AddError("USER_CANCEL", "");
            }

            base.OnCloseCommand();
        }

        private void CheckCardRange()
        {
            // All errors are cleared and rebuilt on every call, so no sequence of setter calls
            // leaves a stale message. Error keys match the names of the properties they concern.
            ClearErrors();

            if (IsDropAutCashElectDay && DropAutCashElectDay == null)
            {
                AddError("DropAutCashElectDay", "Не задано количество дней для электронных операций выдачи наличных");
            }

            if (IsDropAutRetElectDay && DropAutRetElectDay == null)
            {
                AddError("DropAutRetElectDay", "Не задано количество дней для операций оплаты через электронные терминалы");
            }

            if (IsDropAutCashHandDay && DropAutCashHandDay == null)
            {
                AddError("DropAutCashHandDay", "Не задано количество дней для ручных операций выдачи наличных");
            }

            if (IsDropAutRetHandDay && DropAutRetHandDay == null)
            {
                AddError("DropAutRetHandDay", "Не задано количество дней для наличных, ручных операций");
            }

            if (IsDayOffLineWait && DayOffLineWait == null)
            {
                AddError("DayOffLineWait", "Не задано количество дней оффлайновых операций по дебетно-кошельковому приложению");
            }

            // At least one embossing name algorithm is required; the add and delete commands rerun
            // this check so the message follows the list.
            if (CardBinRange.EmbossinNameAlgorithm.NameAlgorithms.Count == 0)
            {
                AddError("NameAlgorithms", "Не задан алгоритм формирования эмбоссируемого имени");
            }
        }

        private void AddEmbossingAlgorithm()
        {
            var nameAlg = new EmbossingNameAlgorithm();

            CardBinRange.EmbossinNameAlgorithm.NameAlgorithms.Add(nameAlg);

            // Selects the new algorithm, and rerunning the check clears the missing-algorithm
            // error.
            SelectedEmbossingNameAlgorithm = nameAlg;

            CheckCardRange();
        }

        private void DeleteEmbossingAlgorithm()
        {
            // Does nothing when no algorithm is selected. After removal the selection is cleared,
            // and removing the last algorithm brings the missing-algorithm error back.
            if (SelectedEmbossingNameAlgorithm != null)
            {
                CardBinRange.EmbossinNameAlgorithm.NameAlgorithms.Remove(SelectedEmbossingNameAlgorithm);

                SelectedEmbossingNameAlgorithm = null;

                CheckCardRange();
            }
        }

        /// <summary>
        /// Assigned in OnInitialize and read only by OnOkCommand.
        /// </summary>
        private String cardHashTemplateOnLoad;

        public ICommand AddEmbossingAlgorithmCommand
        {
            get
            {
                // Each read returns a new RDelegateCommand instance wrapping the same method;
                // DeleteEmbossingAlgorithmCommand behaves the same way.
                return new RDelegateCommand(() => AddEmbossingAlgorithm());
            }
        }

        public ICommand DeleteEmbossingAlgorithmCommand
        {
            get
            {
                return new RDelegateCommand(() => DeleteEmbossingAlgorithm());
            }
        }
    }
}
