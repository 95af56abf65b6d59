/*
 * A WPF view model for matching unmatched PlatPor and Reestr rows into RClip objects and moving
 * those clips through their states. Report contexts list unmatched PlatPor rows, unmatched Reestr
 * rows and ready clips. HandClipCollection, shown through the filtered HandClips view, holds the
 * clips edited by hand. Report selections feed the Selected* properties; the string-keyed
 * ActionCommand checks them in CanAction, then Action dispatches to handlers that edit links,
 * change states, save or start typical bank operations. Clips are validated with the TestClip
 * report when added or edited, OnOkCommand saves them together, and OnEvent keeps the lists
 * current.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq.Expressions;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.ComponentModel;
using QUARATOR.Activity.Core;
using QUARATOR.Agree;
using QUARATOR.CollateralManager;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Core.Event;
using QUARATOR.Business;
using QUARATOR.Financial;
using QUARATOR.OperationsSection.DALDAVEL.Factory;
using QUARATOR.OperationsSection.DALDAVEL.View;
using QUARATOR.Payment;
using QUARATOR.TypeManager;
using QUARATOR.ViewModel.Core;
using QUARATOR.ViewModel.Global;
using QUARATOR.Collection;
using QUARATOR.SQL;
using QUARATOR.ReportGeneration;
using QUARATOR.Agree.DALDAVEL.Report.View;
using QUARATOR.Legal;
using QUARATOR.Business.Document;
using QUARATOR.BankOperation;
using QUARATOR.Business.BankOperation;
using QUARATOR.Business.Payment;
using QUARATOR.Business.TypeManager;
using QUARATOR.Business.TypeManager.Report;
using QUARATOR.ReestrMgmt.DALDAVEL.Report.View;
using QUARATOR.PNP.DALDAVEL;

namespace QUARATOR.Documents.DALDAVEL.MappingPlatPorAndReestr.AdvMappingPlatPorAndReestr
{
    public class AdvMappingPlatPorAndReestrModel : RBaseEditablePhaseViewModel
    {
        /// <summary>
        /// FindReestrs parses this parameter string into the Reestr report before every search. It
        /// also seeds NotMappedReestrReportContext when that context is first created.
        /// </summary>
        private string _reestrFilterReportParametrsString = "";
        /// <summary>
        /// NotMappedReestrReportContext reads this report name only when it is first built, so
        /// changing it later does not rebuild the context.
        /// </summary>
        private string _reestrReport = "NotComparatedReestrs";

        /// <summary>
        /// Created lazily by IsMyClipCollection. It stays null while the report name is blank or
        /// loading fails, so the next access tries again.
        /// </summary>
        private CYDALIXCollection _isMyClipCollection;

        /// <summary>
        /// Sum of N12SUM over the selected Reestr rows that have a sum. It is reset to zero each
        /// time the Reestr selection changes.
        /// </summary>
        private decimal _summNotMappedReestr;

        /// <summary>
        /// Number of child operations still running. terminateCollBack counts it down and unlocks
        /// the form when it reaches zero.
        /// </summary>
        private int _startedOperationCount;

        /// <summary>
        /// Operating date of the environment, formatted in the constructor as two-digit day,
        /// two-digit month and four-digit year separated by dots.
        /// </summary>
        public string Date { set; get; }

        /// <summary>
        /// IsMyClip uses this report name and parameter string. Both must be set before
        /// IsMyClipCollection is first read, because the parameters are parsed only when the
        /// collection is created.
        /// </summary>
        internal string IsMyClipReportName { set; get; }
        internal string IsMyClipReportParameters { set; get; }
        /// <summary>
        /// Loads the membership report on first use and keeps it. A load failure is logged instead
        /// of thrown and leaves the property null, which makes IsMyClip answer true.
        /// </summary>
        private CYDALIXCollection IsMyClipCollection
        {

            get
            {

                if (_isMyClipCollection == null && !String.IsNullOrWhiteSpace(IsMyClipReportName))
                {
                    try
                    {
                        CydaLixReport sqlReport = CydaLixReport.GetReport(IsMyClipReportName);
                        _isMyClipCollection = new CYDALIXCollection(sqlReport);
                        // Parameters are parsed once here. Afterwards IsMyClip only overwrites
                        // clipID before each run.
                        _isMyClipCollection.ParseParametersString(IsMyClipReportParameters);

                    }

                    catch (Exception ex)
                    {
                        REnvironment.Current.Protocol.PutExceptionMessage(new Exception("Попытка загрузить отчет проверки принадлежности папки ", ex));
                    }
                }

                return _isMyClipCollection;
            }
        }




        /// <summary>
        /// Decides whether a clip ID belongs to this screen by running the membership report and
        /// reading the first cell of the first row as a number. The default result of 1 makes the
        /// answer true when no report is configured or when the run fails, for example when no row
        /// comes back and indexing the empty result throws. A returned 0 or negative value gives
        /// false; 1 or more gives true.
        /// </summary>
        private bool IsMyClip(decimal clipID)
        {
            int res = 1;
            if (IsMyClipCollection != null)
            {
                try
                {
                    // The report is expected to declare a parameter named clipID. A missing one
                    // throws and falls into the logged catch, which keeps the default true.
                    IsMyClipCollection.Parameters["clipID"].Value = clipID;
                    IsMyClipCollection.Fill(true, true);
                    res = Convert.ToInt16(IsMyClipCollection[0][0]);
                }
                catch (Exception ex)
                {
                    REnvironment.Current.Protocol.PutExceptionMessage(new Exception("Попытка выполнить отчет проверки принадлежности папки ", ex));
                }
            }
            return res > 0;
        }


        private bool _findPPByFilterExec;
        /// <summary>
        /// FindPPByFilterExec and FindPPByReestrExec are kept as each other's negation. Either
        /// setter writes both backing fields and raises notifications for both, so exactly one is
        /// true after any set. FindPlatPor sets the filter flag and FindPlatPorByReestrs sets the
        /// Reestr flag, which tells the view which search filled the PlatPor report.
        /// </summary>
        public bool FindPPByFilterExec
        {
            get
            {
                return _findPPByFilterExec;
            }

            private set
            {
                _findPPByFilterExec = value;
                _findPPByReestrExec = !_findPPByFilterExec;
                RaisePropertyChanged(() => FindPPByReestrExec);
                RaisePropertyChanged(() => FindPPByFilterExec);
            }
        }

        private bool _findPPByReestrExec;
        public bool FindPPByReestrExec
        {
            get { return _findPPByReestrExec; }

            private set
            {
                _findPPByReestrExec = value;
                _findPPByFilterExec = !_findPPByReestrExec;
                RaisePropertyChanged(() => FindPPByReestrExec);
                RaisePropertyChanged(() => FindPPByFilterExec);
            }
        }

        /// <summary>
        /// Raises PropertyChanged only when the text actually differs. The new value takes effect
        /// on the next FindReestrs call, not on the report already shown.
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
        /// Comma-separated N12REID values of the selected Reestr rows that carry a sum, for example
        /// "5,7". Only the Reestr selection handler sets it, and FindPlatPorByReestrs feeds it into
        /// the REID parameter.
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
        /// Built on first read from ReestrReportName and the filter string current at that moment,
        /// then cached. It stays null while the report name is blank, and the selection handler is
        /// attached once, when the context is built.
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
        /// Recomputes the Reestr selection summary whenever the report selection changes. It skips
        /// rows whose N12SUM is null or DBNull, joins the N12REID values of the rest with commas,
        /// totals their sums and checks that they share one currency. If all counted rows share one
        /// DATPP and one NUMPP, those values go into N52DESC_DAT and N52DESC_NUM; otherwise both
        /// become null. Example: rows (id 5, sum 100, USD), (id 7, sum 200, USD) and (id 9, no sum)
        /// give the list "5,7", a total of 300 and a count of 3.
        /// </summary>
        void _notMappedReestrReportContext_SelectedChanged(object sender, EventArgs e)
        {
            // The selection is read from the context rather than from sender. For a null selection
            // the summary fields are left alone and only the description is cleared.
            SelectedNotMappedReestrs = NotMappedReestrReportContext.SelectedItems;
            string discr;

            if (SelectedNotMappedReestrs != null)
            {
                // Reset before the loop so that the total describes only the current selection.
                _summNotMappedReestr = 0;
                StringBuilder sb = new StringBuilder();


                string valuta = string.Empty;
                string date = string.Empty;
                bool IsUniqDate = false;
                string nom = string.Empty;
                bool IsUniqNom = false;
                object sum, reestrId;
                string s_val;

                string ss_date;
                string ss_num;


                // Each selected item is cast to CYDALIXDataRowWrapper, so the report must supply
                // that row type or the cast throws.
                foreach (CYDALIXDataRowWrapper item in SelectedNotMappedReestrs)
                {

                    sum = item["N12SUM"];
                    // Rows without a sum are left out of the ID list, the total and the date and
                    // number checks. They still count in SelectedNotMappedReestrs.Count, which the
                    // description uses.
                    if (sum != DBNull.Value && sum != null)
                    {
                        reestrId = item["N12REID"];
                        if (sb.Length > 0)
                        {
                            sb.Append(',');
                        }
                        sb.Append(reestrId);
                        _summNotMappedReestr += Convert.ToDecimal(item["N12SUM"]);
                        s_val = item["VALUTA"] == DBNull.Value ? null : item["VALUTA"].ToString();
                        // A currency that differs from the one already seen stops the handler at
                        // once. SummReestrDescr gets the mismatch text, while the ID list, the
                        // N52DESC_* values and the description keep their previous values. The
                        // comparison only runs once a non-empty currency has been recorded; after
                        // that, a row with no currency counts as different.
                        if (!String.IsNullOrEmpty(valuta) && valuta != s_val)
                        {
                            SummReestrDescr = "Реестры выбраны в разной валюте!";
                            return;
                        }

                        valuta = s_val;


                        ss_date = item["DATPP"] == DBNull.Value ? null : String.Format("{0}", item["DATPP"]);
                        // The first counted row fixes the reference date and marks it unique, and
                        // any later row with another value clears the flag for good. The reference
                        // is taken again while it is still empty, so a leading row with no date
                        // does not stop a later common date from counting as unique. Example:
                        // dates (none, D, D) give true with D, while (D, E, D) give false.
                        if (String.IsNullOrEmpty(date))
                        {
                            IsUniqDate = true;
                            date = ss_date;
                        }
                        if (ss_date != date)
                        {
                            IsUniqDate = false;
                        }


                        ss_num = item["NUMPP"] == DBNull.Value ? null : String.Format("{0}", item["NUMPP"]);
                        // NUMPP follows the same uniqueness rule as DATPP above.
                        if (String.IsNullOrEmpty(nom))
                        {
                            IsUniqNom = true;
                            nom = ss_num;
                        }
                        if (ss_num != nom)
                        {
                            IsUniqNom = false;
                        }

                    }

                }


                // Setting these also turns Use_N52DESC_DAT and Use_N52DESC_NUM on for a shared
                // value and off for null.
                N52DESC_DAT = (IsUniqDate) ? date : null;

                N52DESC_NUM = (IsUniqNom) ? nom : null;
                // The amount covers only counted rows, and the currency shown is the last one
                // seen; with no counted rows the currency part is empty.
                discr = string.Format("Выделено {0} на сумму {1} {2}", SelectedNotMappedReestrs.Count, _summNotMappedReestr, valuta);

                SelectedNotMappedReestrIDList = sb.ToString();
                // An explicit notification is needed because the auto-property
                // SelectedNotMappedReestrIDList does not notify on its own.
                RaisePropertyChanged(() => SelectedNotMappedReestrIDList);
            }
            else
            {
                discr = String.Empty;
            }

            // The description is notified only when its text changes, so reselecting the same rows
            // raises nothing.
            if (discr != SelectedNotMappedReestrsDiscr)
            {
                SelectedNotMappedReestrsDiscr = discr;
                NotifyPropertyChanged(() => SelectedNotMappedReestrsDiscr);
            }
        }

        private string _n52descNum;
        /// <summary>
        /// Assigning a number sets Use_N52DESC_NUM to whether the value is non-null, so clearing
        /// the number turns the flag off. The flag can still be changed on its own afterwards.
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

                Use_N52DESC_NUM = (_n52descNum == null) ? false : true;

                RaisePropertyChanged(() => N52DESC_NUM);
            }
        }


        private bool _use_N52DESC_NUM;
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
        /// Same coupling as N52DESC_NUM: a non-null date turns Use_N52DESC_DAT on, and null turns
        /// it off.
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
                Use_N52DESC_DAT = (_n52desc_dat == null) ? false : true;
                RaisePropertyChanged(() => N52DESC_DAT);
            }
        }



        /// <summary>
        /// Snapshot of the PlatPor report's current parameters, taken each time
        /// PlatPorFilterReportParametrsString is assigned.
        /// </summary>
        private string _oldParamStr = "";


        private string _platPorFilterReportParametrsString = "";
        /// <summary>
        /// Unlike the Reestr filter, this setter raises no change notification. Only FindPlatPor
        /// applies the value, parsing it into the report before filling.
        /// </summary>
        public string PlatPorFilterReportParametrsString
        {
            get
            {
                return _platPorFilterReportParametrsString;
            }
            set
            {
                if (_platPorFilterReportParametrsString != value)
                {
                    _platPorFilterReportParametrsString = value;
                }
                // On the first assignment, reading NotMappedPlatPorReportContext creates that
                // context with the value just stored. PlatPorReportName must be non-blank by then,
                // because a null context throws on SqlCollection. The snapshot is taken on every
                // assignment, even when the text is unchanged.
                _oldParamStr = NotMappedPlatPorReportContext.SqlCollection.GetParametersString(false, false);

            }
        }

        private string _findClipReportName = "FindClipReport";
        /// <summary>
        /// Report name shared by ClipReportContext2 and RedyCydalixCollection. Each reads it once,
        /// when first built.
        /// </summary>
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
        /// Lazily built context for the ready-clip report, created with the FindClipParametrsString
        /// current at first read. FindClips re-parses that string before each fill, and OnEvent
        /// adds and removes rows in its SqlCollection directly.
        /// </summary>
        public RReportContext ClipReportContext2
        {
            get
            {
                if (_clipContext == null && !String.IsNullOrWhiteSpace(FindClipReportName))
                {
                    _clipContext = new RReportContext (FindClipReportName, FindClipParametrsString);
                    _clipContext.SelectedChanged += new SelectionChangedEventHandler(_clipContext_SelectedChanged);

                }
                return _clipContext;

            }
        }

        /// <summary>
        /// Passes the report's selection straight to SelectedRedyClips, which ExecSelClip and
        /// MakeHend act on.
        /// </summary>
        void _clipContext_SelectedChanged(object sender, EventArgs e)
        {
            SelectedRedyClips = _clipContext.SelectedItems;
        }

        private string _findClipParametrsString = "";
        /// <summary>
        /// Parameters for the ready-clip report. The next FindClips call picks up any change.
        /// </summary>
        public string FindClipParametrsString
        {
            get
            {
                return _findClipParametrsString;
            }
            set
            {
                _findClipParametrsString = value;
            }
        }

        private string _clipVisualReportName = "ClipVisual";
        public string ClipVisualReportName
        {
            get
            {
                return _clipVisualReportName;
            }
            set
            {
                _clipVisualReportName = value;
            }
        }

        private RReportContext _clipForAontext;
        /// <summary>
        /// Context for the grid of hand clips. Its items come from the filtered HandClips view
        /// instead of a query, so reading it also creates HandClipCollection and HandClips.
        /// </summary>
        public RReportContext ClipVisualReportContext
        {
            get
            {
                if (_clipForAontext == null && !String.IsNullOrWhiteSpace(ClipVisualReportName))
                {
                    _clipForAontext = new RReportContext(ClipVisualReportName)
                    {
                        DataGridItemsSource = HandClips
                    };

                    _clipForAontext.SelectedChanged += new SelectionChangedEventHandler(_clipForAontext_SelectedChanged);
                }
                return _clipForAontext;
            }
        }

        /// <summary>
        /// The hand-clip grid's selection becomes SelectedHandClips, which MakeRedy, MakeDeleted
        /// and BreakOutClip act on.
        /// </summary>
        void _clipForAontext_SelectedChanged(object sender, EventArgs e)
        {
            SelectedHandClips = _clipForAontext.SelectedItems;
        }

        private IList _selectedMappedPlatPor;
        /// <summary>
        /// Selected items of the mapped PlatPor list. RemovePlatPor casts each of them to
        /// IBaseRemittance and RBusinessObject.
        /// </summary>
        public IList SelectedMappedPlatPor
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
        /// The PlatPor selection handler sets this without a change notification; that handler
        /// notifies the description next to it by hand.
        /// </summary>
        public IList SelectedNotMappedPlatPor { get; set; }
        public string SelectedNotMappedPlatPorDiscr { get; set; }

        private IList _selectedMappedReestrs;
        /// <summary>
        /// Selected mapped Reestr items. RemoveReestr casts each of them to RPayRoll.
        /// </summary>
        public IList SelectedMappedReestrs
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



        private IList _selectedNotMappedReestrs;
        /// <summary>
        /// Written only by the Reestr selection handler. Unlike the other selection properties, its
        /// setter raises no change notification.
        /// </summary>
        public IList SelectedNotMappedReestrs
        {
            get
            {
                return _selectedNotMappedReestrs;
            }
            set
            {
                _selectedNotMappedReestrs = value;
                if (_selectedNotMappedReestrs != null && _selectedNotMappedReestrs.Count > 0)
                {
                    decimal result = Convert.ToDecimal(
                    ObjectHelper.GetSubItem(this._selectedNotMappedReestrs[0], "N12REID"));
                }
            }
        }

        public string SelectedNotMappedReestrsDiscr { get; set; }

        private RClip _clip;

        /// <summary>
        /// Holds the clip that the link actions work on. Assigning a different clip, or any value
        /// while none is held, clears both mapped-item selections so they are not applied to the
        /// new clip. The comparison uses RClip.Equals, so assigning an equal clip keeps the
        /// selections.
        /// </summary>
        public RClip SelectedHandClip
        {
            get
            {
                return _clip;
            }
            set
            {
                if (_clip == null || !_clip.Equals(value))
                {
                    _clip = value;

                    SelectedMappedReestrs = null;
                    SelectedMappedPlatPor = null;
                }
            }
        }

        private decimal _summReestr;
        /// <summary>
        /// Setting either sum also notifies Differense, which is computed on read and has no
        /// setter.
        /// </summary>
        public decimal SummReestr
        {
            get
            {
                return _summReestr;
            }
            set
            {
                _summReestr = value;
                RaisePropertyChanged(() => SummReestr);
                RaisePropertyChanged(() => Differense); 
            }
        }



        private decimal _summPlat;
        public decimal SummPlatPor
        {
            get
            {
                return _summPlat;
            }
            set
            {
                _summPlat = value;
                RaisePropertyChanged(() => SummPlatPor);
                RaisePropertyChanged(() => Differense); 
            }
        }

        public decimal Differense
         {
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


        private string _summReestrDescr;
        /// <summary>
        /// Also receives the currency-mismatch text from the PlatPor selection handler, not only
        /// from the Reestr one.
        /// </summary>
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

        /// <summary>
        /// NotMappedPlatPorReportContext uses this report name, and so do log messages about
        /// missing columns. The context reads it once, when built.
        /// </summary>
        private string _platPorReportName = "NotComparatedPlatPor";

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
        /// Built on first read from PlatPorReportName and PlatPorFilterReportParametrsString, with
        /// the selection handler attached once. It is null while the report name is blank.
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
        /// Mirrors the Reestr handler on the PlatPor side: it totals N52SUM over rows that have a
        /// sum and checks that their currencies agree. It builds no ID list and looks at no dates
        /// or numbers. The total appears only in the description and is not stored in a field.
        /// Example: two rows of 150 and 250 in one currency give a description with count 2 and
        /// amount 400.
        /// </summary>
        void _notMappedPlatPorReportContext_SelectionChanged(object sender, EventArgs e)
        {
            SelectedNotMappedPlatPor = _notMappedPlatPorReportContext.SelectedItems;
            string discr;
            if (SelectedNotMappedPlatPor != null)
            {
                decimal summ = 0;
                string valuta = string.Empty;
                foreach (CYDALIXDataRowWrapper item in SelectedNotMappedPlatPor)
                {
                    object o = item["N52SUM"];
                    if (o != DBNull.Value && o != null)
                    {
                        summ += Convert.ToDecimal(o);
                        // The currency is read through ToString without a DBNull check, so a
                        // DBNull value becomes an empty string.
                        string s_val = ((Object)item["VALUTA"]).ToString();
                        if (!String.IsNullOrEmpty(valuta) && valuta != s_val)
                        {
                            // On a mismatch the handler returns early and leaves
                            // SelectedNotMappedPlatPorDiscr at its previous text.
                            SummReestrDescr = "Выбраны в разной валюте!";
                            return;
                        }

                        valuta = s_val;
                    }
                }

                discr = string.Format("Выделено {0} на cумму {1} {2}", SelectedNotMappedPlatPor.Count, summ, valuta);
            }
            else
            {
                discr = String.Empty;
            }

            if (discr != SelectedNotMappedPlatPorDiscr)
            {
                SelectedNotMappedPlatPorDiscr = discr;
                NotifyPropertyChanged(() => SelectedNotMappedPlatPorDiscr);
            }
        }

        private ObservableCollection<RClip> _clipCollection;
        /// <summary>
        /// Created empty on first read. The CollectionChanged subscription made here validates
        /// every clip added later, whether by CreateClip, FindClip or OnEvent.
        /// </summary>
        public ObservableCollection<RClip> HandClipCollection
        {
            get
            {
                if (_clipCollection == null)
                {
                    _clipCollection = new ObservableCollection<RClip>();

                    foreach (var item in _clipCollection)
                    {
                        SaveAndSetClipErrors(item, false);
                    }

                    _clipCollection.CollectionChanged += _clipCollection_CollectionChanged;
                }
                return _clipCollection;
            }
        }

        /// <summary>
        /// Runs SaveAndSetClipErrors without saving for each added clip, so TestClip attaches its
        /// errors as soon as the clip appears. Removals carry no NewItems and are ignored; an
        /// insert, as in OnEvent's replacement, validates the inserted clip.
        /// </summary>
        private void _clipCollection_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null)
            {
                foreach (RClip item in e.NewItems)
                {
                    SaveAndSetClipErrors(item, false);
                }
            }
        }

        private IList _selectedHandClips;
        public IList SelectedHandClips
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

        private RListCollectionView _handClips;
        /// <summary>
        /// Filtered view over HandClipCollection that uses HandFilter. Methods that change clip
        /// states call Refresh on it afterwards so the filter is applied again and clips leaving
        /// the editable states drop out of the grid.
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
        /// Shows only RClip items whose RState is InProcess, ServiceFailure or None and that are
        /// not blocked. Ready clips and anything that is not an RClip are hidden.
        /// </summary>
        private bool HandFilter(object obj)
        {
            if (obj is RClip)
            {
                var clip = obj as RClip;
                if (clip.RState == RClipStates.InProcess || clip.RState == RClipStates.ServiceFailure || clip.RState == RClipStates.None)
                {
                    if (clip.IsBlocked)
                    {
                        return false;
                    }
                    return true;
                }
            }
            return false;
        }
        private IList _selectedRedyClips;
        /// <summary>
        /// Selection in the ready-clip report. Its items are report rows whose Value is a clip ID,
        /// which is how MakeHend and RunExec read them.
        /// </summary>
        public IList SelectedRedyClips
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
        /// Accepts an unblocked RClip whose State is the same object that the clip's metadata
        /// returns for the Ready state ID. Other objects and blocked clips are rejected.
        /// </summary>
        private bool RedyFilter(object obj)
        {
            RClip clip = obj as RClip;
            if (clip != null && clip.State == clip.MetadataObject.ApplicationStates.FindByApplicationStateID((int)RClipStates.Ready))
            {
                if (clip.IsBlocked)
                {
                    return false;
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Maps a clip ID to the moment OnEvent last replaced that clip after a change from another
        /// workstation. Events for that ID that arrive within a minute of it are skipped.
        /// </summary>
        private Dictionary<decimal, DateTime> dict = new Dictionary<decimal, DateTime>();

        /// <summary>
        /// Stores the operating date as text for display. The report contexts and collections are
        /// built on first access, not here.
        /// </summary>
        public AdvMappingPlatPorAndReestrModel(IActivity activity)
            : base(activity)
        {
            Date = String.Format("{0:dd.MM.yyyy}", REnvironment.Current.OperDate);
        }

        /// <summary>
        /// Requires SelectedHandClip to be set beforehand. It only assigns the owner from the given
        /// organisation ID and does not save.
        /// </summary>
        public void InitNew(decimal clientOrgID)
        {
            SelectedHandClip.Owner = new RLegalUnit(clientOrgID);
        }

        private ICommand _deleteCommand;
        /// <summary>
        /// Command that deletes the selected clip, enabled only while CanDelete holds.
        /// </summary>
        public ICommand DeleteCommand
        {
            get
            {
                if (_deleteCommand == null)
                {
                    _deleteCommand = new RDelegateCommand(() => DeleteAllAndClose(), () => CanDelete());
                }
                return _deleteCommand;
            }
        }

        /// <summary>
        /// Deleting is offered only for a selected clip whose New flag is false.
        /// </summary>
        protected bool CanDelete()
        {
            return (SelectedHandClip != null && !SelectedHandClip.New);
        }


        /// <summary>
        /// After the user confirms, deletes the selected clip in one transaction and terminates the
        /// activity once the commit has returned. Any exception becomes a SYS_ERROR entry, after
        /// which Rollback is called and the errors are shown. The provider is returned to the pool
        /// on both paths.
        /// </summary>
        private void DeleteAllAndClose()
        {
            if (MessageBox.Show("Удалить текущую папку ?", "Удаление ", MessageBoxButton.OKCancel) == MessageBoxResult.OK)
            {
                IRSaveProvider saveProvider = REnvironment.Current.SaveProviderPool.GetProvider();
                RErrorCollection errors = new RErrorCollection();
                try
                {
                    saveProvider.BeginTransaction(((RBasePhaseActivity)Activity).ScriptState);
                    SelectedHandClip.Delete(saveProvider);
                    saveProvider.Commit();
                    Activity.Terminate();
                }
                catch (Exception e)
                {
                    errors.Add(new RError("SYS_ERROR", e.ToString()));
                }
                if (!errors.IsEmpty)
                {
                    saveProvider.Rollback();
                    REnvironment.Current.ValidateResultForm.ShowErrors(errors);
                }

                REnvironment.Current.SaveProviderPool.ReleaseProvider(saveProvider);
            }
        }

        private ICommand _avtionCommand;
        /// <summary>
        /// String-keyed command: the CommandParameter text selects both the availability rule in
        /// CanAction and the handler in Action, so a new action needs a matching case in each.
        /// </summary>
        public ICommand ActionCommand
        {
            get
            {
                if (_avtionCommand == null)
                {
                    _avtionCommand = new RDelegateCommand((x) => Action(x), (x) => CanAction(x));
                }
                return _avtionCommand;
            }
        }

        /// <summary>
        /// Returns whether the action named by the parameter's text may run with the current
        /// selections. Unknown names and a null parameter give false, and most cases need a
        /// non-empty selection in the list the action works on.
        /// </summary>
        protected bool CanAction(object obj)
        {

            if (obj != null)
            {
                string sObj = obj.ToString();
                switch (sObj)
                {
                    case "AddPlatPor":
                        // AddPlatPor needs a manually sourced clip and is allowed when CanFindClip
                        // finds no clip ID. CanFindClip stops with false at the first row whose
                        // N52STAT equals the Failure state, so such a row ahead of the linked ones
                        // also allows it.
                        if (SelectedNotMappedPlatPor != null && SelectedNotMappedPlatPor.Count > 0 && SelectedHandClip != null && SelectedHandClip.ClipSource == ClipSource.Manual)
                        {
                            return !CanFindClip(SelectedNotMappedPlatPor, PlatPorReportName, (int)Business.Document.RClipStates.Failure);
                        }
                        break;
                    case "RemovePlatPor":
                        if (SelectedMappedPlatPor != null && SelectedMappedPlatPor.Count > 0 && SelectedHandClip != null)
                        {
                            return true;
                        }
                        break;
                    case "AddReestr":
                        // A Reestr row that already points to a clip blocks AddReestr.
                        if (SelectedNotMappedReestrs != null && SelectedNotMappedReestrs.Count > 0 && SelectedHandClip != null)
                            return !CanFindClip(SelectedNotMappedReestrs, ReestrReportName);
                        break;
                    case "RejectReestr":
                        // Rejecting works on exactly one selected Reestr row.
                        if (SelectedNotMappedReestrs != null && SelectedNotMappedReestrs.Count == 1)
                        {
                            return true;
                        }
                        break;
                    case "FindClipByReestr":
                    case "FindClipByReestrAndAdd":
                        // Finding clips is possible when at least one selected row carries a
                        // non-empty N42DOID.
                        return CanFindClip(SelectedNotMappedReestrs, ReestrReportName);

                    case "FindClipByPlatPor":
                    case "FindClipByPlatPorAndAdd":
                        return CanFindClip(SelectedNotMappedPlatPor, PlatPorReportName);

                    case "RemoveReestr":
                        if (SelectedMappedReestrs != null && SelectedMappedReestrs.Count > 0 && SelectedHandClip != null)
                        {
                            return true;
                        }
                        break;
                    case "FindPlatPorByReestrs":
                        if (!string.IsNullOrWhiteSpace(SelectedNotMappedReestrIDList))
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
                        // ExecAllClip needs the ready-clip report to be built and to hold at least
                        // one row.
                        if (ClipReportContext2 != null && ClipReportContext2.SqlCollection != null && ClipReportContext2.SqlCollection.Count > 0)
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
                        // CreateClip is enabled when either unmatched report holds rows. Reading
                        // the two properties also builds their contexts.
                        if (NotMappedPlatPorReportContext != null && NotMappedReestrReportContext != null)
                        {
                            if (NotMappedPlatPorReportContext.SqlCollection != null && NotMappedReestrReportContext.SqlCollection != null)
                            {
                                if (NotMappedPlatPorReportContext.SqlCollection.Count > 0 || NotMappedReestrReportContext.SqlCollection.Count > 0)
                                    return true;
                            }
                        }
                        break;
                    case "MakeDeleted":
                        // A clip can be marked deleted only while it has no Reestr and no PlatPor
                        // links. One linked clip disables the action for the whole selection.
                        if (SelectedHandClips != null && SelectedHandClips.Count > 0)
                        {
                            foreach (RClip item in SelectedHandClips)
                            {
                                if (item.ReestrCollection.Count != 0 || item.PlatPorCollection.Count != 0)
                                    return false;
                            }
                            return true;
                        }
                        break;
                    case "MakeRedy":
                        if (SelectedHandClips != null && SelectedHandClips.Count > 0)
                        {
                            // Every selected clip must be valid before any of them can move to
                            // Ready.
                            foreach (RClip item in SelectedHandClips)
                            {
                                if (item.IsValid == false)
                                    return false;
                            }
                            return true;
                        }
                        break;


                    case "MakeHend":
                        if (SelectedRedyClips != null && SelectedRedyClips.Count > 0)
                        {
                            return true;
                        }
                        break;
                    case "AssignToCalculation":
                        // Needs at least one selected Reestr row with an empty PP_SEID, as checked
                        // by ExsistClipInSelected.
                        if (SelectedNotMappedReestrs != null && SelectedNotMappedReestrs.Count > 0)
                        {
                            return ExsistClipInSelected();
                        }
                        break;
                    case "FindRedyClips":
                    case "FindRedyClipsAndAdd":
                        return true;

                }
            }

            return false;
        }

        /// <summary>
        /// Returns true as soon as one selected Reestr row has a blank PP_SEID. The value is
        /// formatted through String.Format, so DBNull and null both read as empty. If the column is
        /// missing, the exception is swallowed and the answer is false.
        /// </summary>
        private bool ExsistClipInSelected()
        {
            bool res = false;
            try
            {

                foreach (CYDALIXDataRowWrapper item in SelectedNotMappedReestrs)
                {
                    string v = string.Format("{0}", item.Row["PP_SEID"]);
                    if (string.IsNullOrWhiteSpace(v))
                    {
                        res = true;
                        break;
                    }
                }

            }
            catch (Exception)
            {
                return false;
            }

            return res;
        }

        /// <summary>
        /// Scans the selected rows in order and returns true at the first row with a non-empty
        /// N42DOID, meaning the row is already linked to a clip. When a state is given, a row whose
        /// N52STAT, formatted as a whole number, equals it ends the scan with false before its
        /// N42DOID is checked. A missing column is logged and also gives false, as does a null or
        /// empty selection. Example: with state 3, rows (N52STAT 1, N42DOID 10) then (N52STAT 3)
        /// give true at the first row.
        /// </summary>
        private bool CanFindClip(IList selected, string repName, int? state = null)
        {
            if (selected != null)
            {
                foreach (CYDALIXDataRowWrapper item in selected)
                {
                    try
                    {
                        if (state.HasValue)
                        {
                            object rowState = item["N52STAT"];

                            if (rowState != DBNull.Value && String.Format("{0:N0}", rowState) == state.ToString())
                                return false;
                        }
                        object clipId = item.Row["N42DOID"];

                        if (clipId != DBNull.Value && clipId != null && !string.IsNullOrEmpty(clipId.ToString())) return true;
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
        /// Dispatches the action named by the parameter's text. Any exception from a handler is
        /// caught here and shown together with the action name.
        /// </summary>
        private void Action(object obj)
        {
            if (obj != null)
            {
                string par = obj.ToString();
                try
                {
                    switch (par)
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
                        // MakeRedy is handled inline. One provider serves all selected clips, but
                        // each clip gets its own transaction, so a failure rolls back and reports
                        // only that clip and the loop goes on. The final Refresh makes HandFilter
                        // hide the clips now in Ready.
                        case "MakeRedy":
                            IRSaveProvider sp = REnvironment.Current.SaveProviderPool.GetProvider();
                            foreach (RClip clip in SelectedHandClips)
                            {
                                try
                                {
                                    clip.State = clip.MetadataObject.ApplicationStates.FindByApplicationStateID((int)RClipStates.Ready);
                                    sp.BeginTransaction(ScriptState);
                                    clip.Save(sp);
                                    sp.Commit();
                                }
                                catch (Exception ex)
                                {
                                    sp.Rollback();
                                    REnvironment.Current.ShowExceptionMessage("Ошибка сохранения папки " + clip.ID, ex);
                                }
                            }
                            REnvironment.Current.SaveProviderPool.ReleaseProvider(sp);
                            HandClips.Refresh();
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
                    REnvironment.Current.ShowExceptionMessage("Ошибка выполнения команды " + par, ex);
                }

            }
        }



        /// <summary>
        /// Moves the clips in the ready-clip selection back to InProcess. Each clip is loaded fresh
        /// from the row's Value rather than taken from HandClipCollection. Only a Ready, unblocked
        /// clip is changed, each in its own transaction on a shared provider. Any other clip adds a
        /// line naming its blocking operation and that operation's user, or its current state, to
        /// one message shown after the loop. Example: three rows with one blocked clip give two
        /// saves and one message line.
        /// </summary>
        private void MakeHend()
        {
            
            IRSaveProvider sp = REnvironment.Current.SaveProviderPool.GetProvider();
            StringBuilder errStr = new StringBuilder();
            foreach (CYDALIXDataRowWrapper item in SelectedRedyClips)
            {
                try
                {
                    
                    var clip = new RClip(Convert.ToDecimal(item.Value));
                    if (clip.RState == RClipStates.Ready && !clip.IsBlocked)
                    {
                        clip.SetState(RClipStates.InProcess);
                        sp.BeginTransaction(ScriptState);
                        clip.Save(sp);
                        sp.Commit();
                    }
                    else
                    {
                        var o = clip.GetBlockingOperation();
                        if(o!=null)
                        {
                            errStr.AppendFormat("Папка  ID={0} блокирована операцией {1} запущенной {2}.{3}", clip.ID, o.ID, o.User.Name, Environment.NewLine);

                        }
                        else
                        {
                            errStr.AppendFormat("Папка  ID={0} в статусе  {1} .{2}", clip.ID, clip.RState, Environment.NewLine);
                            
                        }
                    }
                }
                catch (Exception ex)
                {
                    sp.Rollback();
                    REnvironment.Current.ShowExceptionMessage("Ошибка сохранения папки " + item.Value, ex);
                }

            }

            REnvironment.Current.SaveProviderPool.ReleaseProvider(sp);
            HandClips.Refresh();

            if (errStr.Length > 0)
            {
                REnvironment.Current.ShowExceptionMessage("Нельзя изменить статус" + Environment.NewLine + errStr, null);
            }


        }

        /// <summary>
        /// Reloads the ready-clip report from FindClipParametrsString after resetting its
        /// parameters. The add flag is passed negated as Fill's second argument, so FindRedyClips
        /// passes true there and FindRedyClipsAndAdd passes false.
        /// </summary>
        private void FindClips(bool add)
        {
            if (ClipReportContext2 != null)
            {
                ClipReportContext2.SqlCollection.Parameters.Reset(true);
                ClipReportContext2.SqlCollection.ParseParametersString(FindClipParametrsString);
                ClipReportContext2.SqlCollection.Fill(true, !add);
            }
        }

        /// <summary>
        /// clear is true for FindClipByReestr, and false for FindClipByReestrAndAdd, which keeps
        /// the clips already in the hand list.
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
        /// Loads into HandClipCollection every clip referenced by the selected rows, optionally
        /// clearing the list first. A row's N42DOID may hold several comma-separated IDs: "12,15"
        /// loads clips 12 and 15 unless a clip with that ID is already in the list. Blank pieces
        /// and pieces that are not decimal numbers are skipped. Each added clip is validated
        /// through the CollectionChanged handler.
        /// </summary>
        private void FindClip(bool clear, IList selectedList, string repName)
        {
            if (clear)
            {
                HandClipCollection.Clear();
            }

            if (selectedList != null && selectedList.Count > 0)
            {
                foreach (CYDALIXDataRowWrapper item in selectedList)
                {
                    try
                    {
                        object N42DOID_val = item.Row["N42DOID"];

                        if (N42DOID_val != DBNull.Value)
                        {

                            REnvironment.Current.Protocol.PutDebugMessage("Ищем папкуb " + N42DOID_val + " в коллекции папок (верхний правый угол)");

                            string[] ids = N42DOID_val.ToString().Split(',');
                            foreach (string s in ids)
                            {
                                decimal outVal;
                                 
                                if (!string.IsNullOrWhiteSpace(s) && decimal.TryParse(s, out outVal))
                                {
                                    var  itPresented = FindClipInHandClips(outVal);
                                    if (itPresented==null)
                                    {
                                            REnvironment.Current.Protocol.PutDebugMessage("Не  нашли ");

                                            RClip clip = new RClip(outVal);

                                            HandClipCollection.Add(clip);
                                            REnvironment.Current.Protocol.PutDebugMessage("Загрузили по идентификатору " + outVal + " папку в статусе " + clip.RState+ " IsBlocked="+clip.IsBlocked);
                                        }
                                    else
                                    {
                                        REnvironment.Current.Protocol.PutDebugMessage("Нашли  она в статусе " + itPresented.RState);

                                    }
                                }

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
        /// Starts one service bank operation for all selected Reestr rows. Each row becomes a draft
        /// document with N12REID as its primary object of base type 206. When N42DOID can be read
        /// and converted, it becomes a secondary object of base type 604; otherwise the secondary
        /// fields stay unset and the row is still included. Only a missing typical operation is
        /// handled here; other exceptions reach the catch in Action.
        /// </summary>
        private void AssignToCalculation()
        {
            RNamedNullableValueList par = new RNamedNullableValueList();
            List<IDraftOperationDocument> clips = new List<IDraftOperationDocument>();
            foreach (var item in SelectedNotMappedReestrs)
            {
                RDraftOperationDocument d = new RDraftOperationDocument();
                d.PrimaryObjectID = Convert.ToDecimal(ObjectHelper.GetSubItem(item, "N12REID"));
                d.PrimaryObjectBaseTypeID = 206;
                try
                {
                    d.SecondaryObjectID = Convert.ToDecimal(ObjectHelper.GetSubItem(item, "N42DOID"));
                    d.SecondaryObjectBaseTypeID = 604;
                }
                catch { }
                clips.Add(d);
            }

            try
            {
                ITypicalOperation op = new TypicalObjectsManager().GetTypicalOperation(TypicalOperationSystemName.AssignRegistryToCalculationWithCreatingDocument);
                base.OperationEngineHelper.StartServiceBankOperation(this, op, par, clips);
            }
            catch (RTypicalOperationNotFoundException ex)
            {
                REnvironment.Current.ShowExceptionMessage(ex.Message, null);
                return;
            }
        }

        /// <summary>
        /// Locks or unlocks the form while child operations run. It sets the activity's non-public
        /// IsWaiting member through reflection, sets the long-action flag, and shows a waiting text
        /// that is cleared on unlock.
        /// </summary>
        void SetFormDisabled(bool disabled)
        {
            ObjectHelper.SetSubItem(Activity as RBaseVisualActivity, "IsWaiting", disabled, BindingFlags.Instance | BindingFlags.NonPublic);
            IsLongAction = disabled;
           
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
        /// Callback for a finished child activity. Each call lowers the running-operation count,
        /// and the call that brings it to zero unlocks the form and re-runs the Reestr search so
        /// the list is reloaded.
        /// </summary>
        void terminateCollBack(IActivity sender)
        {
            this._startedOperationCount--;
            if (this._startedOperationCount == 0)
            {
                this.SetFormDisabled(false);
                FindReestrs();
            }
        }



        private void Refresh()
        {

        }

        

        /// <summary>
        /// Resets the Reestr report parameters, applies the current filter string and refills.
        /// Reading the context builds it on first use, so ReestrReportName must be non-blank.
        /// </summary>
        private void FindReestrs()
        {
            NotMappedReestrReportContext.SqlCollection.Parameters.Reset(true);
            NotMappedReestrReportContext.SqlCollection.ParseParametersString(_reestrFilterReportParametrsString);
            NotMappedReestrReportContext.SqlCollection.Fill();
        }

        /// <summary>
        /// Creates an unsaved InProcess clip whose name is the first 30 characters of a new GUID in
        /// its default hyphenated form: four full groups, their hyphens, and the first six of the
        /// last twelve hex digits. Adding it to HandClipCollection validates it.
        /// SaveAndSetClipErrors then saves it if it needs saving and validates it again with its
        /// current ID.
        /// </summary>
        private void CreateClip()
        {
            RClip draf = new RClip() { New = true };
            draf.SetState(RClipStates.InProcess);
            draf.Name = Guid.NewGuid().ToString().Substring(0, 30);

            HandClipCollection.Add(draf);
            SaveAndSetClipErrors(draf,true);

            HandClips.Refresh();
        }

        /// <summary>
        /// Sets the Deleted state on each selected clip and deletes it, one transaction per clip on
        /// a shared provider. The first failure stops the loop, rolls back the open transaction and
        /// is shown; clips handled before it stay deleted. The refresh afterwards lets HandFilter
        /// hide them.
        /// </summary>
        private void DeleteClip()
        {
            IRSaveProvider sp = REnvironment.Current.SaveProviderPool.GetProvider();
            List<RClip> todel = new List<RClip>();
            try
            {
                foreach (RClip item in SelectedHandClips)
                {
                    item.State = item.MetadataObject.ApplicationStates.FindByApplicationStateID((int)RClipStates.Deleted);
                    item.SetNeedToSave();
                    sp.BeginTransaction(ScriptState);
                    item.Delete(sp);
                    sp.Commit();
                }
            }
            catch (Exception ex)
            {
                if (sp.IsTransactionActive)
                {
                    sp.Rollback();
                }
                REnvironment.Current.ShowExceptionMessage("Ошибка удаления папок ", ex);
            }
            REnvironment.Current.SaveProviderPool.ReleaseProvider(sp);
            foreach (RClip item in todel)
            {
                HandClipCollection.Remove(item);
            }
            HandClips.Refresh();
        }

        /// <summary>
        /// Sets the Deleted flag and the Deleted state on each selected clip and saves it rather
        /// than calling Delete, giving each clip its own provider and transaction. A failed save is
        /// rolled back and shown, and the loop goes on with the next clip.
        /// </summary>
        private void BreakOutClip()
        {
            foreach (RClip item in SelectedHandClips)
            {
                item.Deleted = true;
                item.State = item.MetadataObject.ApplicationStates.FindByApplicationStateID((int)RClipStates.Deleted);
                item.SetNeedToSave();
                IRSaveProvider saveProvider = REnvironment.Current.SaveProviderPool.GetProvider();
                saveProvider.BeginTransaction(ScriptState);
                try
                {
                    item.Save(saveProvider);
                    saveProvider.Commit();
                }
                catch (Exception ex)
                {
                    saveProvider.Rollback();
                    ShowErrors(ex);
                }
                REnvironment.Current.SaveProviderPool.ReleaseProvider(saveProvider);
            }
            HandClips.Refresh();
        }

        /// <summary>
        /// Runs the calculation operation over every row of the ready-clip report and accepts only
        /// clips whose state value is 2.
        /// </summary>
        private void ExecAllClip()
        {

            RunExec(ClipReportContext2.SqlCollection, 2);
        }

        /// <summary>
        /// Wraps RunOperation for clip rows, using base type 604 and the
        /// AssignUnitsToCalculationWithCreatingDocument operation.
        /// </summary>
        private void RunExec(System.Collections.IEnumerable items, int expState)
        {

            RunOperation(items, Business.TypeManager.TypicalOperationSystemName.AssignUnitsToCalculationWithCreatingDocument, 604, expState);
        }

        /// <summary>
        /// Starts a typical operation separately for each acceptable row. Each row's Value becomes
        /// the primary object ID of a draft document with the given base type. For type 604 the row
        /// is loaded as an RClip to check blocking and state; for other types a new RObject serves
        /// the blocking check. Rows that are blocked, whose blocking lookup fails, or whose clip
        /// state differs from expState are left out and listed in a message shown after the
        /// operations start. Example: three clip rows, one blocked and one in another state, start
        /// one operation and report two lines.
        /// </summary>
        private void RunOperation(System.Collections.IEnumerable items, QUARATOR.Business.TypeManager.TypicalOperationSystemName systemName, decimal type, int expState)
        {
            try
            {
                StringBuilder errStr = new StringBuilder();
                RNamedNullableValueList par = new RNamedNullableValueList();
                List<IDraftOperationDocument> clips = new List<IDraftOperationDocument>();

                foreach (CYDALIXDataRowWrapper item in items)
                {
                    RDraftOperationDocument d = new RDraftOperationDocument();
                    d.PrimaryObjectID = Convert.ToDecimal(item.Value);
                    d.PrimaryObjectBaseTypeID = (long)Convert.ToDecimal(type);
                    int stat = -1;
                    RObject ro;
                    string objDescr;
                    if (type == 604)
                    {
                        RClip clip = new RClip(d.PrimaryObjectID);
                        stat = (int)clip.RState;
                        ro = clip;
                        objDescr = "папка";
                    }
                    else
                    {
                        ro = new RObject();
                        objDescr = "реестр";
                    }
                    bool isBlocked = false;
                    try
                    {
                        isBlocked = ro.IsBlocked;
                        if (isBlocked == true)
                        {

                            var op = ro.GetBlockingOperation();

                            errStr.AppendFormat("Объект {0} ID={1} блокирован операцией {2} запущенной {3}.{4}", objDescr, ro.ID, op.ID, op.User.Name, Environment.NewLine);
                        }
                    }
                    catch (Exception)
                    {
                        errStr.AppendFormat("Объект {0} ID={1} ошибка получения блокирующей операции{2}.", objDescr, ro.ID, Environment.NewLine);
                        isBlocked = true;
                    }


                    if (isBlocked == false)
                    {
                        // The state check applies only to type 604, so the expState of -1 that
                        // RejectReestr passes is never compared.
                        if (type == 604 && stat != expState)
                        {
                            errStr.AppendFormat("Объект {0} ID={1} имеет статус {2}.{3}", objDescr, ro.ID, ((Business.Document.RClipStates)stat), Environment.NewLine);


                        }
                        else
                        {
                            clips.Add(d);
                        }
                    }
                }

                try
                {
                    ITypicalOperation op = new TypicalObjectsManager().GetTypicalOperation(systemName);

                    if (clips.Count != 0)
                    {
                        // Each document gets its own single-item list, so every row starts its own
                        // operation rather than one operation covering all rows.
                        foreach (var c in clips)
                        {
                            var l = new List<IDraftOperationDocument> { c };
                            base.OperationEngineHelper.StartBankOperation(op.ID, l, par);

                        }
                    }
                    if (errStr.Length > 0)
                    {
                        REnvironment.Current.ShowExceptionMessage("Операция по этим объектам не может быть запущена!!" + Environment.NewLine + errStr, null);
                    }
                }
                catch (RTypicalOperationNotFoundException ex)
                {
                    ShowErrors(ex);
                }



            }
            catch (RTypicalOperationNotFoundException ex)
            {
                ShowErrors(ex);
            }
        }

        /// <summary>
        /// Runs the calculation operation for the selected ready-clip rows and requires the Ready
        /// state.
        /// </summary>
        private void ExecSelClip()
        {
            RunExec(SelectedRedyClips, (int)Business.Document.RClipStates.Ready);
        }

        /// <summary>
        /// Search by filter: resets the parameters and clears any REID values left from a search by
        /// Reestrs so they do not narrow this one. It then applies the filter string, refills, and
        /// marks the result as filter-based.
        /// </summary>
        private void FindPlatPor()
        {
            NotMappedPlatPorReportContext.SqlCollection.Parameters.Reset(false);
            NotMappedPlatPorReportContext.SqlCollection.Parameters["REID"].ValuesToNull();
            NotMappedPlatPorReportContext.SqlCollection.ParseParametersString(_platPorFilterReportParametrsString);
            NotMappedPlatPorReportContext.SqlCollection.Fill();
            FindPPByFilterExec = true;
        }

        /// <summary>
        /// Search by the selected Reestrs: the comma list built by the selection handler is parsed
        /// into REID, e.g. "REID=  5,7", on top of the reset parameters.
        /// </summary>
        private void FindPlatPorByReestrs()
        {
            NotMappedPlatPorReportContext.SqlCollection.Parameters.Reset(false);
            NotMappedPlatPorReportContext.SqlCollection.ParseParametersString("REID=  " + SelectedNotMappedReestrIDList);
            NotMappedPlatPorReportContext.SqlCollection.Fill();
            FindPPByReestrExec = true;
        }


        /// <summary>
        /// Rejects the selected Reestr rows through the REJECT_REESTR operation with base type 206.
        /// Any non-blank CAN_REJECT value counts as a reason against rejecting; all reasons are
        /// shown together and nothing is started. A missing CAN_REJECT column is logged and also
        /// stops the action, whereas canAddAdv lets its action go on in that case.
        /// </summary>
        private void RejectReestr()
        {
            StringBuilder whyIsString = new StringBuilder();
            try
            {
                foreach (CYDALIXDataRowWrapper item in SelectedNotMappedReestrs)
                {
                    object o = item.Row["CAN_REJECT"];
                    if (o != DBNull.Value)
                    {
                        if (!String.IsNullOrWhiteSpace(o.ToString()))
                        {
                            whyIsString.AppendLine(o.ToString());
                        }

                    }


                }
                if (whyIsString.Length > 0)
                {
                    MessageBox.Show(whyIsString.ToString(), "Нельзя отклонять ", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }
            }
            catch (Exception)
            {
                REnvironment.Current.Protocol.PutExceptionMessage(new Exception("в отчете " + ReestrReportName + " отсутствует колонка CAN_REJECT"));
                return;

            }

            RunOperation(SelectedNotMappedReestrs, Business.TypeManager.TypicalOperationSystemName.REJECT_REESTR, 206, -1);
        }

        /// <summary>
        /// Links every selected Reestr row to the selected clip by N12REID, then sets the clip to
        /// InProcess and saves and validates it. The selection is copied first, so the loop is not
        /// disturbed if the selection list changes while links are added. A row whose ID cannot be
        /// read shows a message and is skipped.
        /// </summary>
        private void AddReestr()
        {
            try
            {
                List<CYDALIXDataRowWrapper> listClone = new List<CYDALIXDataRowWrapper>(0);
                foreach (CYDALIXDataRowWrapper item in SelectedNotMappedReestrs)
                {
                    listClone.Add(item);
                }

                foreach (CYDALIXDataRowWrapper item in listClone)
                {
                    try
                    {
                        decimal idd = Convert.ToDecimal(item.Row["N12REID"]);
                        SelectedHandClip.AddLinkN12(idd, 0);
                    }
                    catch (Exception)
                    {
                        REnvironment.Current.ShowExceptionMessage("не заполнено поле N12REID", null);
                    }
                }
                SelectedHandClip.SetState(RClipStates.InProcess);
                SaveAndSetClipErrors(SelectedHandClip, true);
                
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }
        }

        /// <summary>
        /// Marks the link of each selected mapped Reestr as deleted through MakeDeleted12, working
        /// over a copy of the selection. The clip is then saved and revalidated once for all of
        /// them.
        /// </summary>
        private void RemoveReestr()
        {
            List<RPayRoll> checkedItems = new List<RPayRoll>();
            foreach (RPayRoll item in SelectedMappedReestrs)
            {
                checkedItems.Add(item);
            }
            foreach (RPayRoll item in checkedItems)
            {
                SelectedHandClip.MakeDeleted12(item.ID);
            }
            SaveAndSetClipErrors(SelectedHandClip, true);
        }

        /// <summary>
        /// After canAddAdv allows it, links every selected PlatPor row to the selected clip by its
        /// N52SEID and N52OBTP values, read through RMappingPlatPorAndReestrModel.GetRowField. If
        /// either field cannot be read for a row, the method returns at once. Links already added
        /// for earlier rows stay on the clip, but the state change and save below are skipped.
        /// </summary>
        private void AddPlatPor()
        {
            if (canAddAdv())
            {
                try
                {


                    List<CYDALIXDataRowWrapper> listClone = new List<CYDALIXDataRowWrapper>(0);
                    foreach (CYDALIXDataRowWrapper item in SelectedNotMappedPlatPor)
                    {
                        listClone.Add(item);
                    }

                    foreach (CYDALIXDataRowWrapper item in listClone)
                    {
                        decimal id_platpor;
                        if (!RMappingPlatPorAndReestrModel.GetRowField(item, "N52SEID", out id_platpor))
                        {
                            return;
                        }
                        decimal advpaymeheTypeId;
                        if (!RMappingPlatPorAndReestrModel.GetRowField(item, "N52OBTP", out advpaymeheTypeId))
                        {
                            return;
                        }
                        SelectedHandClip.AddLinkn52(id_platpor, advpaymeheTypeId);
                    }

                    SelectedHandClip.SetState(RClipStates.InProcess);
                    SaveAndSetClipErrors(SelectedHandClip, true);
                    
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.ToString());
                }
            }
        }

        /// <summary>
        /// Collects every non-blank CAN_ADD_TO_CLIP value of the selected PlatPor rows as a reason
        /// against adding. If there are any, they are shown and the answer is false. A missing
        /// column is only logged and the answer is true.
        /// </summary>
        private bool canAddAdv()
        {

            try
            {
                StringBuilder whyAddString = new StringBuilder();
                foreach (CYDALIXDataRowWrapper item in SelectedNotMappedPlatPor)
                {
                    object o = item.Row["CAN_ADD_TO_CLIP"];
                    if (o != DBNull.Value)
                    {

                        if (!String.IsNullOrWhiteSpace(o.ToString()))
                        {
                            whyAddString.AppendLine(o.ToString());
                        }
                    }

                }
                if (whyAddString.Length > 0)
                {
                    MessageBox.Show(whyAddString.ToString(), "Нельзя добавить в папку !", MessageBoxButton.OK, MessageBoxImage.Error);
                    return false;
                }
            }
            catch (Exception)
            {
                REnvironment.Current.Protocol.PutExceptionMessage(new Exception("В отчете " + PlatPorReportName + " отсутствует колонка CAN_ADD_TO_CLIP"));
                return true;
            }
            return true;
        }

        /// <summary>
        /// Removes the selected PlatPor links from the clip. Before each removal, the absolute
        /// value of RClip.GetPaymentDifSumm for the payment is compared with the payment's sum in
        /// minimal units; when they are equal, the payment is set back to application state 0.
        /// Example: a payment of 1500 minimal units with a difference of -1500 is reset, while one
        /// with -500 keeps its state. The clip is saved and validated once at the end.
        /// </summary>
        private void RemovePlatPor()
        {
            List<IBaseRemittance> checkedItems = new List<IBaseRemittance>();
            foreach (IBaseRemittance item in SelectedMappedPlatPor)
            {
                checkedItems.Add(item);
            }
            foreach (IBaseRemittance item in checkedItems)
            {
                RBusinessObject p = (RBusinessObject)item;
                if (Math.Abs(RClip.GetPaymentDifSumm(p.ID, 0)) == ((IBaseRemittance)p).Sum.AmountInMinimalUnit)
                {
                    p.State = p.MetadataObject.ApplicationStates.FindByApplicationStateID(0);
                }
                SelectedHandClip.MakeDeleted52(p.ID);

            }
            SaveAndSetClipErrors(SelectedHandClip, true);
        }

        /// <summary>
        /// OK is enabled when the model reports no error and at least one hand clip has no error
        /// text and needs saving. The loop stops at the first such clip, and an empty collection
        /// gives false.
        /// </summary>
        protected override bool OnCanOkCommand(object par)
        {
            bool canSave = false;
            if (HandClipCollection != null)
            {
                foreach (var item in HandClipCollection)
                {
                    canSave = (string.IsNullOrWhiteSpace(item.Error)
                       && string.IsNullOrWhiteSpace(((IDataErrorInfo)this).Error)
                       && item.NeedToSave);
                    if (canSave)
                    {
                        break;
                    }
                }
            }

            if (SelectedHandClip != null)
            {
                var c = SelectedHandClip.NeedToSave;
            }

            return canSave;

        }
        /// <summary>
        /// The parameterless overload enables OK unconditionally.
        /// </summary>
        protected override bool OnCanOkCommand()
        {
            return true;
        }

        /// <summary>
        /// Both OK overloads lead to the same save.
        /// </summary>
        protected override void OnOkCommand(object par)
        {
            OnOkCommand();
        }
        /// <summary>
        /// Saves every hand clip in one transaction on a pooled provider that the using block
        /// disposes. Each clip needing a save is recorded as a CutObject entry, together with all
        /// its Reestr and PlatPor links; Save is still called on every clip. After the commit, the
        /// selected clip field is cleared and history is started for the recorded objects. An
        /// RGeneralException contributes its own errors and anything else one SYS_ERROR; both roll
        /// back an open transaction before the errors are shown.
        /// </summary>
        protected override void OnOkCommand()
        {

            RErrorCollection saveErrors = new RErrorCollection();

            using (IRSaveProvider sp = REnvironment.Current.SaveProviderPool.GetProvider())
            {
                try
                {
                    
                    sp.BeginTransaction(ScriptState);
                    var cl = new List<QUARATOR.Core.CutObject>();
                    foreach (var clip in HandClipCollection)
                    {
                        if(clip.NeedToSave)
                        {
                            QUARATOR.Core.CutObject clipObject = new QUARATOR.Core.CutObject { ID = clip.ID, TypeID = clip.TypeID, TagObject = clip };
                            cl.Add(clipObject);
                            foreach (var p in clip.ReestrCollection)
                            {
                                QUARATOR.Core.CutObject linkedObject = new QUARATOR.Core.CutObject { ID = p.ID, TypeID = p.TypeID };
                                cl.Add(linkedObject);
                            }
                            foreach (var p in clip.PlatPorCollection)
                            {
                                QUARATOR.Core.CutObject linkedObject = new QUARATOR.Core.CutObject { ID = p.ID, TypeID = p.TypeID };
                                cl.Add(linkedObject);
                            }
                        }
                        
                        clip.Save(sp);
                    }
                    sp.Commit();
                    // The backing field is cleared directly, so the setter's reset of the mapped
                    // selections does not run here.
                    _clip = null;


                    // History is written only after a successful commit, because any failure above
                    // jumps to a catch first.
                    SaveHistory(cl);


                }
                catch (RGeneralException ex)
                {
                    if (sp.IsTransactionActive)
                    {
                        sp.Rollback();
                    }
                    foreach (RError item in ex.ErrorCollection)
                    {
                        saveErrors.Add(item);
                    }
                }
                catch (Exception ex)
                {
                    if (sp.IsTransactionActive)
                    {
                        sp.Rollback();
                    }
                    saveErrors.Add(new RError("SYS_ERROR", ex.Message));
                }

                if (!saveErrors.IsEmpty)
                {
                    base.ShowErrors(saveErrors);
                }
            }
        }

        /// <summary>
        /// Starts the SET_CLIP_HISTORY operation once for all recorded objects. A clip entry
        /// carries the clip in TagObject and takes the clip's ID and TypeID as they are now, after
        /// the save. Linked entries use the values copied when the list was built. An empty list
        /// starts nothing.
        /// </summary>
        private void SaveHistory(List<CutObject> items)
        {
            if (items.Count != 0)
            {

                RNamedNullableValueList par = new RNamedNullableValueList();
                List<IDraftOperationDocument> clips = new List<IDraftOperationDocument>();
                foreach (var item in items)
                {
                    RDraftOperationDocument d = new RDraftOperationDocument();
                    RObject o = item.TagObject as RObject;
                    if (o != null)
                    {
                        d.PrimaryObjectID = o.ID;
                        d.PrimaryObjectBaseTypeID = o.TypeID;
                    }
                    else
                    {
                        d.PrimaryObjectID = item.ID;
                        d.PrimaryObjectBaseTypeID = item.TypeID;
                    }
                    clips.Add(d);
                }

                try
                {
                    ITypicalOperation op = new TypicalObjectsManager().GetTypicalOperation(TypicalOperationSystemName.SET_CLIP_HISTORY);
                    base.OperationEngineHelper.StartBankOperation(op.ID, clips, par);
                }
                catch (RTypicalOperationNotFoundException ex)
                {
                    REnvironment.Current.ShowExceptionMessage(ex.Message, null);
                    return;
                }
            }
        }

        /// <summary>
        /// Setting this also writes RClip.DifferentSummPlFunction on the type, so the value applies
        /// to RClip as a whole. The field's default is not pushed there until the setter runs.
        /// </summary>
        public string DifferentSummPlFunction
        {
            get
            {
                return _differentSummPlFunction;
            }
            set
            {
                _differentSummPlFunction = value;
                RClip.DifferentSummPlFunction = DifferentSummPlFunction;
            }

        }

        /// <summary>
        /// Name of the validation report, read only when TestClip is first built.
        /// </summary>
        private string _testClipName = "TestClip";
        public string TestClipName
        {
            get
            {
                return _testClipName;
            }
            set { _testClipName = value; }
        }
        private CYDALIXCollection _testClip;



        private string _differentSummPlFunction = "SourceDoc.GetPPSum";

        /// <summary>
        /// SaveAndSetClipErrors runs this validation report. It is built once from the current
        /// test-report name and then reused for every clip.
        /// </summary>
        public CYDALIXCollection TestClip
        {
            get
            {
                if (_testClip == null)
                {
                    CydaLixReport cydaLix = CydaLixReport.GetReport(_testClipName);
                    _testClip = new CYDALIXCollection(cydaLix);
                }

                return _testClip;
            }
        }


    

        /// <summary>
        /// Optionally saves a clip, then validates it with the TestClip report. The save happens
        /// only when save is true and the clip needs saving, in its own provider and transaction; a
        /// failed save is shown and rolled back. Validation then runs whether or not a save took
        /// place: the clip's ERROR entries are cleared and one entry is added per returned row,
        /// keyed by position, with ERRORLEVEL "1" marking a warning. Example: two rows add keys "0"
        /// and "1". The result is true only when a save was committed.
        /// </summary>
        private bool SaveAndSetClipErrors(RClip clip, bool save)
        {
            bool res = false;
            try
            {
                if (save)
                {
                    IRSaveProvider sp = null;
                    bool needToSave = clip.NeedToSave;
                    if (needToSave)
                    {


                        sp = REnvironment.Current.SaveProviderPool.GetProvider();

                        bool isOpenTransaction = sp.IsTransactionActive;

                        sp.BeginTransaction(ScriptState);
                        try
                        {
                            clip.Save(sp);
                            sp.Commit();
                            res = true;
                        }
                        catch (Exception ex)
                        {
                            ShowErrors(ex);
                            sp.Rollback();
                        }
                        REnvironment.Current.SaveProviderPool.ReleaseProvider(sp);
                    }
                }
                // Uses the clip's ID as read after any save above. Any failure from here on lands
                // in the outer catch and is shown.
                TestClip.Parameters.GetByName("ID_CLIP", false).Value = clip.ID;
                TestClip.Fill();
                clip.RemoveError("ERROR");

                if (TestClip.Count > 0)
                {
                    int i = 0;
                    foreach (var row in TestClip)
                    {
                        string s = ObjectHelper.GetSubItem(row, "ERROR").ToString();
                        bool warning = ObjectHelper.GetSubItem(row, "ERRORLEVEL").ToString() == "1";
                        clip.AddError("ERROR", i.ToString(), warning, s);
                        i++;
                    }
                }

            }
            catch (Exception ex)
            {
                REnvironment.Current.ShowExceptionMessage("ошибка при проверке валидности папки сопоставленных документов " + ex, null);
            }
            return res;
        }

        private CYDALIXCollection _redyCydalixCollection;

        /// <summary>
        /// A second collection over the ready-clip report, kept apart from ClipReportContext2 so
        /// that OnEvent can query single clips without replacing the rows on screen. Its parameter
        /// metadata is reset when it is built.
        /// </summary>
        private CYDALIXCollection RedyCydalixCollection
        {
            get
            {
                if (_redyCydalixCollection == null)
                {
                    CydaLixReport cydaLix = CydaLixReport.GetReport(FindClipReportName);
                    cydaLix.ResetParameterMetadata();
                    _redyCydalixCollection = new CYDALIXCollection(cydaLix);
                }

                return _redyCydalixCollection;
            }
        }

        /// <summary>
        /// Keeps the hand list and the ready-clip report in step with events for objects of type
        /// 604. An object is skipped if it was replaced within the last minute and ignored unless
        /// IsMyClip accepts it. The clip is then reloaded. New InProcess clips are added, known
        /// InProcess clips are swapped for the fresh copy when the change came from another
        /// workstation, and known clips in other states are removed. The ready-clip row for that ID
        /// is then added or removed according to whether the clip is Ready.
        /// </summary>
        protected override void OnEvent(IEvent e)
        {
            if ((long)e.ObjectType == 604)
            {
                // Events from another workstation are only logged here; the check on the source
                // workstation inside the loop decides whether a folder is replaced.
                if ((decimal)e.SourceWorkstationID != REnvironment.Current.Workstation.ID)
                {
                    REnvironment.Current.Protocol.PutDebugMessage("Так как обновление было с рабочего места =" + e.SourceWorkstationID + " а наше " + REnvironment.Current.Workstation.ID);
                }
                REnvironment.Current.Protocol.PutDebugMessage("Пришло сообщений  " + e.Objects.Count);

                // Holds the instance already in HandClipCollection for the current object. It is
                // set only when that instance is found.
                RClip notModClip = null;
                // Reset to true for each object and set to false when the clip was not in the list
                // yet, so true means the clip was already known.
                bool canAdd = true;
                foreach (var item in e.Objects)
                {
                    canAdd = true;
                    REnvironment.Current.Protocol.PutDebugMessage("Пришло сообщение от id " + item.ObjectID);
                    if (dict.ContainsKey(item.ObjectID))
                    {
                        // The time passed since the folder was replaced; once it is over a minute
                        // the entry is dropped and the event is handled again.
                        var d = DateTime.Now - dict[item.ObjectID];
                        if (d.TotalMinutes > 1)
                        {
                            dict.Remove(item.ObjectID);
                        }
                        else
                        {
                            REnvironment.Current.Protocol.PutDebugMessage("Не обрабатываю сообщение от id " + item.ObjectID + " по времени " + d);
                            continue;
                        }


                    }
                    // IsMyClip answers true when its report is not configured or fails, so in that
                    // case every clip of the event is processed.
                    if (IsMyClip(item.ObjectID))
                    {
                        RClip notModifyedClip = FindClipInHandClips(item.ObjectID);

                        if (notModifyedClip == null)
                        {
                            REnvironment.Current.Protocol.PutDebugMessage("В коллекции ручного сопоставления папку " + item.ObjectID + " не нашли значит загрузим");
                            canAdd = false;
                            try
                            {
                                notModifyedClip = new RClip(item.ObjectID);
                            }
                            catch (Exception)
                            {
                                REnvironment.Current.Protocol.PutDebugMessage(item.ObjectID + "удален  ");
                                continue;
                            }

                        }
                        else
                        {
                            notModClip = notModifyedClip;
                            try
                            {
                                notModifyedClip = new RClip(item.ObjectID);
                            }
                            catch (Exception)
                            {
                                REnvironment.Current.Protocol.PutDebugMessage("Папка " + item.ObjectID + "удалена  ");
                                HandClipCollection.Remove(notModClip);

                                // A known clip that can no longer be loaded is removed from the
                                // list and the method returns, so the remaining objects of this
                                // event are not processed.
                                return;
                            }

                        }

                        REnvironment.Current.Protocol.PutDebugMessage("Папка " + item.ObjectID + " имеет статус " + notModifyedClip.RState);


                        if (notModifyedClip.RState == RClipStates.InProcess)
                        {
                            if (!canAdd)
                            {
                                HandClipCollection.Add(notModifyedClip);
                                REnvironment.Current.Protocol.PutDebugMessage("добавили папку в коллекцию ручного сопоставления");
                            }
                            else
                            {
                                if ((decimal)e.SourceWorkstationID != REnvironment.Current.Workstation.ID)
                                {
                                    REnvironment.Current.Protocol.PutDebugMessage("Так как обновление было с рабочего места =" + e.SourceWorkstationID + " а наше " + REnvironment.Current.Workstation.ID + ", то заменим Папку " + item.ObjectID);
                                    // The key is free at this point: an entry younger than a
                                    // minute caused a skip above, and an older one was removed.
                                    dict.Add(item.ObjectID, DateTime.Now);

                                    // The fresh copy goes in at the old position so the grid order
                                    // stays the same. The insert validates it through
                                    // CollectionChanged.
                                    var index = HandClipCollection.IndexOf(notModClip);
                                    HandClipCollection.Remove(notModClip);
                                    HandClipCollection.Insert(index, notModifyedClip);

                                }
                            }
                        }
                        else
                        {
                            // Only a clip that was already in the list is removed. A newly loaded
                            // clip outside InProcess is simply not added.
                            if (canAdd)
                            {
                                HandClipCollection.Remove(notModClip);
                                REnvironment.Current.Protocol.PutDebugMessage("Удалили папку из коллекции ручного сопоставления");
                            }
                        }

                        RedyCydalixCollection.Parameters.Reset(false);
                        // Queries the ready-clip report for this clip alone, with an empty Status
                        // filter, e.g. "Status=;ClipID=42".
                        RedyCydalixCollection.ParseParametersString("Status=;ClipID=" + item.ObjectID);
                        RedyCydalixCollection.Fill();
                        if (RedyCydalixCollection.Count > 0)
                        {
                            REnvironment.Current.Protocol.PutDebugMessage("Начитали папку отчетом ");

                            CYDALIXDataRowWrapper repData = null;
                            decimal readyValue = Convert.ToDecimal(RedyCydalixCollection[0].Value);
                            bool IsPresent = false;
                            // Looks for the clip's row among the rows already shown by comparing
                            // each row's numeric Value.
                            foreach (var row in ClipReportContext2.SqlCollection)
                            {
                                decimal rowValue = Convert.ToDecimal(row.Value);
                                if (readyValue == rowValue)
                                {
                                    repData = row;
                                    IsPresent = true;
                                    REnvironment.Current.Protocol.PutDebugMessage("папка уже была начитана");
                                    break;
                                }
                            }

                            if (notModifyedClip.RState == RClipStates.Ready)
                            {
                                if (!IsPresent)
                                {
                                    REnvironment.Current.Protocol.PutDebugMessage("Так папка в статусе .ПодготовленКРасчетам то добавим ее в коллецию готовых к рассчету ");
                                    // The row is imported from the table behind the single-clip
                                    // query into the displayed collection.
                                    ClipReportContext2.SqlCollection.ImportRow(RedyCydalixCollection[0].Row.Table.Rows[0]);

                                }
                            }
                            else
                            {
                                if (IsPresent)
                                {
                                    ClipReportContext2.SqlCollection.Remove(repData);
                                    REnvironment.Current.Protocol.PutDebugMessage("Так папка в статусе " + notModifyedClip.RState + " то удалим  ее из коллеции готовых к рассчету");
                                }
                            }
                        }
                        else
                        {
                            REnvironment.Current.Protocol.PutDebugMessage("!!! ВНИМАНИЕ папка " + notModifyedClip.ID + " должна начитваться отчетом !!!! Проверьте SQL ");
                        }

                    }
                }
            }
        }

        /// <summary>
        /// Linear search of HandClipCollection by ID that returns the first match or null.
        /// </summary>
        private RClip FindClipInHandClips(decimal id)
        {
            foreach (var item in HandClipCollection)
            {
                if (item.ID == id) return item;
             }
            return null;
        }
    }
}
