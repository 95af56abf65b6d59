/*
 * Drives a form for manually matching payment orders with registries inside clips, and for passing
 * finished clips on to bank operations. Three lazily built report contexts load unmatched
 * registries, unmatched payment orders and ready clips. Their selection handlers fill the
 * Selected* lists, sums and description strings that CanAction reads to enable each string-keyed
 * action of ActionCommand, which Action then dispatches. Clips being edited live in
 * HandClipCollection, shown through the HandFilter view, and each clip added or changed is saved
 * and rechecked through the TestClip report, whose rows become the clip's errors. OnOkCommand
 * saves all clips in one transaction and starts a history operation, while OnEvent applies clip
 * change events to both the hand collection and the ready-clip report. Report names and parameter
 * strings are read when a context is first built, so they must be set before then.
 */
using System;
using System.Linq;
using System.Text;
using System.Collections;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using QUARATOR.Core;
using QUARATOR.Common;
using QUARATOR.Business;
using QUARATOR.Collection;
using QUARATOR.Business.Document;
using QUARATOR.Collection.Display;
using QUARATOR.Business.TypeManager;
using QUARATOR.Business.TypeManager.Report;
using QUARATOR.Business.BankOperation;
using QUARATOR.Activity.Core;
using QUARATOR.Business.Payment;
using QUARATOR.TypeManager;
using QUARATOR.QueryEditor.UI.Tree;
using QUARATOR.BankProduct;
using QUARATOR.Money;
using QUARATOR.Financial;
using QUARATOR.ViewModel.Core;
using QUARATOR.InterBank;
using QUARATOR.Core.Event;
using QUARATOR.Business.Import;
using QUARATOR.Business.Legal;
using QUARATOR.Legal;
using QUARATOR.Payment;
using QUARATOR.Client.DALDAVEL;
using QUARATOR.BankOperation;
using QUARATOR.Dictionaries;
using QUARATOR.ReportGeneration;
using QUARATOR.Reestr;
using QUARATOR.Payment.DALDAVEL;
using QUARATOR.Client;
using QUARATOR.TypeManager.Selectors.Controls;
using QUARATOR.ViewModel.DALDAVEL;
using QUARATOR.BankTopology;
using QUARATOR.Cashier;
using QUARATOR.XamlControls;
using QUARATOR.BankProduct.Accounting;
using QUARATOR.BankProduct.Accounting.BOperationMetadata;
using QUARATOR.EmpCreditCardPlugIn;

namespace QUARATOR.Documents.DALDAVEL.MappingPlatPorAndReestr
{
    /// <summary>
    /// Editable phase view model that keeps the edited clips, the current selections of the three
    /// report grids and the running sums in instance state shared by the command handlers and the
    /// event handler.
    /// </summary>
    public class RMappingPlatPorAndReestrModel
        : RBaseEditablePhaseViewModel
    {
        /// <summary>
        /// Report collection behind IsMyClip; stays null until IsMyClipReportName is set and the
        /// report loads.
        /// </summary>
        private CYDALIXCollection _isMyClipCollection;
        private CYDALIXCollection IsMyClipCollection
        {
            // Built on first read only when a report name is present. A failing load is logged and
            // leaves the field null, so the next read tries again. The parameter string is parsed
            // once here, so later changes to IsMyClipReportParameters do not reach an already
            // built collection.
            get
            {
                if (_isMyClipCollection == null && !String.IsNullOrWhiteSpace(IsMyClipReportName))
                {
                    try
                    {
                        CydaLixReport report = CydaLixReport.GetReport(IsMyClipReportName);
                        _isMyClipCollection = new CYDALIXCollection(report);
                        _isMyClipCollection.ParseParametersString(IsMyClipReportParameters, false);
                    }
                    catch (Exception ex)
                    {
                        REnvironment.Current.Protocol.PutExceptionMessage(new Exception("Попытка загрузить отчет проверки принадлежности папки ", ex));

                    }
                }
                return _isMyClipCollection;
            }
        }
        internal string IsMyClipReportName { get; set; }
        internal string IsMyClipReportParameters { get; set; }

        /// <summary>
        /// Decides whether an event's clip concerns this form by running the IsMyClip report for
        /// one clip ID and reading the first cell of the first row. The default of 1 means that
        /// with no report configured, an empty result or any query or conversion error, the clip
        /// counts as this form's. For example, a first cell of 0 gives false and 3 gives true.
        /// </summary>
        protected bool IsMyClip(decimal clipID)
        {
            int result = 1;
            if (IsMyClipCollection != null)
            {
                try
                {
                    // The same collection is reused for every call, so the clipID parameter is
                    // overwritten before each fill.
                    IsMyClipCollection.Parameters["clipID"].Value = clipID;
                    IsMyClipCollection.Fill(true, true);
                    result = Convert.ToInt16(IsMyClipCollection[0][0]);
                }
                catch (Exception ex)
                {
                    REnvironment.Current.Protocol.PutExceptionMessage(new Exception("Попытка выполнить отчет проверки принадлежности папки ", ex));

                }
            }
            return result > 0;
        }
        
        /// <summary>
        /// Operating date as text, formatted dd.MM.yyyy in the constructor.
        /// </summary>
        public string Date { get; set; }
        
        /// <summary>
        /// Default report names and parameter strings; the name fields can be replaced through
        /// their properties, but only before the matching lazy context or collection is first
        /// built.
        /// </summary>
        string _reestrFilterReportParametrsString = "";
        string _reestrReport = "NotComparatedReestrs";
        string _findClipReportName = "FindClipReport";
        string _findClipParametrsString = "";

        string _platPorReportName = "NotComparatedPlatPor";

        string _testClipName = "TestClip";

        /// <summary>
        /// Clip ID mapped to the moment OnEvent replaced that clip after an event from another
        /// workstation; further events for the same ID within one minute are skipped, and an older
        /// entry is dropped on the next event for that ID.
        /// </summary>
        Dictionary<decimal, DateTime> dict = new Dictionary<decimal, DateTime>();

        private bool _findPPByFilterExec = false;
        /// <summary>
        /// This flag and FindPPByReestrExec are kept as opposites: setting either one writes the
        /// negation into the other and raises change notifications for both. Both start false until
        /// one of the payment order searches runs.
        /// </summary>
        public bool FindPPByFilterExec
        {
            get
            {
                return _findPPByFilterExec;
            }
            protected set
            {
                _findPPByFilterExec = value;
                _findPPByReestrExec = !_findPPByFilterExec;
                RaisePropertyChanged(() => FindPPByReestrExec);
                RaisePropertyChanged(() => FindPPByFilterExec);
            }
        }
        private bool _findPPByReestrExec = false;
       
        public bool FindPPByReestrExec
        {
            get
            {
                return _findPPByReestrExec;
            }
            // Mirrors the FindPPByFilterExec setter, so the last search that ran decides which
            // flag is true.
            protected set
            {
                _findPPByReestrExec = value;
                _findPPByFilterExec = !_findPPByReestrExec;
                RaisePropertyChanged(() => FindPPByReestrExec);
                RaisePropertyChanged(() => FindPPByFilterExec);
            }
        }
        /// <summary>
        /// Raises a notification only when the text changes. NotMappedReestrReportContext takes
        /// this value once when it is created, while FindReestrs parses the backing field again on
        /// every run.
        /// </summary>
        public string ReestrFilterReportParametrsString
        {
            get
            {
                return _reestrFilterReportParametrsString;
            }
            set
            {
                if (_reestrFilterReportParametrsString != value)
                {
                    _reestrFilterReportParametrsString = value;
                    RaisePropertyChanged(() => ReestrFilterReportParametrsString);
                }
            }
        }

        /// <summary>
        /// Comma-separated N12REID values of the selected registry rows that carry a sum, built by
        /// the registry selection handler and used by FindPlatPorByReestrs and to enable that
        /// action.
        /// </summary>
        public string SelectedNotMappedReestrIDList { get; set; }

        public string ReestrReportName 
        {
            get 
            {
                return _reestrReport;
            }
            set
            {
                _reestrReport = value;
            }
        }
        private RReportContext _notMappedReestrReportContext;
        /// <summary>
        /// Created on first read when ReestrReportName is not blank, using the registry filter
        /// string current at that moment; its selection event drives the registry sums.
        /// </summary>
        public RReportContext NotMappedReestrReportContext
        {
            get
            {
                if (_notMappedReestrReportContext == null && !String.IsNullOrWhiteSpace(ReestrReportName))
                {
                    _notMappedReestrReportContext = new RReportContext(ReestrReportName, ReestrFilterReportParametrsString);
                    _notMappedReestrReportContext.SelectedChanged += new SelectionChangedEventHandler(_notMappedReestrReportContext_SelectedChanged);
                }
                return _notMappedReestrReportContext;
            }
        }
        /// <summary>
        /// Recomputes the registry selection summary. Rows without N12SUM are skipped for the ID
        /// list, sum, currency, date and number, but the count in the text is the whole selection.
        /// For rows (ID 10, sum 100, RUB, date d1, number 5) and (ID 11, sum 50, RUB, date d1,
        /// number 6) the list is "10,11", the sum 150, N52DESC_DAT becomes d1 and N52DESC_NUM null.
        /// </summary>
        void _notMappedReestrReportContext_SelectedChanged(object sender, EventArgs e)
        {
            SelectedNotMappedReestrs = NotMappedReestrReportContext.SelectedItems;
            string description;
            if (SelectedNotMappedReestrs != null)
            {
                _summNotMappedReestr = 0;
                StringBuilder list = new StringBuilder();
                string valutaCode = string.Empty;
                string date = string.Empty;
                bool allRowsHaveEqualDates = false;
                string num = string.Empty;
                bool allRowsHaveEqualNums = false;
                object n12Sum;
                object n12REID;
                string currentValutaCode;
                string datPP;
                string numPP;
                foreach (CYDALIXDataRowWrapper item in SelectedNotMappedReestrs)
                {
                    n12Sum = item["N12SUM"];
                    if (n12Sum != DBNull.Value && n12Sum != null)
                    {
                        n12REID = item["N12REID"];
                        // A separator is written before every ID except the first, so the list
                        // never starts or ends with a comma.
                        if (list.Length > 0)
                        {
                            list.Append(',');
                        }
                        list.Append(n12REID);
                        _summNotMappedReestr += Convert.ToDecimal(item["N12SUM"]);
                        // A null currency on an earlier row does not fix the currency, because the
                        // mismatch test below ignores an empty valutaCode.
                        currentValutaCode = (item["VALUTA"] == DBNull.Value) ? null : (item["VALUTA"].ToString());
                        // On a currency mismatch the warning goes into SummReestrDescr and the
                        // handler returns at once, so the ID list, description and date and number
                        // fields keep the values from the previous selection.
                        if (!String.IsNullOrEmpty(valutaCode) && valutaCode != currentValutaCode)
                        {
                            SummReestrDescr = "Реестры выбраны в разной валюте!";
                            return;
                        }
                        valutaCode = currentValutaCode;
                        datPP = (item["DATPP"] == DBNull.Value) ? null : (string.Format("{0}", item["DATPP"]));
                        // While no date has been seen the first non-empty DATPP starts the
                        // comparison, so leading rows with no date do not break equality; a later
                        // row with no date, or a different one, clears the flag.
                        if (string.IsNullOrEmpty(date))
                        {
                            allRowsHaveEqualDates = true;
                            date = datPP;
                        }
                        if (datPP != date)
                        {
                            allRowsHaveEqualDates = false;
                        }
                        numPP = (item["NUMPP"] == DBNull.Value) ? null : (string.Format("{0}", item["NUMPP"]));
                        // Same rule as for dates, applied to NUMPP.
                        if (string.IsNullOrEmpty(num))
                        {
                            allRowsHaveEqualNums = true;
                            num = numPP;
                        }
                        if (numPP != num)
                        {
                            allRowsHaveEqualNums = false;
                        }
                    }
                }
                // Passing null here also switches off Use_N52DESC_DAT through the property setter;
                // the number works the same way below.
                N52DESC_DAT = allRowsHaveEqualDates ? date : null;
                N52DESC_NUM = allRowsHaveEqualNums ? num : null;

                description = String.Format("Выделено {0} на сумму {1} {2}", SelectedNotMappedReestrs.Count, _summNotMappedReestr, valutaCode);
                SelectedNotMappedReestrIDList = list.ToString();
                RaisePropertyChanged(() => SelectedNotMappedReestrIDList);
            }
            else
            {
                description = string.Empty;
            }
            // The description notification is raised only when the text actually differs from the
            // previous one.
            if (description != SelectedNotMappedReestrsDiscr)
            {
                SelectedNotMappedReestrsDiscr = description;
                NotifyPropertyChanged(() => SelectedNotMappedReestrsDiscr);
            }
        }



        private string _n52descNum;
        /// <summary>
        /// Setting a value turns Use_N52DESC_NUM on and setting null turns it off; the flag can
        /// still be changed on its own afterwards.
        /// </summary>
        public string N52DESC_NUM
        {
            get
            {
                return _n52descNum;
            }
            set
            {
                _n52descNum = value;
                Use_N52DESC_NUM = (_n52descNum != null);
                RaisePropertyChanged(() => N52DESC_NUM);

            }
        }
        private bool _use_N52DESC_NUM;
        /// <summary>
        /// Whether the common payment order number is applied; set automatically from N52DESC_NUM
        /// and otherwise freely editable.
        /// </summary>
        public bool Use_N52DESC_NUM
        {
            get
            {
                return _use_N52DESC_NUM;
            }
            set
            {
                _use_N52DESC_NUM = value;
                RaisePropertyChanged(() => Use_N52DESC_NUM);
            }
        }

        private bool _use_N52DESC_DAT;
        /// <summary>
        /// Whether the common payment order date is applied; set automatically from N52DESC_DAT and
        /// otherwise freely editable.
        /// </summary>
        public bool Use_N52DESC_DAT
        {
            get
            {
                return _use_N52DESC_DAT;
            }
            set
            {
                _use_N52DESC_DAT = value;
                RaisePropertyChanged(() => Use_N52DESC_DAT);
            }
        }
        private string _n52desc_dat;
        /// <summary>
        /// Setting a value turns Use_N52DESC_DAT on and setting null turns it off.
        /// </summary>
        public string N52DESC_DAT
        {
            get
            {
                return _n52desc_dat;
            }
            set
            {
                _n52desc_dat = value;
                Use_N52DESC_DAT = (_n52desc_dat != null);
                RaisePropertyChanged(() => N52DESC_DAT);

            }
        }



        /// <summary>
        /// Snapshot of the payment order context's parameter string, taken each time
        /// PlatPorFilterReportParametrsString is assigned.
        /// </summary>
        string _oldParamStr;
        protected string _platPorFilterReportParametrsString = null;
        public string PlatPorFilterReportParametrsString
        {
            get
            {
                return _platPorFilterReportParametrsString;
            }
            // Besides storing the value, every assignment reads NotMappedPlatPorReportContext,
            // which builds the context on first use from the value just stored, and records its
            // current parameter string. This needs PlatPorReportName to be non-blank, since
            // otherwise the getter returns null.
            set
            {
                if (_platPorFilterReportParametrsString != value)
                {
                    _platPorFilterReportParametrsString = value;
                }
                _oldParamStr = NotMappedPlatPorReportContext.SqlCollection.GetParametersString(false, false);
            }
        }
        public string FindClipReportName
        {
            get
            {
                return _findClipReportName;
            }
            set
            {
                _findClipReportName = value;
            }
        }

        private RReportContext _clipContext;
        /// <summary>
        /// Created on first read when FindClipReportName is not blank; its selection becomes
        /// SelectedRedyClips, the input of ExecSelClip and MakeHend.
        /// </summary>
        public RReportContext ClipReportContext
        {
            get
            {
                if (_clipContext == null && !String.IsNullOrWhiteSpace(FindClipReportName))
                {
                    _clipContext = new RReportContext(FindClipReportName, FindClipParametrsString);
                    _clipContext.SelectedChanged += new SelectionChangedEventHandler(_clipContext_SelectedChanged);
                }
                return _clipContext;
            }
        }

        void _clipContext_SelectedChanged(object sender, EventArgs e)
        {
            SelectedRedyClips = _clipContext.SelectedItems;
        }

        /// <summary>
        /// Holds the first non-null value ever assigned to FindClipParametrsString; an assignment
        /// of null before that leaves it null, so the next assignment is captured instead.
        /// </summary>
        internal string InitialFindClipParametrsString = null;
        public virtual string FindClipParametrsString
        {
            get
            {
                return _findClipParametrsString;
            }
            // Plain store plus the one-time capture of the initial value; FindClips parses this
            // string again on each search, while ClipReportContext uses the value current when it
            // is built.
            set
            {
                _findClipParametrsString = value;
                if (InitialFindClipParametrsString == null)
                {
                    InitialFindClipParametrsString = _findClipParametrsString;
                }
            }
        }

        System.Collections.IList _selectedMappedPlatPor = null;
        /// <summary>
        /// Payment orders selected among those already linked to the current clip; RemovePlatPor
        /// treats each item as IBaseRemittance.
        /// </summary>
        public System.Collections.IList SelectedMappedPlatPor
        {
            get
            {
                return _selectedMappedPlatPor;
            }
            set
            {
                _selectedMappedPlatPor = value;
                RaisePropertyChanged(() => SelectedMappedPlatPor);
            }
        }
        /// <summary>
        /// Rows selected in the unmatched payment order report, set by its selection handler.
        /// </summary>
        public System.Collections.IList SelectedNotMappedPlatPor { get; set; }
        public string SelectedNotMappedPlatPorDiscr { get; set; }
        /// <summary>
        /// Sum of N12SUM over the selected registry rows, rebuilt from zero on every registry
        /// selection change.
        /// </summary>
        decimal _summNotMappedReestr;
        System.Collections.IList _selectedMappedReestrs = null;
        /// <summary>
        /// Registries selected among those linked to the current clip; RemoveReestr treats each
        /// item as RPayRoll.
        /// </summary>
        public System.Collections.IList SelectedMappedReestrs
        {
            get
            {
                return _selectedMappedReestrs;
            }
            set
            {
                _selectedMappedReestrs = value;
                RaisePropertyChanged(() => SelectedMappedReestrs);
            }
        }

        System.Collections.IList _selectedNotMappedReestrs = null;
        public System.Collections.IList SelectedNotMappedReestrs
        {
            get
            {
                return _selectedNotMappedReestrs;
            }
            // When the new list is non-empty, the first row's N12REID is read and converted, so a
            // missing or non-numeric value throws here, inside the selection handler, before any
            // summary is built.
            set
            {
                _selectedNotMappedReestrs = value;
                if (_selectedNotMappedReestrs != null)
                {
                    if (_selectedNotMappedReestrs.Count > 0)
                    {
                        Convert.ToDecimal(ObjectHelper.GetSubItem(_selectedNotMappedReestrs[0], "N12REID"));
                    }
                }
            }
        }
        public string SelectedNotMappedReestrsDiscr { get; set; }
        private RClip _clip;
        /// <summary>
        /// The clip whose links are edited by the Add and Remove actions.
        /// </summary>
        public RClip SelectedHandClip
        {
            get
            {
                return _clip;
            }
            set
            {
                // A different clip clears both linked selections, because they referred to the
                // previous clip's lists. Assigning a clip equal to the current one keeps them;
                // when no clip was set, any value is taken.
                if (_clip == null || !_clip.Equals(value))
                {
                    _clip = value;
                    SelectedMappedReestrs = null;
                    SelectedMappedPlatPor = null;
                }
            }
        }
        decimal _summReestr = 0;
        public decimal SummReestr
        {
            get
            {
                return _summReestr;
            }
            // Also notifies Differense, since that value is computed from this one.
            set
            {
                _summReestr = value;
                RaisePropertyChanged(() => SummReestr);
                RaisePropertyChanged(() => Differense);
            }
        }
        decimal _summPlat = 0;
        public decimal SummPlatPor
        {
            get
            {
                return _summPlat;
            }
            // Also notifies Differense, since that value is computed from this one.
            set
            {
                _summPlat = value;
                RaisePropertyChanged(() => SummPlatPor);
                RaisePropertyChanged(() => Differense);
            }
        }
        public decimal Differense
        {
            // Registry total minus payment order total, computed on every read; for 150 against
            // 120 it gives 30, and a negative result means the payment orders exceed the
            // registries.
            get
            {
                return SummReestr - SummPlatPor;

            }
        }
        private string _summPlatPorDescr;
        public string SummPlatPorDescr
        {
            get
            {
                return _summPlatPorDescr;
            }
            set
            {
                _summPlatPorDescr = value;
                RaisePropertyChanged(() => SummPlatPorDescr);
            }
        }
        string _summReestrDescr;
        public string SummReestrDescr
        {
            get
            {
                return _summReestrDescr;
            }
            set
            {
                _summReestrDescr = value;
                RaisePropertyChanged(() => SummReestrDescr);
            }
        }
        public string PlatPorReportName
        {
            get
            {
                return _platPorReportName;
            }
            set
            {
                _platPorReportName = value;
            }
        }
        private RReportContext _notMappedPlatPorReportContext;
        /// <summary>
        /// Created on first read when PlatPorReportName is not blank, using
        /// PlatPorFilterReportParametrsString as it stands then.
        /// </summary>
        public RReportContext NotMappedPlatPorReportContext
        {
            get
            {
                if (_notMappedPlatPorReportContext == null && !String.IsNullOrWhiteSpace(PlatPorReportName))
                {
                    _notMappedPlatPorReportContext = new RReportContext(PlatPorReportName, PlatPorFilterReportParametrsString);
                    _notMappedPlatPorReportContext.SelectedChanged += new SelectionChangedEventHandler(_notMappedPlatPorReportContext_SelectionChanged);
                }
                return _notMappedPlatPorReportContext;
            }
        }

        /// <summary>
        /// Sums N52SUM over the selected payment order rows and builds the selection text, with the
        /// count taken over all selected rows. A DBNull currency turns into an empty string through
        /// ToString and so never causes a mismatch. On a mismatch the warning goes into
        /// SummReestrDescr and the handler returns without touching SelectedNotMappedPlatPorDiscr.
        /// </summary>
        void _notMappedPlatPorReportContext_SelectionChanged(object sender, EventArgs e)
        {
            SelectedNotMappedPlatPor = _notMappedPlatPorReportContext.SelectedItems;
            string description;
            if (SelectedNotMappedPlatPor != null)
            {
                decimal summ = 0;
                string valutaCode = string.Empty;
                string currentValutaCode;
                object n52Sum;
                foreach (CYDALIXDataRowWrapper item in SelectedNotMappedPlatPor)
                {
                    n52Sum = item["N52SUM"];
                    if (n52Sum != DBNull.Value && n52Sum != null)
                    {
                        summ += Convert.ToDecimal(n52Sum);
                        currentValutaCode = item["VALUTA"].ToString();
                        if (!string.IsNullOrEmpty(valutaCode) && valutaCode != currentValutaCode)
                        {
                            SummReestrDescr = "Выбраны в разной валюте!";
                            return;
                        }
                        valutaCode = currentValutaCode;
                    }
                }



                description = String.Format("Выделено {0} на cумму {1} {2}", SelectedNotMappedPlatPor.Count, summ, valutaCode);
            }
            else
            {
                description = string.Empty;
            }
            // The notification is raised only when the text actually changed.
            if (description != SelectedNotMappedPlatPorDiscr)
            {
                SelectedNotMappedPlatPorDiscr = description;
                NotifyPropertyChanged(() => SelectedNotMappedPlatPorDiscr);
            }

        }
        ObservableCollection<RClip> _clipCollection;

        /// <summary>
        /// Created on first read; the CollectionChanged hook makes every later Add or Insert save
        /// and validate the new clip through SaveAndSetClipErrors.
        /// </summary>
        public ObservableCollection<RClip> HandClipCollection
        {

            get
            {
                if (_clipCollection == null)
                {
                    _clipCollection = new ObservableCollection<RClip>();
                    _clipCollection.CollectionChanged += new NotifyCollectionChangedEventHandler(_clipCollection_CollectionChanged);
                    foreach (var item in _clipCollection)
                    {
                        SaveAndSetClipErrors(item);
                    }
                }

                return _clipCollection;
            }
        }
        /// <summary>
        /// Only added items are processed; removals cause no save or check. A replace done as
        /// Remove followed by Insert, as in OnEvent, therefore also triggers the check for the
        /// incoming clip.
        /// </summary>
        void _clipCollection_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null)
            {
                foreach (var item in e.NewItems)
                {
                    SaveAndSetClipErrors((RClip)item);
                }

            }
        }
        /// <summary>
        /// Clips selected in the HandClips view; input for MakeRedy, MakeDeleted and BreakOutClip.
        /// </summary>
        public System.Collections.IList SelectedHandClips
        {
            get
            {
                return _selectedHandClips;
            }
            set
            {
                _selectedHandClips = value;
                RaisePropertyChanged(() => SelectedHandClips);
            }
        }
        System.Collections.IList _selectedHandClips;
        RListCollectionView _handClips;
        /// <summary>
        /// Filtered view over HandClipCollection. The filter is applied again on Refresh, which is
        /// why the actions that change clip states call HandClips.Refresh afterwards.
        /// </summary>
        public RListCollectionView HandClips
        {
            get
            {
                if (_handClips == null && HandClipCollection != null)
                {
                    _handClips = new RListCollectionView(HandClipCollection);
                    _handClips.Filter = HandFilter;
                }
                return _handClips;
            }

        }

        /// <summary>
        /// Shows a clip only when its RState is New, HandCipher or Deleted and it is not blocked by
        /// another operation; anything that is not an RClip is hidden.
        /// </summary>
        private bool HandFilter(object obj)
        {
            RClip result = obj as RClip;
            if (result != null)
            {
                if (result.RState == (RClipStates.New) || result.RState == (RClipStates.HandCipher) ||
                    result.RState == (RClipStates.Deleted))
                {
                    if (result.IsBlocked)
                    {
                        return false;
                    }
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Rows selected in the ready-clip report; each row's Value is read as a clip ID by
        /// MakeHend and RunOperation.
        /// </summary>
        System.Collections.IList _selectedRedyClips = null;
        public System.Collections.IList SelectedRedyClips
        {
            get
            {
                return _selectedRedyClips;
            }
            set
            {
                _selectedRedyClips = value;
                RaisePropertyChanged(() => SelectedRedyClips);
            }
        }
        /// <summary>
        /// Accepts an unblocked RClip whose State equals the application state with ID 2, the same
        /// state MakeRedy assigns.
        /// </summary>
        private bool RedyFilter(object obj)
        {
            RClip result = obj as RClip;
            if (result != null)
            {
                if (result.State==result.MetadataObject.ApplicationStates.FindByApplicationStateID(2))
                {
                    if (result.IsBlocked)
                    {
                        return false;
                    }
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Only stores the operating date as text; the reports and collections are built later on
        /// first use.
        /// </summary>
        public RMappingPlatPorAndReestrModel(IActivity activity)
            : base(activity)
        {
            Date = String.Format("{0:dd.MM.yyyy}", REnvironment.Current.OperDate);
            
        }
        /// <summary>
        /// Requires SelectedHandClip to be set, since the owner is written straight into it; the
        /// legal unit is built from the given organization ID and the constant 99.
        /// </summary>
        public void InitNew(decimal clientOrgID)
        {
            SelectedHandClip.Owner = new RLegalUnit(new RLegal(clientOrgID, 99));
        }

        ICommand _deleteCommand = null;
        /// <summary>
        /// Built once; enabled only while a clip is selected whose New flag is false.
        /// </summary>
        public ICommand DeleteCommand
        {
            get
            {
                if (_deleteCommand == null)
                {
                    _deleteCommand = new RDelegateCommand(() => { DeleteAllAndClose(); }, () => { return CanDelete(); });
                }
                return _deleteCommand;
            }
        }
        protected bool CanDelete()
        {
            return SelectedHandClip != null && !SelectedHandClip.New;
        }
        /// <summary>
        /// After confirmation, deletes the selected clip in its own transaction and ends the
        /// activity. Any exception is collected as a SYS_ERROR, the transaction is rolled back and
        /// the errors are shown. The provider is returned to the pool on both paths; nothing
        /// happens on Cancel.
        /// </summary>
        private void DeleteAllAndClose()
        {
            if (MessageBox.Show("Удалить текущую папку ?", "Удаление ", MessageBoxButton.OKCancel) == MessageBoxResult.OK)
            {
                IRSaveProvider saveProvider = REnvironment.Current.SaveProviderPool.GetProvider();
                RErrorCollection errorCollection = new RErrorCollection(); ;
                try
                {
                    saveProvider.BeginTransaction((Activity as RBasePhaseActivity).ScriptState);
                    SelectedHandClip.Delete(saveProvider);
                    saveProvider.Commit();
                    this.Activity.Terminate();
                }
                catch (Exception ex) {
                    errorCollection.Add(new RError("SYS_ERROR", ex.ToString()));
                
                }
                if (!errorCollection.IsEmpty)
                {
                    saveProvider.Rollback();
                    REnvironment.Current.ValidateResultForm.ShowErrors(errorCollection);
                }
                REnvironment.Current.SaveProviderPool.ReleaseProvider(saveProvider);
            }
        }

        ICommand _avtionCommand = null;
        /// <summary>
        /// One command serves all actions: the command parameter's text picks the action, with the
        /// same keys in CanAction and Action.
        /// </summary>
        public ICommand ActionCommand
        {
            get
            {
                if (_avtionCommand == null)
                {
                    _avtionCommand = new RDelegateCommand((x) => { Action(x); }, (x) => { return CanAction(x); });
                }
                return _avtionCommand;
            }
        }

        /// <summary>
        /// Enables an action from the current selections. CanFindClip is true when a selected row
        /// already has an N42DOID, so AddPlatPor and AddReestr are enabled only when no selected
        /// row is linked yet, and the FindClipBy actions only when at least one is. AddPlatPor also
        /// needs a manual clip. A null parameter, an unknown key or "Refresh" gives false.
        /// </summary>
        protected virtual bool CanAction(object obj)
        {
            if (obj != null)
            {
                string action = ((object)obj).ToString();
                switch (action)
                {
                    case "AddPlatPor":
                        if (SelectedNotMappedPlatPor != null && SelectedNotMappedPlatPor.Count > 0)
                        {
                            if (SelectedHandClip != null && SelectedHandClip.ClipSource == ClipSource.Manual)
                            {
                                return !CanFindClip(SelectedNotMappedPlatPor, PlatPorReportName);
                            }
                        }
                        break;
                    case "RemovePlatPor":
                        if (SelectedMappedPlatPor != null && SelectedMappedPlatPor.Count > 0)
                        {
                            if (SelectedHandClip != null)
                            {
                                return true;
                            }
                        }
                        break;
                    case "AddReestr":
                        if (SelectedNotMappedReestrs != null && SelectedNotMappedReestrs.Count > 0)
                        {
                            if (SelectedHandClip != null)
                            {
                                return !CanFindClip(SelectedNotMappedReestrs, ReestrReportName);
                            }
                        }
                        break;
                    case "RejectReestr":
                        if (SelectedNotMappedReestrs != null && SelectedNotMappedReestrs.Count > 0)
                        {
                            return true;
                        }
                        break;
                    case "FindClipByReestr":
                    case "FindClipByReestrAndAdd":
                        return CanFindClip(SelectedNotMappedReestrs, ReestrReportName);
                    case "FindClipByPlatPor":
                    case "FindClipByPlatPorAndAdd":
                        return CanFindClip(SelectedNotMappedPlatPor, PlatPorReportName);

                    case "RemoveReestr":
                        if (SelectedMappedReestrs != null && SelectedMappedReestrs.Count > 0)
                        {
                            if (SelectedHandClip != null)
                            {
                                return true;
                            }
                        }
                        break;
                    case "FindPlatPorByReestrs":
                        if (!String.IsNullOrWhiteSpace(SelectedNotMappedReestrIDList))
                        {
                            return true;
                        }
                        break;
                    case "FindPP":
                    case "FindReestrs":
                        return true;
                    case "ExecSelClip":
                        if (SelectedRedyClips != null && SelectedRedyClips.Count > 0)
                        {
                            return true;
                        }
                        break;
                    case "ExecAllClip":

                        // Reading ClipReportContext here may create the context; the action needs
                        // at least one loaded ready clip.
                        if (ClipReportContext != null && ClipReportContext.SqlCollection != null && ClipReportContext.SqlCollection.Count > 0)
                        {
                            return true;
                        }
                        break;
                    case "BreakOutClip":
                        if (SelectedHandClips != null && SelectedHandClips.Count > 0)
                        {
                            return true;
                        }
                        break;
                    case "CreateClip":
                        // Reading both getters can build the contexts; a clip may be created as
                        // soon as either report has any rows.
                        if (NotMappedPlatPorReportContext != null && NotMappedReestrReportContext != null)
                        {
                            if (NotMappedPlatPorReportContext.SqlCollection != null && NotMappedReestrReportContext.SqlCollection != null)
                            {
                                if (NotMappedPlatPorReportContext.SqlCollection.Count > 0 || NotMappedReestrReportContext.SqlCollection.Count > 0)
                                {
                                    return true;
                                }

                            }
                        }

                        break;
                    // Allowed only when every selected clip has no linked registries and no linked
                    // payment orders; a single linked clip disables it.
                    case "MakeDeleted":
                        if (SelectedHandClips != null && SelectedHandClips.Count > 0)
                        {
                            foreach (RClip item in SelectedHandClips)
                            {
                                if (item.ReestrCollection.Count != 0 || item.PlatPorCollection.Count != 0)
                                {
                                    return false;
                                }
                            }
                            return true;
                        };
                        break;
                    // Allowed only when every selected clip reports IsValid.
                    case "MakeRedy":
                        if (SelectedHandClips != null && SelectedHandClips.Count > 0)
                        {
                            foreach (RClip item in SelectedHandClips)
                            {
                                if (!item.IsValid)
                                {
                                    return false;
                                }
                            }
                            return true;
                        };
                        break;
                    case "MakeHend":
                        if (SelectedRedyClips != null && SelectedRedyClips.Count > 0)
                        {
                            return true;
                        };
                        break;
                    // Needs at least one selected registry whose PP_SEID is empty.
                    case "AssignToCalculation":
                        if (SelectedNotMappedReestrs != null && SelectedNotMappedReestrs.Count > 0)
                        {
                            return ExsistClipInSelected();
                        };
                        break;
                    case "FindRedyClips":
                    case "FindRedyClipsAndAdd":
                        return true;
                }
            }
            return false;
        }
        /// <summary>
        /// True as soon as one selected registry row has an empty or whitespace PP_SEID; DBNull
        /// formats as an empty string and counts as empty. For PP_SEID values "17" and DBNull the
        /// answer is true. A missing column or a failed read gives false.
        /// </summary>
        protected bool ExsistClipInSelected()
        {
            bool result = false;
            try
            {
                foreach (CYDALIXDataRowWrapper rowWrapper in SelectedNotMappedReestrs)
                {
                    string pp_seid = String.Format("{0}", rowWrapper.Row["PP_SEID"]);
                    if (String.IsNullOrWhiteSpace(pp_seid))
                    {
                        result = true;
                        break;
                    }
                }
            }
            catch (Exception)
            {
                return false;
            }
            return result;


        }
        /// <summary>
        /// Returns true at the first row with a non-DBNull N42DOID and false when none has one. A
        /// missing N42DOID column is logged with the report name and also gives false, so the Add
        /// actions stay enabled while the FindClipBy actions stay disabled.
        /// </summary>
        private bool CanFindClip(System.Collections.IList selected, string repName)
        {
            if (selected != null)
            {
                foreach (CYDALIXDataRowWrapper rowWrapper in selected)
                {
                    try
                    {
                        object n42DOID = rowWrapper.Row["N42DOID"];
                        if (n42DOID != DBNull.Value)
                        {
                            return true;
                        }
                    }
                    catch (Exception)
                    {
                        REnvironment.Current.Protocol.PutDebugMessage("В отчете " + repName + " не найдена колонка N42DOID");
                        return false;
                    }

                }
            }
            return false;
        }
        /// <summary>
        /// Runs the action named by the command parameter. Any exception thrown by an action is
        /// shown together with the action name, and unknown names do nothing. The AndAdd variants
        /// of the clip searches pass false for clearing, so clips already in the hand collection
        /// are kept.
        /// </summary>
        private void Action(object obj)
        {
            if (obj != null)
            {
                string action = ((object)obj).ToString();
                try
                {
                    switch (action)
                    {
                        case "AddPlatPor":
                            AddPlatPor();
                            break;
                        case "RemovePlatPor":
                            RemovePlatPor();
                            break;
                        case "RejectReestr":
                            RejectReestr();
                            break;
                        case "AddReestr":
                            AddReestr();
                            break;
                        case "RemoveReestr":
                            RemoveReestr();
                            break;
                        case "FindPP":
                            FindPlatPor();
                            break;
                        case "FindPlatPorByReestrs":
                            FindPlatPorByReestrs();
                            break;
                        case "FindReestrs":
                            FindReestrs();
                            break;
                        case "FindClipByReestr":
                            FindClipsByReestr(true);
                            break;
                        case "FindClipByReestrAndAdd":
                            FindClipsByReestr(false);
                            break;
                        case "FindClipByPlatPor":
                            FindClipsByPlatPor(true);
                            break;
                        case "FindClipByPlatPorAndAdd":
                            FindClipsByPlatPor(false);
                            break;
                        case "ExecSelClip":
                            ExecSelClip();
                            break;
                        case "ExecAllClip":
                            ExecAllClip();
                            break;
                        case "BreakOutClip":
                            BreakOutClip();
                            break;
                        case "CreateClip":
                            CreateClip();
                            break;
                        case "MakeDeleted":
                            DeleteClip();
                            break;
                        case "MakeRedy":
                            MakeRedy();
                            break;
                        case "MakeHend":
                            MakeHend();
                            break;
                        case "FindRedyClips":
                            FindClips(false);
                            break;
                        case "FindRedyClipsAndAdd":
                            FindClips(true);
                            break;

                        case "Refresh":
                            Refresh();
                            break;

                        case "AssignToCalculation":
                            AssignToCalculation();
                            break;
                    }


                }
                catch (Exception ex)
                {
                    REnvironment.Current.ShowExceptionMessage("Ошибка выполнения команды " + action, ex);
                }
            }

        }

        /// <summary>
        /// Moves each selected hand clip to application state 2 and saves it in its own transaction
        /// through one provider. A failure rolls back and reports only that clip, and the loop goes
        /// on; the state set in memory before the failure stays on the object. The refresh then
        /// hides or shows clips according to HandFilter.
        /// </summary>
        protected virtual void MakeRedy()
        {
            IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider();
            foreach (RClip clip in SelectedHandClips)
            {
                try
                {
                    clip.State = clip.MetadataObject.ApplicationStates.FindByApplicationStateID(2);
                    provider.BeginTransaction(base.ScriptState);
                    clip.Save(provider);
                    provider.Commit();
                }
                catch (Exception ex)
                {
                    provider.Rollback();
                    REnvironment.Current.ShowExceptionMessage("Ошибка сохранения папки " + clip.ID, ex);
                }
            }
            REnvironment.Current.SaveProviderPool.ReleaseProvider(provider);
            HandClips.Refresh();

        }
        /// <summary>
        /// Returns ready clips to state New. Each selected row's Value is loaded as a clip ID; only
        /// a clip in Ready that is not blocked is switched and saved in its own transaction. The
        /// rest are listed with the blocking operation and its user, or with their current status,
        /// and shown in one message at the end.
        /// </summary>
        private void MakeHend()
        {
            IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider();

            StringBuilder UnsaveReestrList=new StringBuilder();
            foreach (CYDALIXDataRowWrapper item in SelectedRedyClips)
            {
                try
                {
                    
                    RClip clip = new RClip(Convert.ToDecimal(item.Value));

                    if (clip.RState == RClipStates.Ready && !clip.IsBlocked)
                    {
                        clip.SetState(RClipStates.New);
                        provider.BeginTransaction(base.ScriptState); 
                        
                        clip.Save(provider);
                        provider.Commit();
                    }
                    else
                    {
                        Business.BankOperation.IBankOperation operation = clip.GetBlockingOperation();
                        if (operation!=null)
                        {
                            UnsaveReestrList.AppendFormat("Папка  ID={0} блокирована операцией {1} запущенной {2}.{3}",  clip.ID, operation.ID, operation.User.Name, System.Environment.NewLine);
                        }
                        else UnsaveReestrList.AppendFormat("Папка  ID={0} в статусе  {1} .{2}",  clip.ID, clip.RState, System.Environment.NewLine);
                     }
                }
                catch (Exception ex)
                {
                    // The exception may come from loading the clip, before any transaction began,
                    // so rollback is done only when one is active.
                    if (provider.IsTransactionActive)
                    {
                        provider.Rollback();
                    }
                    REnvironment.Current.ShowExceptionMessage("Ошибка сохранения папки " + item.Value, ex);
                }
            }
            REnvironment.Current.SaveProviderPool.ReleaseProvider(provider);

            HandClips.Refresh();
            if (UnsaveReestrList.Length > 0)
            {
             REnvironment.Current.ShowExceptionMessage("Нельзя изменить статус" + System.Environment.NewLine + UnsaveReestrList , null);
            }
        }


        ///< summary>  Поиск готовых к расчету
        private void FindClips(bool add)
        {
            // Parameters are reset and the clip search string parsed again on every run, so edits
            // made to FindClipParametrsString since the last search take effect. The add flag is
            // passed negated as the second Fill argument.
            if (ClipReportContext != null)
            {

                ClipReportContext.SqlCollection.Parameters.Reset(true);
                ClipReportContext.SqlCollection.ParseParametersString(FindClipParametrsString, false);
                ClipReportContext.SqlCollection.Fill(true, !add);
            }
        }

        /// <summary>
        /// clear=true empties the hand collection first; false adds to it.
        /// </summary>
        private void FindClipsByReestr(bool clear)
        {
            FindClip(clear, SelectedNotMappedReestrs, ReestrReportName);
        }
        private void FindClipsByPlatPor(bool clear)
        {
            FindClip(clear, SelectedNotMappedPlatPor, PlatPorReportName);
        }
        /// <summary>
        /// Brings the clips referenced by the selected rows into the hand collection. Rows with
        /// DBNull N42DOID are skipped, and a clip already present is reused, so rows with N42DOID
        /// 5, DBNull and 5 load clip 5 once. Each newly added clip is saved and checked through
        /// CollectionChanged. A missing N42DOID column is logged and the method returns without
        /// refreshing HandClips.
        /// </summary>
        protected virtual void FindClip(bool clear, System.Collections.IList selectedList, string repName)
        {
            if (clear)
            {
                HandClipCollection.Clear();
            }
            if (selectedList != null && selectedList.Count > 0)
            {
                foreach (CYDALIXDataRowWrapper rowWrapper in selectedList)
                {

                    try
                    {
                        object n42doid = rowWrapper.Row["N42DOID"];
                        if (n42doid != DBNull.Value)
                        {
                            decimal clipID = Convert.ToDecimal(n42doid);
                            REnvironment.Current.Protocol.PutDebugMessage("Ищем папку " + clipID + " в коллекции папок (верхний правый угол)");
                            RClip clip = FindClipInHandClips(clipID);
                            if (clip == null)
                            {
                                REnvironment.Current.Protocol.PutDebugMessage("Не  нашли ");
                                RClip newClip = new RClip(clipID);
                                HandClipCollection.Add(newClip);
                                REnvironment.Current.Protocol.PutDebugMessage("Загрузили по идентификатору " + clipID + " папку в статусе " + newClip.RState + " IsBlocked=" +newClip.IsBlocked);
                            }
                            else
                            {
                                REnvironment.Current.Protocol.PutDebugMessage("Нашли  она в статусе " + clip.RState);
                            }
                        }
                    }
                    catch (Exception)
                    {
                        REnvironment.Current.Protocol.PutDebugMessage("В отчете " + repName + " не найдена колонка N42DOID");
                        return;
                    }
                }


            }
            HandClips.Refresh();

        }

        /// <summary>
        /// Starts the RegAssignWorkPlaceOperation service operation once for all selected
        /// registries, each passed as a draft document with base type 206 and its N12REID. If the
        /// typical operation cannot be found, its message is shown and nothing starts. A
        /// non-numeric N12REID throws before the lookup.
        /// </summary>
        protected virtual void AssignToCalculation()
        {
            RNamedNullableValueList param = new RNamedNullableValueList();
            
            List<IDraftOperationDocument> objectList = new List<IDraftOperationDocument>();
            RDraftOperationDocument draftOperatoionDocument;
            foreach (object item in SelectedNotMappedReestrs)
            {
                draftOperatoionDocument = new RDraftOperationDocument();
                draftOperatoionDocument.PrimaryObjectID = Convert.ToDecimal(ObjectHelper.GetSubItem(item, "N12REID"));
                draftOperatoionDocument.PrimaryObjectBaseTypeID = 206; //Реестр
                objectList.Add(draftOperatoionDocument);
            }
            ITypicalOperation operation = null;
            
                TypicalObjectsManager manager;
                try
                {
                    manager = new TypicalObjectsManager();
                    operation = manager.GetTypicalOperation(QUARATOR.Business.TypeManager.TypicalOperationSystemName.RegAssignWorkPlaceOperation);
                }
                catch (RTypicalOperationNotFoundException ex)
                {
                    REnvironment.Current.ShowExceptionMessage(ex.Message, null);
                    return;
                }
                this.OperationEngineHelper.StartServiceBankOperation(this, operation, param, objectList);
        }

        /// <summary>
        /// Locks or unlocks the form: the activity's non-public IsWaiting member is set through
        /// reflection, and the long-action flag and its text are switched together.
        /// </summary>
        private void SetFormDisabled(bool disabled)
        {
            ObjectHelper.SetSubItem(Activity as RBaseVisualActivity, "IsWaiting", disabled,
                                    System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
            base.IsLongAction = disabled;
            if (disabled)
            {
                LongActionText = "Ожидание завершения дочерних операций";
            }
            else
            {
                LongActionText = null;
            }
        }

        /// <summary>
        /// Count of child operations still running; when a termination callback brings it to
        /// exactly zero, the form is unlocked and the registry report is reloaded.
        /// </summary>
        int _startedOperationCount = 0;
        private void terminateCollBack(IActivity sender)
        {
            _startedOperationCount--;
            if (_startedOperationCount == 0)
            {
                SetFormDisabled(false);
                FindReestrs();
            }
        }
        private void Refresh()
        {
        }
        /// <summary>
        /// Uses the backing field, not the property, and resets parameters with true before
        /// parsing, unlike the payment order searches which reset with false.
        /// </summary>
        private void FindReestrs()
        {
            NotMappedReestrReportContext.SqlCollection.Parameters.Reset(true);
            NotMappedReestrReportContext.SqlCollection.ParseParametersString(_reestrFilterReportParametrsString, false);
            NotMappedReestrReportContext.SqlCollection.Fill();
        }



        /// <summary>
        /// Creates an unsaved clip in state New and names it with the first 30 characters of a new
        /// GUID string, which has 36. Adding it already runs SaveAndSetClipErrors through
        /// CollectionChanged; the explicit call after it validates again and saves only if the clip
        /// still needs saving.
        /// </summary>
        private void CreateClip()
        {
            RClip clip = new RClip() { New = true };
            clip.SetState(RClipStates.New);
            clip.Name = Guid.NewGuid().ToString().Substring(0, 30);
            HandClipCollection.Add(clip);
            SaveAndSetClipErrors(clip);
            HandClips.Refresh();
        }


        /// <summary>
        /// Sets each selected clip to application state 1, marks it for saving and deletes it, one
        /// transaction per clip. The try block spans the whole loop, so the first failure rolls
        /// back only the current clip, shows one message and stops; clips handled before it stay
        /// committed.
        /// </summary>
        private void DeleteClip()
        {
            IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider();
            List<RClip> items = new List<RClip>();
            
            try
            {
                foreach (RClip item in SelectedHandClips)
                {
                    item.State = item.MetadataObject.ApplicationStates.FindByApplicationStateID(1);
                    item.SetNeedToSave();
                    provider.BeginTransaction(base.ScriptState);
                    item.Delete(provider);
                    provider.Commit();
                }
            }
            catch (Exception ex)
            {
                if (provider.IsTransactionActive)
                {
                    provider.Rollback();
                }
                REnvironment.Current.ShowExceptionMessage("Ошибка удаления папок ", ex);
            }
            REnvironment.Current.SaveProviderPool.ReleaseProvider(provider);
            foreach (RClip item in items)
            {
                HandClipCollection.Remove(item);
            }
            HandClips.Refresh();

        }
        /// <summary>
        /// Marks each selected clip deleted with application state 1 and saves it, taking a
        /// separate provider and transaction per clip. A failure is rolled back and shown for that
        /// clip only, and the loop continues with the next one.
        /// </summary>
        private void BreakOutClip()
        {
            foreach (RClip selectedClip in SelectedHandClips)
            {
                selectedClip.Deleted = true;
                selectedClip.State = selectedClip.MetadataObject.ApplicationStates.FindByApplicationStateID(1);
                selectedClip.SetNeedToSave();
                IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider();
                provider.BeginTransaction(base.ScriptState);
                try
                {
                    selectedClip.Save(provider);
                    provider.Commit();

                }
                catch (Exception ex)
                {
                    provider.Rollback();
                    ShowErrors(ex);
                }
                REnvironment.Current.SaveProviderPool.ReleaseProvider(provider);
            }
            HandClips.Refresh();

        }

        /// <summary>
        /// Passes every row of the ready-clip report, with expected state 2.
        /// </summary>
        private void ExecAllClip()
        {
            RunExec(ClipReportContext.SqlCollection, 2);
        }

        /// <summary>
        /// Clip runs use type 604, for which RunOperation loads each row as a clip and checks its
        /// state against expState.
        /// </summary>
        protected virtual void RunExec(System.Collections.IEnumerable items, int expState)
        {
            RunOperation(items, TypicalOperationSystemName.ExecMapPlatPorAndReestrOperation, 604, expState);
            
        }
        
       


        /// <summary>
        /// Resolves the typical operation by system name. A lookup failure is thrown here, outside
        /// the try of the third overload, so it reaches the caller, for commands the catch in
        /// Action.
        /// </summary>
        protected void RunOperation(System.Collections.IEnumerable items, TypicalOperationSystemName systemName, decimal type, int expState)
        {
            ITypicalOperation operation = null;
            TypicalObjectsManager manager = new TypicalObjectsManager();
            operation = manager.GetTypicalOperation(systemName);
            RunOperation(items, operation, type, expState);
        }
        /// <summary>
        /// Same as the previous overload but resolves the typical operation by its numeric ID.
        /// </summary>
        protected void RunOperation(System.Collections.IEnumerable items,decimal typicalOperationId, decimal type, int expState)
        {
            ITypicalOperation operation = null;
            TypicalObjectsManager manager = new TypicalObjectsManager();
            operation = manager.GetTypicalOperation((long)typicalOperationId);
            RunOperation(items, operation, type, expState);
        }
        /// <summary>
        /// Filters the rows and starts one bank operation per accepted object. Each row's Value is
        /// the object ID. With type 604 the clip is loaded and its RState compared with expState;
        /// other types get no state check. Blocked objects, objects whose blocking operation cannot
        /// be read, and clips in another state are listed instead. For clips 7 in state 2, 8
        /// blocked and 9 in state 0 with expState 2, only 7 starts and the message lists 8 and 9.
        /// </summary>
        protected void RunOperation(System.Collections.IEnumerable items, ITypicalOperation oper, decimal type, int expState)
        {
            try
            {
                StringBuilder UnexecClipList = new StringBuilder();
                RNamedNullableValueList param = new RNamedNullableValueList();
                List<IDraftOperationDocument> objectList = new List<IDraftOperationDocument>();
                RDraftOperationDocument draftOperatoionDocument;
                foreach (CYDALIXDataRowWrapper item in items)
                {
                    draftOperatoionDocument = new RDraftOperationDocument();
                    draftOperatoionDocument.PrimaryObjectID = Convert.ToDecimal(item.Value);
                    draftOperatoionDocument.PrimaryObjectBaseTypeID = (long)type;
                    int clipState = -1;
                    RObject checkedObject;
                    string objectName;

                    if (type == 604)
                    {
                        RClip clip=new RClip(draftOperatoionDocument.PrimaryObjectID);
                        clipState = (int)clip.RState;
                        checkedObject = clip;
                        objectName = "папка";
                    }
                    else
                    {
                        checkedObject = new RObject();
                        objectName = "реестр";
                    }
                    bool isBlocked = false;
                    try
                    {
                        isBlocked = checkedObject.IsBlocked;
                        if (isBlocked)
                        {
                            Business.BankOperation.IBankOperation blockingOperation = checkedObject.GetBlockingOperation();
                            UnexecClipList.AppendFormat("Объект {0} ID={1} блокирован операцией {2} запущенной {3}.{4}", objectName, checkedObject.ID, blockingOperation.ID, blockingOperation.User.Name, System.Environment.NewLine);
                        }
                    }
                    catch (Exception)
                    {
                        UnexecClipList.AppendFormat("Объект {0} ID={1} ошибка получения блокирующей операции{2}.", objectName, checkedObject.ID, System.Environment.NewLine);
                        isBlocked = true;
                    }
                    if (!isBlocked)
                    {
                        if (type == 604 && clipState != expState)
                        {
                            UnexecClipList.AppendFormat("Объект {0} ID={1} имеет статус {2}.{3}", objectName, checkedObject.ID, (RClipStates)clipState, System.Environment.NewLine);
                        }
                        else
                        {
                            objectList.Add(draftOperatoionDocument);
                        }
                    }
                }
                // Each document gets its own StartBankOperation call, so one object's operation
                // does not carry the others.
                foreach (IDraftOperationDocument document in objectList)
                {
                    List<IDraftOperationDocument> list = new List<IDraftOperationDocument>() { document };
                    base.OperationEngineHelper.StartBankOperation(oper.ID, list, param);
                }

                if (UnexecClipList.Length > 0)
                {
                    REnvironment.Current.ShowExceptionMessage("Операция по этим объектам не может быть запущенна!!" + System.Environment.NewLine + UnexecClipList, null);
                }
            }
            catch (RTypicalOperationNotFoundException ex)
            {
                base.ShowErrors(ex);
            }
        }
        /// <summary>
        /// Runs only the selected ready clips, with expected state 2.
        /// </summary>
        protected virtual void ExecSelClip()
        {
            RunExec(SelectedRedyClips, 2);

        }
        /// <summary>
        /// Reloads the unmatched payment orders with the user's filter string, then sets
        /// FindPPByFilterExec, which also clears FindPPByReestrExec.
        /// </summary>
        protected virtual void FindPlatPor()
        {
            this.NotMappedPlatPorReportContext.SqlCollection.Parameters.Reset(false);
            this.NotMappedPlatPorReportContext.SqlCollection.ParseParametersString(_platPorFilterReportParametrsString, false);
            this.NotMappedPlatPorReportContext.SqlCollection.Fill();
            FindPPByFilterExec = true;

        }
        /// <summary>
        /// Reloads the payment orders for the selected registries; with IDs 10 and 11 the parameter
        /// string becomes "REID=  10,11". Setting FindPPByReestrExec clears FindPPByFilterExec.
        /// </summary>
        protected virtual void FindPlatPorByReestrs()
        {
            this.NotMappedPlatPorReportContext.SqlCollection.Parameters.Reset(false);
            this.NotMappedPlatPorReportContext.SqlCollection.ParseParametersString("REID=  " + SelectedNotMappedReestrIDList, false);
            this.NotMappedPlatPorReportContext.SqlCollection.Fill();
            FindPPByReestrExec = true;

        }
        /// <summary>
        /// Registries are passed with type 206 and expState -1; as the type is not 604, no state
        /// check is made and only blocking is tested.
        /// </summary>
        protected virtual void RejectReestr()
        {
            RunOperation(SelectedNotMappedReestrs,TypicalOperationSystemName.REJECT_REESTR, 206, -1);
        }

        /// <summary>
        /// Links each selected registry to the current clip by N12REID, iterating over a copy so a
        /// change to the selection list during linking does not disturb the loop. A row without a
        /// usable N12REID shows a message. The clip is then set back to New, saved and checked; any
        /// other exception is shown as a raw message box.
        /// </summary>
        protected virtual void AddReestr()
        {
            try
            {
                List<CYDALIXDataRowWrapper> items = new List<CYDALIXDataRowWrapper>(0);
                foreach (CYDALIXDataRowWrapper item in SelectedNotMappedReestrs)
                {
                    items.Add(item);
                }

                decimal reid;
                foreach (CYDALIXDataRowWrapper rowWrapper in items)
                {
                    reid = 0;
                    try
                    {
                        reid = Convert.ToDecimal(rowWrapper.Row["N12REID"]);
                    }
                    catch (Exception)
                    {
                        REnvironment.Current.ShowExceptionMessage("не заполнено поле N12REID", null);
                    }
                    SelectedHandClip.AddLinkN12(reid, decimal.Zero);
                }
                SelectedHandClip.SetState(RClipStates.New);
                SaveAndSetClipErrors(SelectedHandClip);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());

            }
        }
        /// <summary>
        /// Copies the selection before unlinking, then marks each registry link deleted by the
        /// registry ID and saves and checks the clip.
        /// </summary>
        private void RemoveReestr()
        {
            List<RPayRoll> items = new List<RPayRoll>();
            foreach (RPayRoll item in SelectedMappedReestrs)
            {
                items.Add(item);
            }
            foreach (RPayRoll item in items)
            {
                SelectedHandClip.MakeDeleted12(item.ID);
            }
            SaveAndSetClipErrors(SelectedHandClip);
        }

        /// <summary>
        /// Reads one numeric column from a report row; when the column is missing or cannot
        /// convert, shows a message naming the field, leaves the output at 0 and returns false.
        /// </summary>
        internal static bool GetRowField(CYDALIXDataRowWrapper rowWrapper, string field, out decimal reid)
        {
            reid = 0;
            try
            {
                reid = Convert.ToDecimal(rowWrapper.Row[field]);
            }
            catch (Exception)
            {
                REnvironment.Current.ShowExceptionMessage("Hе заполнено поле " + field, null);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Links each selected payment order to the current clip using its N52SEID and N52OBTP. The
        /// first row missing either field ends the method before the state change and save, while
        /// links added for earlier rows remain on the clip in memory.
        /// </summary>
        protected virtual void AddPlatPor()
        {
            try
            {
                List<CYDALIXDataRowWrapper> items = new List<CYDALIXDataRowWrapper>(0);
                foreach (CYDALIXDataRowWrapper item in SelectedNotMappedPlatPor)
                {
                    items.Add(item);
                }
                for (int i = 0; i < items.Count; i++)
                {
                    if (!GetRowField(items[i], "N52SEID", out decimal id))
                    {
                        return;
                    }
                    if (!GetRowField(items[i], "N52OBTP", out decimal n52Obtp))
                    {
                        return;
                    }

                    SelectedHandClip.AddLinkn52(id, n52Obtp);
                }
                SelectedHandClip.SetState(RClipStates.New);
                SaveAndSetClipErrors(SelectedHandClip);
            }
            catch (Exception ex)
            {

                MessageBox.Show(ex.ToString());

            }
        }
        /// <summary>
        /// For each selected linked payment order, resets its state in memory to application state
        /// 0 and marks its link deleted in the clip, then saves and checks the clip.
        /// </summary>
        protected virtual void RemovePlatPor()
        {
            List<IBaseRemittance> items = new List<IBaseRemittance>();
            foreach (IBaseRemittance item in SelectedMappedPlatPor)
            {
                items.Add(item);
            }
            foreach (IBaseRemittance item in items)
            {
                RBusinessObject remittance = (RBusinessObject)(object)item;
                remittance.State = remittance.MetadataObject.ApplicationStates.FindByApplicationStateID(0);
                SelectedHandClip.MakeDeleted52(remittance.ID);
            }
            SaveAndSetClipErrors(SelectedHandClip);


        }


        /// <summary>
        /// Enables OK when at least one clip has no error text and needs saving; an empty
        /// collection gives false. With clips A (error, changed) and B (no error, changed) the loop
        /// stops at B with true.
        /// </summary>
        protected override bool OnCanOkCommand(object par)
        {
            bool result = false;
            if (HandClipCollection != null)
            {
                foreach (RClip item in HandClipCollection)
                {
                    result = String.IsNullOrWhiteSpace(item.Error) && item.NeedToSave;
                    if (result)
                    {
                        break;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// The overload without a parameter always allows OK.
        /// </summary>
        protected override bool OnCanOkCommand()
        {
            return true;
        }

        protected override  void OnOkCommand(object par)
        {
            OnOkCommand();
        }
        /// <summary>
        /// Saves every clip in the hand collection in one transaction, unchanged ones included. For
        /// each clip that needed saving, the clip itself and each of its registries and payment
        /// orders are collected for history. Only after a successful commit is the current clip
        /// cleared and the history operation started. RGeneralException errors are copied one by
        /// one, and any other exception becomes a SYS_ERROR with its message.
        /// </summary>
        protected override void OnOkCommand()
        {
            RErrorCollection errorCollection = new RErrorCollection(); ;
            using (IRSaveProvider rSaveProvider = REnvironment.Current.SaveProviderPool.GetProvider())
            {
                try
                {
                    rSaveProvider.BeginTransaction(base.ScriptState);
                    List<CutObject> _SaveHistoryList = new List<CutObject>();
                    foreach (RClip item in HandClipCollection)
                    {
                        if (item.NeedToSave)
                        {
                            CutObject cutObject = new CutObject()
                            {
                                ID = item.ID,
                                TypeID = item.TypeID,
                                TagObject = item
                            };
                            _SaveHistoryList.Add(cutObject);
                            foreach (RPayRoll reestrItem in item.ReestrCollection)
                            {
                                CutObject cutObject2 = new CutObject()
                                {
                                    ID = reestrItem.ID,
                                    TypeID = reestrItem.TypeID
                                };
                                _SaveHistoryList.Add(cutObject2);

                            }
                            foreach (IBaseRemittance platPorItem in item.PlatPorCollection)
                            {
                                CutObject cutObject3 = new CutObject()
                                {
                                    ID = platPorItem.ID,
                                    TypeID = platPorItem.TypeID
                                };
                                _SaveHistoryList.Add(cutObject3);

                            }

                        }

                        item.Save(rSaveProvider);
                    }
                    rSaveProvider.Commit();
                    // The backing field is cleared directly, so the linked selections are not
                    // reset as they would be through SelectedHandClip.
                    _clip = null;
                    SaveHistory(_SaveHistoryList);
                }
                catch (RGeneralException ex)
                {
                    if (rSaveProvider.IsTransactionActive)
                    {
                        rSaveProvider.Rollback();
                    }
                    foreach (RError error in ex.ErrorCollection)
                    {
                        errorCollection.Add(error);
                    }
                }
                catch (Exception ex)
                {
                    if (rSaveProvider.IsTransactionActive)
                    {
                        rSaveProvider.Rollback();
                    }
                    errorCollection.Add(new RError("SYS_ERROR", ex.Message));

                }

                if (!errorCollection.IsEmpty)
                {
                    ShowErrors(errorCollection);
                }
            }
        }
        /// <summary>
        /// Starts SET_CLIP_HISTORY once for all collected objects; an empty list starts nothing. An
        /// entry whose TagObject is an RObject, the clip, takes ID and type from that object, the
        /// others from the entry itself. If the typical operation is not found, its message is
        /// shown and nothing starts.
        /// </summary>
        protected void SaveHistory(List<CutObject> items)
        {
            if (items.Count == 0)
            {
                return;
            }
            RNamedNullableValueList param = new RNamedNullableValueList();
            List<IDraftOperationDocument> objectList = new List<IDraftOperationDocument>();
            RDraftOperationDocument draftOperatoionDocument;
            foreach (CutObject item in items)
            {
                draftOperatoionDocument = new RDraftOperationDocument();
                RObject sobject = item.TagObject as RObject;
                if (sobject != null)
                {
                    draftOperatoionDocument.PrimaryObjectID = sobject.ID;
                    draftOperatoionDocument.PrimaryObjectBaseTypeID = sobject.TypeID;
                }
                else
                {
                    draftOperatoionDocument.PrimaryObjectID = item.ID;
                    draftOperatoionDocument.PrimaryObjectBaseTypeID = item.TypeID;
                }
                objectList.Add(draftOperatoionDocument);
            }
            ITypicalOperation operation = null;
            
                TypicalObjectsManager manager;
                try
                {
                    manager = new TypicalObjectsManager();
                    operation = manager.GetTypicalOperation(QUARATOR.Business.TypeManager.TypicalOperationSystemName.SET_CLIP_HISTORY);
                }
                catch (RTypicalOperationNotFoundException ex)
                {
                    REnvironment.Current.ShowExceptionMessage(ex.Message, null);
                    return;
                }
                base.OperationEngineHelper.StartBankOperation(operation.ID, objectList, param);
            
        }

        /// <summary>
        /// Parameter string parsed into TestClip once, when that collection is built.
        /// </summary>
        public string TestClipParameters
        {
            get;
            set;
        }
        public string TestClipName
        {
            get
            {
                return _testClipName;
            }
            set
            {
                _testClipName = value;
            }
        }

        CYDALIXCollection _testClip;
        /// <summary>
        /// Built on first read from the report named by _testClipName; there is no check for a
        /// blank name here, and failures surface inside SaveAndSetClipErrors.
        /// </summary>
        public CYDALIXCollection TestClip
        {
            get
            {
                if (_testClip == null)
                {
                    CydaLixReport report = CydaLixReport.GetReport(_testClipName);
                    _testClip = new CYDALIXCollection(report);
                    _testClip.ParseParametersString(TestClipParameters, false);
                }
                return _testClip;
            }
        }
        /// <summary>
        /// Saves a changed clip in its own transaction, then runs the TestClip report for it and
        /// replaces the clip's "ERROR" entries with one entry per result row. Returns true only
        /// when a save was committed; an unchanged clip gives false even when the check succeeds.
        /// Any exception, including a failing report, is shown and false is returned.
        /// </summary>
        protected bool SaveAndSetClipErrors(RClip clip)
        {
            bool result = false;
            try
            {
                TestClip.Parameters.GetByName("ID_CLIP", false).Value = clip.ID;

                IRSaveProvider provider = null;
                bool clipWasChanged = clip.NeedToSave;
                if (clipWasChanged)
                {
                    provider = REnvironment.Current.SaveProviderPool.GetProvider();
                    provider.BeginTransaction(base.ScriptState);
                    try
                    {
                        clip.Save(provider);
                        // The ID parameter is set again after Save so the report runs with the
                        // clip's ID as it stands after saving.
                        TestClip.Parameters.GetByName("ID_CLIP", false).Value = clip.ID;
                        provider.Commit();
                        result = true;
                    }
                    catch (Exception ex)
                    {
                        ShowErrors(ex);
                        provider.Rollback();

                    }
                    REnvironment.Current.SaveProviderPool.ReleaseProvider(provider);
                }
                TestClip.Fill();
                // Old entries are removed before the new ones are added, so a clean report leaves
                // the clip without any "ERROR" entry.
                clip.RemoveError("ERROR");
                if (TestClip.Count > 0)
                {
                    // Entries are keyed by row position, so two result rows give keys "0" and "1";
                    // a row counts as an error only when its ERRORLEVEL text is exactly "1".
                    int key = 0;
                    foreach (CYDALIXDataRowWrapper item in TestClip)
                    {
                        string error =(ObjectHelper.GetSubItem(item, "ERROR")).ToString();
                        bool isError = (ObjectHelper.GetSubItem(item, "ERRORLEVEL")).ToString() == "1";
                          
                        clip.AddError("ERROR", key.ToString(), isError, error);
                        key++;
                        
                    }
                    
                }

            }
            catch (Exception ex)
            {
                REnvironment.Current.ShowExceptionMessage("ошибка при проверке валидности папки сопоставленных документов " + ex, null);
            }
            return result;
        }


        /// <summary>
        /// Second collection over the ready-clip report with its parameter metadata reset; OnEvent
        /// uses it to fetch a single clip row without touching the grid's own collection.
        /// </summary>
        CYDALIXCollection _redyCydalixCollection = null;
        internal CYDALIXCollection RedyCydalixCollection
        {
            get
            {
                if (_redyCydalixCollection == null)
                {
                    CydaLixReport reportm = CydaLixReport.GetReport(FindClipReportName);
                    reportm.ResetParameterMetadata();
                    _redyCydalixCollection = new CYDALIXCollection(reportm);
                }
                return _redyCydalixCollection;
            }
        }
        /// <summary>
        /// Handles only events for object type 604. Each object passes a one-minute skip window in
        /// dict and the IsMyClip check, then is reloaded. A clip in New is added to the hand
        /// collection, or replaced there when the event came from another workstation; a clip in
        /// any other state is removed from it. The ready-clip grid is then synced from a one-row
        /// report query.
        /// </summary>
        protected override void OnEvent(IEvent e)
        {
            if ((long)e.ObjectType == 604)
            {

                RClip oldClip1 = null;
                bool _existInCollection = true;
                    foreach (IEventObject item in e.Objects)
                    {
                        // An entry older than one minute is dropped and the event processed; a
                        // newer one makes the event be skipped for that clip.
                        if (dict.ContainsKey((decimal)item.ObjectID))
                        {
                            TimeSpan timePassed = System.DateTime.Now - dict[(decimal)item.ObjectID];
                            if (timePassed.TotalMinutes > 1)
                            {
                                dict.Remove((decimal)item.ObjectID);
                            }
                            else
                            {
                                REnvironment.Current.Protocol.PutDebugMessage("не обрабатываю сообщение по" + item.ObjectID + "по времени " + timePassed);
                                continue;
                            }
                        }
                       bool isClip = IsMyClip((decimal)item.ObjectID);
                        

                        if (isClip)
                        {
                            _existInCollection = true;
                            // The lookup covers the whole hand collection, including clips hidden
                            // by HandFilter.
                            RClip oldClip = FindClipInHandClips((decimal)item.ObjectID);
                            if (oldClip == null)
                            {
                                REnvironment.Current.Protocol.PutDebugMessage("В коллекции ручного сопоставления папку " + ((decimal)item.ObjectID) + " не нашли значит загрузим");
                                _existInCollection = false;
                                try
                                {
                                    // A failed load is only logged, and the item is then
                                    // skipped.
                                    oldClip = (RClip)new RClip((decimal)item.ObjectID);
                                    
                                }
                                catch (Exception)
                                {
                                    REnvironment.Current.Protocol.PutDebugMessage("" + item.ObjectID + "удален  ");
                                    continue;
                                }
                            }
                            else
                            {
                                // The copy in the collection is kept so it can be removed or
                                // replaced after the fresh load.
                                oldClip1 = oldClip;
                                try
                                {
                                    oldClip = (RClip)new RClip((decimal)item.ObjectID);
                                }
                                catch (Exception)
                                {
                                    REnvironment.Current.Protocol.PutDebugMessage("Папка " + item.ObjectID + "удалена  ");
                                    // When the clip can no longer be loaded it is dropped from the
                                    // collection and the method returns, so the remaining objects
                                    // of the same event are not processed.
                                    HandClipCollection.Remove(oldClip1);
                                    return;
                                }
                            }

                            REnvironment.Current.Protocol.PutDebugMessage("Папка " + ((decimal)item.ObjectID) + " имеет статус " + (oldClip.RState));
                            if (oldClip.RState == RClipStates.New)
                            {
                                // Adding a new clip runs the save and check through
                                // CollectionChanged.
                                if (_existInCollection == false)
                                {

                                    HandClipCollection.Add(oldClip);
                                    REnvironment.Current.Protocol.PutDebugMessage("добавили папку в коллекцию ручного сопоставления");
                                }
                                else if ((decimal)e.SourceWorkstationID != REnvironment.Current.Workstation.ID)
                                {
                                    REnvironment.Current.Protocol.PutDebugMessage("Так как обновление было с рабочего места =" + e.SourceWorkstationID + " а наше " + REnvironment.Current.Workstation.ID + ", то заменим Папку " + item.ObjectID);

                                    // The time is recorded so that repeated events for this clip
                                    // within the next minute are skipped.
                                    dict.Add((decimal)item.ObjectID, DateTime.Now);

                                    // Replaces the stale copy at the same position, so a clip at
                                    // index 3 stays at index 3; the Insert also triggers the save
                                    // and check for the reloaded clip.
                                    int index = HandClipCollection.IndexOf(oldClip1);
                                    HandClipCollection.Remove(oldClip1);
                                    HandClipCollection.Insert(index, oldClip);




                                }

                            }
                            else
                            {
                                // A clip that left state New is removed when it was in the
                                // collection before this event.
                                if (_existInCollection)
                                {

                                    HandClipCollection.Remove(oldClip1);
                                    REnvironment.Current.Protocol.PutDebugMessage("Удалили папку из коллекции ручного сопоставления");
                                }
                            }

                            // Loads just this clip, with the status parameter left empty; for clip
                            // 42 the string is "Status=;ClipID=42".
                            RedyCydalixCollection.Parameters.Reset(false);
                            RedyCydalixCollection.ParseParametersString("Status=;ClipID=" + item.ObjectID, false);
                            RedyCydalixCollection.Fill();

                            if (RedyCydalixCollection.Count > 0)
                            {
                                REnvironment.Current.Protocol.PutDebugMessage("Начитали папку отчетом ");

                                CYDALIXDataRowWrapper rWrap = null;
                                decimal redyClipId = Convert.ToDecimal(RedyCydalixCollection[0].Value);
                                bool exsistRow = false;
                                // Reading ClipReportContext here also builds the context if
                                // needed, which the direct use of _clipContext further down relies
                                // on.
                                foreach (var itemRow in ClipReportContext.SqlCollection)
                                {
                                    decimal clipId = Convert.ToDecimal((itemRow.Value));
                                    if (redyClipId == clipId)
                                    {
                                        rWrap = itemRow;
                                        exsistRow = true;

                                        REnvironment.Current.Protocol.PutDebugMessage("папка уже была начитана");
                                        break;
                                    }

                                }
                                // A Ready clip not yet in the grid gets the report row imported,
                                // while a clip in any other state is removed from the grid if
                                // present; a Ready clip already shown is left as it is.
                                if (oldClip.RState == RClipStates.Ready)
                                {
                                    if (!exsistRow)
                                    {

                                        REnvironment.Current.Protocol.PutDebugMessage("Так папка в статусе .ПодготовленКРасчетам то добавим ее в коллецию готовых к рассчету ");
                                        _clipContext.SqlCollection.ImportRow((RedyCydalixCollection[0].Row).Table.Rows[0]);
                                    }

                                }
                                else
                                {
                                    if (exsistRow)
                                    {
                                        
                                        ClipReportContext.SqlCollection.Remove(rWrap);
                                        REnvironment.Current.Protocol.PutDebugMessage("Так папка в статусе " + oldClip.RState + "то удалим  ее из коллеции готовых к рассчету");
                                    }

                                }
                            }
                            else
                            {
                                // Logged when the report does not return the clip at all; the grid
                                // is left unchanged.
                                REnvironment.Current.Protocol.PutDebugMessage("!!! ВНИМАНИЕ папка " + oldClip.ID + " должна начитваться отчетом !!!! Проверьте SQL ");
                            }
                        }
                }
            }
        }

        /// <summary>
        /// Проверяет сущесутвует ли вообапе папка в куче
        /// </summary>
        /// <param name="id">Идентификатор папки</param>
        /// <returns>Найденная папка или null</returns>
        protected RClip FindClipInHandClips(decimal id)
        {
            // Linear search over the unfiltered collection, returning the first clip with the
            // given ID, or null when none matches.
            foreach (RClip item in HandClipCollection)
            {
                if (item.ID == id)
                {
                    return item;
                }
            }
            return null;

        }



   
    }
}
