/*
 * Backs a filter form for a suspicious-operations report. It collects a sum, a date range,
 * keywords and several flags, then writes them as named parameters either into the main report
 * collection (OK) or into a separate count query (GetCountCommand). Keywords come from a global
 * collection or from the current user's own vocabulary attribute, chosen by DoUseGlobalVocabulary.
 * Edits to the local vocabulary are tracked through a CollectionChanged handler. On close, an
 * edited local vocabulary is raised through LocalVocabularyChanged so a subscriber can save it.
 * Several properties load lazily from SqlCollection on their first read.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Input;
using QUARATOR.Business.BankTopology;
using QUARATOR.Business.Core.AdditionalInfo;
using QUARATOR.Business.Core.DynamicActivity;
using QUARATOR.Business.TypeManager;
using QUARATOR.Business.TypeManager.Report;
using QUARATOR.Collection;
using QUARATOR.Collection.Builder;
using QUARATOR.Common;
using QUARATOR.Controls.Xaml;
using QUARATOR.Core;
using QUARATOR.CoreActivities.DataGrid;
using QUARATOR.FinancialMonitoring.DALDAVEL.Applications.Activities;
using QUARATOR.View.Core;

namespace QUARATOR.FinancialMonitoring.DALDAVEL.Applications.ViewModels {
    public class LegalSuspectOperationsSearchFilterViewModel : ParameterViewModelBase {
        /// <summary>
        /// Stays true until AvailableSumCollection has filled itself from SqlCollection, so the
        /// sums are loaded once.
        /// </summary>
        private bool m_bFirstLoad_AvailableSum = true;
        public ObservableCollection<decimal> m_AvailableSumCollection = new ObservableCollection<decimal>();
        /// <summary>
        /// Set back to true by DoUseGlobalVocabulary so the next read of KeywordsVocabulary reloads
        /// the list from the newly chosen source.
        /// </summary>
        private bool m_bFirstLoad_Keywords = true;
        /// <summary>
        /// Rebuilds the list only while the reload flag is set, and otherwise returns the same
        /// instance. The bound view keeps one collection, and its contents are swapped in place.
        /// </summary>
        public ObservableCollection<string> KeywordsVocabulary {
            get {
                if(m_bFirstLoad_Keywords) {
                    m_KeywordsVocabulary.Clear();
                    if(DoUseGlobalVocabulary) {
                        // The handler is detached before the global words are added, so filling
                        // the list is not counted as a user edit of the local vocabulary.
                        if(m_bVocabularyHandlerSubscribed) {
                            m_KeywordsVocabulary.CollectionChanged -= m_KeywordsVocabulary_CollectionChanged;
                            m_bVocabularyHandlerSubscribed = false;
                        }
                        m_KeywordsVocabulary.AddRange((from item in RUserCollectionPull.GetUserCollection(RUserCollectionTypes.SuspiciousOperationsGlobalVocabularyType) select item.StringID)
                                    .OrderBy(item => item));
                    }
                    else {
                        IUser user = REnvironment.Current.User;
                        // The local list is built from the string form of each value in the user's
                        // vocabulary list attribute.
                        IAttributeListValue keyWordVocabulary = user[AttributeSystemName.Vocabulary_of_the_keywords_for_the_search_of_suspicious_operations] as IAttributeListValue;
                        m_KeywordsVocabulary.AddRange(keyWordVocabulary.AttributeValues
                            .Select(item => item.Value.ToString()));
                        // The handler is attached only after loading, so only later additions or
                        // removals set m_bKeywordsChanged. The flag prevents attaching it twice
                        // across reloads.
                        if(!m_bVocabularyHandlerSubscribed) {
                            m_KeywordsVocabulary.CollectionChanged += m_KeywordsVocabulary_CollectionChanged;
                            m_bVocabularyHandlerSubscribed = true;
                        }
                    }
                    m_bFirstLoad_Keywords = false;
                }
                return m_KeywordsVocabulary;
            }
        }

        /// <summary>
        /// A separate count report and result set, so counting rows does not refill or change the
        /// main grid collection.
        /// </summary>
        private CydaLixReport m_countReport;
        private CYDALIXCollection m_countReportResultset;
        /// <summary>
        /// Set by the CollectionChanged handler and read on close to decide whether
        /// LocalVocabularyChanged is raised.
        /// </summary>
        private bool m_bKeywordsChanged = false;

        [Obsolete("Нестыковочка со ScriptState: ParameterViewModelBase поддерживает его установку через передачу в Activity, а FilterActivity - его не поддерживает")]
        private LegalSuspectOperationsSearchReportActivity m_PhaseActivity;

        private IMessageBoxService messageBox;

        public event EventHandler<LocalVocabularyChangedEventArgs> LocalVocabularyChanged;

        /// <summary>
        /// Loads the count report by name and builds its own collection from that report's SQL
        /// text. The count query then has its own parameters and rows.
        /// </summary>
        public LegalSuspectOperationsSearchFilterViewModel(LegalSuspectOperationsSearchReportActivity parentGridActivity) {
            m_PhaseActivity = parentGridActivity;
            m_KeywordsVocabulary = new ObservableCollection<string>();

            m_countReport = CydaLixReport.GetReport("stkh065count");
            m_countReportResultset = new CYDALIXCollection(m_countReport.SqlExpression);
        }

        /// <summary>
        /// Resolved from the service locator on first use and cached for later calls.
        /// </summary>
        protected IMessageBoxService MessageBox {
            get {
                if(messageBox == null) {
                    messageBox = Unity.Core.ServiceLocator.Instance.Resolve<IMessageBoxService>();
                }
                return messageBox;
            }
        }

        public bool IsEnabled {
            get {
                return IsCanEditObject;
            }
        }

        public bool IsReadOnly {
            get {
                return !IsCanEditObject;
            }
        }

        public DateTime? m_DateFrom = null;
        /// <summary>
        /// While the field is null, each read falls back to the first value of the collection's
        /// "Дата_from" parameter, if there is one. Setting null therefore makes the next read
        /// return the collection's value again.
        /// </summary>
        public DateTime? DateFrom {
            get {
                if(SqlCollection != null && m_DateFrom == null && SqlCollection.Parameters[@"Дата_from"].Values.Count > 0) {
                    m_DateFrom = SqlCollection.Parameters[@"Дата_from"].Values[0] as DateTime?;
                }
                return m_DateFrom;
            }
            set {
                m_DateFrom = value;
                RaisePropertyChanged(() => DateFrom);
            }
        }

        public DateTime? m_DateTo = null;
        /// <summary>
        /// Reads back its value from the "Дата_to" parameter in the same way as DateFrom.
        /// </summary>
        public DateTime? DateTo {
            get {
                if(SqlCollection != null && m_DateTo == null && SqlCollection.Parameters[@"Дата_to"].Values.Count > 0) {
                    m_DateTo = SqlCollection.Parameters[@"Дата_to"].Values[0] as DateTime?;
                }
                return m_DateTo;
            }
            set {
                m_DateTo = value;
                RaisePropertyChanged(() => DateTo);
            }
        }

        /// <summary>
        /// Filled once from the possible values of the "СуммаОперации" parameter. If SqlCollection
        /// is still null, an empty list is returned and the load is tried again on the next read.
        /// </summary>
        public ObservableCollection<decimal> AvailableSumCollection {
            get {
                if(SqlCollection != null) {
                    if(m_bFirstLoad_AvailableSum) {
                        // Each possible value is expected to be a row wrapper, and its first
                        // column is converted to decimal.
                        foreach(INamedValue totalItem in SqlCollection.Parameters[@"СуммаОперации"].PossibleValues) {
                            CYDALIXDataRowWrapper tItem = (CYDALIXDataRowWrapper)totalItem;
                            m_AvailableSumCollection.Add(Convert.ToDecimal(tItem[0]));
                        }
                        m_bFirstLoad_AvailableSum = false;
                    }
                }
                return m_AvailableSumCollection;
            }
        }

        private decimal m_nSelectedSum = 0;
        public decimal SelectedSum {
            get {
                return m_nSelectedSum;
            }
            set {
                m_nSelectedSum = value;
                RaisePropertyChanged(() => SelectedSum);
            }
        }

        private ObservableCollection<string> m_SelectedKeywords = new ObservableCollection<string>();
        public ObservableCollection<string> SelectedKeywords {
            get {
                return m_SelectedKeywords;
            }
        }

        private bool m_bDoUseGlobalVocabulary = false;
        /// <summary>
        /// A real change clears the selected keywords, since they belong to the old list. It raises
        /// KeywordsVocabulary so the view reads the property again and triggers the reload.
        /// </summary>
        public bool DoUseGlobalVocabulary {
            get {
                return m_bDoUseGlobalVocabulary;
            }
            set {
                if(m_bDoUseGlobalVocabulary != value) {
                    m_bDoUseGlobalVocabulary = value;
                    m_bFirstLoad_Keywords = true;
                    SelectedKeywords.Clear();
                    RaisePropertyChanged(() => DoUseGlobalVocabulary);
                    RaisePropertyChanged(() => KeywordsVocabulary);
                }
            }
        }

        private bool m_bDoSearchInPaymentDestination = false;
        public bool DoSearchInPaymentAssignment {
            get {
                return m_bDoSearchInPaymentDestination;
            }
            set {
                m_bDoSearchInPaymentDestination = value;
                RaisePropertyChanged(() => DoSearchInPaymentAssignment);
            }
        }

        private bool m_bDoSearchPayerReceiver = false;
        public bool DoSearchInPayerReceiver {
            get {
                return m_bDoSearchPayerReceiver;
            }
            set {
                m_bDoSearchPayerReceiver = value;
                RaisePropertyChanged(() => DoSearchInPayerReceiver);
            }
        }

        private bool m_bDoSearchFirstOperation = false;
        public bool DoSearchFirstOperation {
            get {
                return m_bDoSearchFirstOperation;
            }
            set {
                m_bDoSearchFirstOperation = value;
                RaisePropertyChanged(() => DoSearchFirstOperation);
            }
        }

        private bool m_bDoSearchLegalThreeMonthsOperations = false;
        public bool DoSearchThreeMonthsAgedLegalOperations {
            get {
                return m_bDoSearchLegalThreeMonthsOperations;
            }
            set {
                m_bDoSearchLegalThreeMonthsOperations = value;
                RaisePropertyChanged(() => DoSearchThreeMonthsAgedLegalOperations);
            }
        }

        private bool m_bVocabularyHandlerSubscribed;
        private ObservableCollection<string> m_KeywordsVocabulary;

        /// <summary>
        /// Returns the "cnt" column of the first row of the count result set. Before any count has
        /// run, or when the query returns no rows, it returns "0".
        /// </summary>
        public string RowCount {
            get {
                if(m_countReportResultset.Count != 0) {
                    return m_countReportResultset[0]["cnt"].ToString();
                }
                else {
                    return "0";
                }
            }
        }

        protected override void OnOkCommand() {
            SetReportParameters(false);
            base.OnOkCommand();
        }

        protected override void OnCloseCommand() {
            // The event fires only in local mode, after the list was edited and when there is a
            // subscriber. It passes the live vocabulary collection.
            if(m_bKeywordsChanged && !DoUseGlobalVocabulary && LocalVocabularyChanged != null) {
                LocalVocabularyChangedEventArgs e = new LocalVocabularyChangedEventArgs(KeywordsVocabulary);
                LocalVocabularyChanged(this, e);
            }
            base.OnCloseCommand();
        }

        private ICommand m_GetCountCommand;
        public ICommand GetCountCommand {
            get {
                if(m_GetCountCommand == null) {
                    m_GetCountCommand = new RDelegateCommand(() => GetCountCommandExecute(), () => GetCountCommandCanExecute());
                }
                return m_GetCountCommand;
            }
        }

        /// <summary>
        /// Parameters are written to the count result set before Fill, and RowCount is then raised
        /// so the view shows the new count.
        /// </summary>
        private void GetCountCommandExecute() {
            SetReportParameters(true);
            m_countReportResultset.Fill();
            RaisePropertyChanged(() => RowCount);
        }

        /// <summary>
        /// The count command is always enabled.
        /// </summary>
        private bool GetCountCommandCanExecute() {
            return true;
        }

        /// <summary>
        /// Edits are counted only in local mode, since the global list is not saved from here.
        /// </summary>
        void m_KeywordsVocabulary_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e) {
            if(!DoUseGlobalVocabulary) {
                m_bKeywordsChanged = true;
            }
        }

        /// <summary>
        /// Builds one argument list from the current filter state. bForCount picks which collection
        /// receives it.
        /// </summary>
        private void SetReportParameters(bool bForCount) {
            List<INamedValue> arguments = new List<INamedValue>();

            // The sum is always sent, even at its default of 0. The dates are sent only when set.
            arguments.Add(new NamedValue(SelectedSum, "СуммаОперации"));
            if(DateFrom.HasValue) {
                arguments.Add(new NamedValue(DateFrom.Value, "Дата_from"));
            }
            if(DateTo.HasValue) {
                arguments.Add(new NamedValue(DateTo.Value, "Дата_to"));
            }
            // The two search-location flags are sent only when keywords are selected. Aggregate
            // needs at least one item, and this check ensures it.
            if(SelectedKeywords.Count > 0) {
                if(DoSearchInPaymentAssignment == true) {
                    arguments.Add(new NamedValue(1, "ИскатьВНазначении"));
                }
                if(DoSearchInPayerReceiver == true) {
                    arguments.Add(new NamedValue(1, "ИскатьВПлательщикеПолучателе"));
                }
                // Each keyword is quoted with single quotes, and inner quotes are doubled. For
                // example, a and O'k become 'a','O''k'. A null item becomes ''.
                string keyWordsForSearch = SelectedKeywords
                        .Select(item => string.Format("'{0}'", (item ?? string.Empty).Replace("'", "''")))
                        .Aggregate((first, second) => string.Format("{0},{1}", first, second));
                arguments.Add(new NamedValue(keyWordsForSearch, "КлючевыеСловаПоиска"));
            }
            if(DoSearchFirstOperation == true) {
                arguments.Add(new NamedValue(1, "ПерваяОперация"));
            }
            if(DoSearchThreeMonthsAgedLegalOperations == true) {
                arguments.Add(new NamedValue(1, "ЮрлицоНеСтарше3хМесяцев"));
            }

            // true is passed only by GetCountCommandExecute, and false by OnOkCommand.
            if(bForCount) {
                m_countReportResultset.AddParamValues(arguments);
            }
            else {
                SqlCollection.AddParamValues(arguments);
            }
        }
    }
}
