/*
 * Lets the user pick an organization and one of its units, which owns an RClip, and a currency,
 * then move PlatPor and Reestr rows between not-mapped and mapped report lists, recording each
 * move on the clip as an added link or a deleted one. Four RReportContext objects are created
 * lazily once Clip exists, and ReloadReports refills them when the owner unit or currency changes,
 * using parameter strings built from Clip.ID, Clip.Owner.ID and Clip.Valuta.ID. When a mapped
 * context is filled, its collection is hooked so that SetPlorSum and SetReestrSumm recompute the
 * totals and check currencies after each change. OnOkCommand warns when a mapped list is empty or
 * the two totals differ, then saves the clip in one transaction, and DeleteCommand deletes a saved
 * clip and ends the activity. The constructor sets no state: InitNew or InitForEdit starts the
 * chain.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Text;
using System.Windows;
using System.Windows.Input;
using QUARATOR.Activity.Core;
using QUARATOR.ActivityEditor.Core;
using QUARATOR.ActivityEditor.Core.ViewModel.Activities;
using QUARATOR.BankProduct.DALDAVEL.Payment;
using QUARATOR.Business.Core;
using QUARATOR.Business.Document;
using QUARATOR.Business.Money;
using QUARATOR.Collection;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Core.DALDAVEL;
using QUARATOR.Core.DALDAVEL.Agree;
using QUARATOR.Core.DALDAVEL.BankOperation;
using QUARATOR.Core.DALDAVEL.Client;
using QUARATOR.Core.DALDAVEL.Legal;
using QUARATOR.Core.DALDAVEL.TypeManager;
using QUARATOR.Payment.DALDAVEL;
using QUARATOR.ReportGeneration;
using QUARATOR.ReportGeneration.Reports.DataRows;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.Documents.DALDAVEL.MappingPlatPorAndReestr
{
    public class RMappingPlatPorAndReestrModel0 : RBaseEditablePhaseViewModel
    {

        #region Newtwork
        /// <summary>
        /// Report names passed to every RReportContext built below: the PlatPor contexts use the
        /// first and the Reestr contexts the second.
        /// </summary>
        private string _reportPlatPorName = @"PlatPor";
        private string _reportReestrName = @"Reestrs";
        #endregion

        #region PlatPor
        /// <summary>
        /// Rows currently selected in the mapped PlatPor list; read by CanAddRemove and
        /// RemovePlatPor.
        /// </summary>
        private IList _selectedMappedPlatPor;
        public IList SelectedMappedPlatPor
        {
            get { return _selectedMappedPlatPor; }
            set
            {
                _selectedMappedPlatPor = value;
            }
        }
        public IList SelectedNotMappedPlatPor { get; set; }
        public string SelectedNotMappedPlatPorDiscr { get; set; }
        /// <summary>
        /// Running total of the selected not-mapped Reestr rows, rebuilt from zero on each SetDscr
        /// call.
        /// </summary>
        decimal _summNotMappedReestr;
        /// <summary>
        /// Builds the "selected N for sum currency" texts for the not-mapped Reestr and PlatPor
        /// selections, raising a change only when a text differs from the old one. Example: two
        /// Reestr rows with N12SUM 100 and 50 in the same VALUTA give count 2 and sum 150. The
        /// first row whose VALUTA differs from the one before it puts a mismatch message into
        /// SummReestr and returns, so a mismatch among the Reestr rows also skips the whole PlatPor
        /// part. A null selection yields an empty text.
        /// </summary>
        void SetDscr()
        {
            string str;
            if (SelectedNotMappedReestrs != null)
            {
                _summNotMappedReestr = 0;
                var valuta = string.Empty;
                foreach (CYDALIXDataRowWrapper item in SelectedNotMappedReestrs)
                {
                    _summNotMappedReestr +=
                        Convert.ToDecimal(item["N12SUM"]);

                    var valutaNew = item["VALUTA"].ToString();
                    if (!string.IsNullOrEmpty(valuta) && valuta != valutaNew)
                    {
                        SummReestr = @"Реестры выбраны в разной валюте!";
                        return;
                    }
                    valuta = valutaNew;
                }


                str = string.Format(@"Выделено-{0} на {1} {2}", SelectedNotMappedReestrs.Count, _summNotMappedReestr, valuta);
            }
            else
            {
                str = string.Empty;
            }
            // Comparing with the stored text avoids a change notification when the selection
            // summary is unchanged.
            if (str != SelectedNotMappedReestrsDiscr)
            {
                SelectedNotMappedReestrsDiscr = str;
                NotifyPropertyChanged(() => SelectedNotMappedReestrsDiscr);
            }


            // Same pass for the not-mapped PlatPor selection, summing N52SUM; a currency mismatch
            // here also writes to SummReestr and not SummPlatPor.
            if (SelectedNotMappedPlatPor != null)
            {
                decimal summ = 0;
                string valuta = string.Empty;
                foreach (CYDALIXDataRowWrapper item in SelectedNotMappedPlatPor)
                {
                    summ +=
                        Convert.ToDecimal(item["N52SUM"]);

                    var valutaNew = item["VALUTA"].ToString();
                    if (!string.IsNullOrEmpty(valuta) && valuta != valutaNew)
                    {
                        SummReestr = @"Выбраны в разной валюте!";
                        return;
                    }
                    valuta = valutaNew;
                }


                str = string.Format(@"Выделено-{0} на {1} {2}", SelectedNotMappedPlatPor.Count, summ, valuta);
            }
            else
            {
                str = string.Empty;
            }
            if (str != SelectedNotMappedPlatPorDiscr)
            {
                SelectedNotMappedPlatPorDiscr = str;
                NotifyPropertyChanged(() => SelectedNotMappedPlatPorDiscr);
            }
        }

        #endregion

        #region Reestr
        public IList SelectedMappedReestrs { get; set; }

        private IList _selectedNotMappedReestrs;
        public IList SelectedNotMappedReestrs
        {
            get { return _selectedNotMappedReestrs; }
            set { _selectedNotMappedReestrs = value; }
        }
        public string SelectedNotMappedReestrsDiscr { get; set; }
        #endregion

        #region MainConfig
        /// <summary>
        /// True as soon as Clip is non-null. Reading Clip may create it, so reading this property
        /// can create a new clip once a unit is selected.
        /// </summary>
        public bool EnableDoc
        {
            get
            {
                if (Clip != null)
                    return true;
                return false;
            }

        }
        private List<CutClientOrganization> _clientOrganizationList;
        /// <summary>
        /// Loaded once from CutClientOrganizationList.LegalsList; when that list has exactly one
        /// entry it is selected at once, which also clears the unit list.
        /// </summary>
        public List<CutClientOrganization> ClientOrganizationList
        {
            get
            {
                if (_clientOrganizationList == null)
                {
                    _clientOrganizationList = CutClientOrganizationList.LegalsList;
                    if (_clientOrganizationList.Count == 1)
                        SelectedClientOrganization = _clientOrganizationList[0];
                }
                return _clientOrganizationList;
            }
        }

        private CutClientOrganization _selectedClientOrganization;
        public CutClientOrganization SelectedClientOrganization
        {
            // With nothing selected, falls back to the clip's owner when that owner is a
            // CutClientOrganization; a unit owner gives null from the cast.
            get
            {
                if (_selectedClientOrganization == null && Clip != null)
                    _selectedClientOrganization = Clip.Owner as CutClientOrganization;

                return _selectedClientOrganization;
            }
            // A new organization drops the cached unit list; the private LegalUnitList setter then
            // clears the selected unit, which in turn reloads the reports.
            set { _selectedClientOrganization = value; LegalUnitList = null; RaisePropertyChanged(() => SelectedClientOrganization); }
        }
        private List<CutObject> _legalUnitList;
        public List<CutObject> LegalUnitList
        {
            // Built lazily from the selected organization's UnitCollection, with the single-unit
            // case selected automatically as in ClientOrganizationList.
            get
            {
                if (_legalUnitList == null && SelectedClientOrganization != null)
                {
                    _legalUnitList = SelectedClientOrganization.UnitCollection;
                    if (_legalUnitList.Count == 1)
                        SelectedClientOrganizationUnit = _legalUnitList[0];
                }
                return _legalUnitList;
            }
            private set
            {
                _legalUnitList = value;
                SelectedClientOrganizationUnit = null;
                RaisePropertyChanged(() => LegalUnitList);
            }
        }
        private CutObject _selectedClientOrganizationUnit;
        public CutObject SelectedClientOrganizationUnit
        {
            // Each read raises a change for EnableDoc. When no unit is stored yet and a clip
            // exists, the unit is looked up in LegalUnitList by the clip owner's ID, so an edited
            // clip shows its owner as the selection.
            get
            {
                NotifyPropertyChanged(() => EnableDoc);

                if (_selectedClientOrganizationUnit == null && Clip != null && LegalUnitList != null)
                {
                    foreach (var item in LegalUnitList)
                    {
                        if (item.ID == Clip.Owner.ID)
                        {
                            _selectedClientOrganizationUnit = item;
                            NotifyPropertyChanged(() => EnableDoc);
                            break;
                        }
                    }
                }
                return _selectedClientOrganizationUnit;
            }
            // Storing the unit re-owns an existing clip only when its owner is missing or has
            // another ID; 150 is passed as given to SetOwner. ReloadReports runs on every set;
            // with no clip yet, it reads the report contexts, and EnableDoc then makes Clip create
            // a new clip owned by this unit, which is how InitNew gets its clip.
            set
            {
                _selectedClientOrganizationUnit = value;
                if (Clip != null && _selectedClientOrganizationUnit != null)
                {
                    if (Clip.Owner == null || !Clip.Owner.ID.Equals(_selectedClientOrganizationUnit.ID))
                        Clip.SetOwner(_selectedClientOrganizationUnit.ID, 150);
                }
                NotifyPropertyChanged(() => Clip);
                RaisePropertyChanged(() => SelectedClientOrganizationUnit);
                ReloadReports();
            }
        }
        private ICurrency _selectedCurrency;
        /// <summary>
        /// A currency that differs by ID from the clip's is copied onto the clip and the reports
        /// are refilled; an equal currency, or no clip, only stores the value and raises the
        /// change.
        /// </summary>
        public ICurrency SelectedCurrency
        {
            get { return _selectedCurrency; }
            set
            {
                _selectedCurrency = value;
                if (Clip != null && _selectedCurrency != null && (Clip.Valuta == null || Clip.Valuta.ID != _selectedCurrency.ID))
                {
                    Clip.Valuta = _selectedCurrency;
                    ReloadReports();
                }
                RaisePropertyChanged(() => SelectedCurrency);
            }
        }

        private RClip _clip;
        public RClip Clip
        {
            // Created lazily, and only after a unit is chosen, as a New clip owned by that unit;
            // the four report contexts are announced because each of them depends on EnableDoc.
            get
            {
                if (_clip == null && _selectedClientOrganizationUnit != null)
                {
                    _clip = new RClip ();
                    _clip.New = true;
                    _clip.SetOwner(_selectedClientOrganizationUnit.ID, 150);
                    NotifyPropertyChanged(() => EnableDoc);

                    NotifyPropertyChanged(() => NotMappedPlatPorReportContext);
                    NotifyPropertyChanged(() => MappedPlatPorReportContext);
                    NotifyPropertyChanged(() => NotMappedReestrReportContext);
                    NotifyPropertyChanged(() => MappedReestrReportContext);
                }


                return _clip;

            }
            // Setting a clip whose owner differs from the selected unit replaces the selection
            // with a bare CutObject carrying only the owner ID; that setter finds the owner IDs
            // already equal, so SetOwner is not called, and both the setter and the next line
            // reload the reports.
            set
            {
                _clip = value;
                if (_clip != null)
                {
                    if (_clip.Owner != null)
                    {
                        if (SelectedClientOrganizationUnit == null ||
                       !_clip.Owner.ID.Equals(SelectedClientOrganizationUnit.ID))
                        {
                            SelectedClientOrganizationUnit = new CutObject
                                                                 {
                                ID = Clip.Owner.ID
                            };
                            ReloadReports();
                        }
                    }

                    // Clip.Valuta is the clip's own value, so the SelectedCurrency setter sees an
                    // equal ID and does not reload again.
                    SelectedCurrency = _clip.Valuta;
                }
                NotifyPropertyChanged(() => EnableDoc);


                NotifyPropertyChanged(() => NotMappedPlatPorReportContext);
                NotifyPropertyChanged(() => MappedPlatPorReportContext);
                NotifyPropertyChanged(() => NotMappedReestrReportContext);
                NotifyPropertyChanged(() => MappedReestrReportContext);
                NotifyPropertyChanged(() => Clip);
            }
        }



        void Valuta_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            ReloadReports();
        }
        #endregion

        #region ReportMapped

        private string _summPlatPor;
        public string SummPlatPor
        {
            get { return _summPlatPor; }
            set
            {
                _summPlatPor = value;
                RaisePropertyChanged(() => SummPlatPor);
            }
        }
        private string _summReestr;
        public string SummReestr
        {
            get { return _summReestr; }
            set
            {
                _summReestr = value;
                RaisePropertyChanged(() => SummReestr);
            }
        }
        public string ReportPlatPorName
        {
            get { return _reportPlatPorName; }
            set
            {
                _reportPlatPorName = value;
            }
        }
        /// <summary>
        /// Parameter string for the linked PlatPor rows. The "0" format writes each ID without a
        /// fractional part, e.g. Clip.ID 7, owner 15, currency 3 give
        /// "HasLink=1;N42DOID=7;B61CMPC=15;N52CURS=3". Without an owner the B61CMPC part is
        /// omitted; without a currency or clip the result is empty.
        /// </summary>
        public string MappedPlatPorParam
        {
            get
            {
                if (Clip != null && Clip.Owner != null && Clip.Valuta != null)
                    return string.Format("HasLink=1;N42DOID={0:0};B61CMPC={1:0};N52CURS={2:0}", Clip.ID, Clip.Owner.ID, Clip.Valuta.ID);
                if (Clip != null && Clip.Valuta != null)
                    return string.Format("HasLink=1;N42DOID={0:0};N52CURS={1:0}", Clip.ID, Clip.Valuta.ID);
                return string.Empty;
            }
        }
        /// <summary>
        /// Filter for the PlatPor rows that can still be added: owner and currency only, without
        /// the clip ID; empty unless both are known.
        /// </summary>
        public string NotMappedPlatPorParam
        {
            get
            {
                if (Clip != null && Clip.Owner != null && Clip.Valuta != null)
                    return string.Format("B61CMPC={0:0};N52CURS={1:0}", Clip.Owner.ID, Clip.Valuta.ID);
                return string.Empty;
            }
        }
        private RReportContext _mappedPlatPorReportContext;
        /// <summary>
        /// Created once, only when the report name is set, a clip exists and the parameter string
        /// is non-empty, so it stays null until the clip has a currency. Later parameter changes
        /// reach it through ReloadReports, not by rebuilding.
        /// </summary>
        public RReportContext MappedPlatPorReportContext
        {
            get
            {
                if (_mappedPlatPorReportContext == null && !string.IsNullOrWhiteSpace(ReportPlatPorName) && EnableDoc && !string.IsNullOrWhiteSpace(MappedPlatPorParam))
                {
                    _mappedPlatPorReportContext = new RReportContext(ReportPlatPorName, MappedPlatPorParam);
                    _mappedPlatPorReportContext.ReportTemplateName = "Mapped";
                    _mappedPlatPorReportContext.CollectionFilled += Mapped_PlatPor_CollectionChanged;
                }
                return _mappedPlatPorReportContext;
            }
        }
        /// <summary>
        /// Runs after the collection is filled: hooks its changes so moves in or out of the mapped
        /// list recompute the total, then computes it once. Each fill adds the handler again.
        /// </summary>
        void Mapped_PlatPor_CollectionChanged(object sender, EventArgs e)
        {
            MappedPlatPorReportContext.SqlCollection.CollectionChanged += MappedPlatPorSqlCollection_CollectionChanged;
            SetPlorSum();
        }
        void MappedPlatPorSqlCollection_CollectionChanged(object sender, EventArgs e)
        {
            SetPlorSum();
        }
        decimal _summPP;
        /// <summary>
        /// Sums N52SUM over the mapped PlatPor rows and checks that every row has the same VALUTA.
        /// Example: rows of 100.5 and 200 in one currency give "... 2 ... 300.50 ..." through the
        /// F2 format. On a mismatch the message and an error for SummPlatPor are set and the loop
        /// stops, leaving _summPP at the partial total reached so far.
        /// </summary>
        void SetPlorSum()
        {
            _summPP = 0;
            var valuta = string.Empty;
            foreach (CYDALIXDataRowWrapper item in MappedPlatPorReportContext.SqlCollection)
            {
                _summPP += Convert.ToDecimal(item["N52SUM"]);
                var valutaNew = item["VALUTA"].ToString();
                if (!string.IsNullOrEmpty(valuta) && valuta != valutaNew)
                {
                    SummPlatPor = @"Платежные поручения выбраны в разной валюте!";
                    AddError("SummPlatPor", "Платежные поручения выбраны в разной валюте!");
                    return;
                }
                valuta = valutaNew;
            }

            if (MappedPlatPorReportContext.SqlCollection.Count == 1)
                SummPlatPor = string.Format(" Выбрано: одно платежное поручение на сумму {0:F2} {1}", _summPP, valuta);
            else
                SummPlatPor = string.Format(" Выбрано: платежных поручений {0}  на сумму {1:F2} {2}", MappedPlatPorReportContext.SqlCollection.Count, _summPP, valuta);
            
        }

        private RReportContext _notMappedPlatPorReportContext;
        /// <summary>
        /// Unlike the mapped contexts, this one is created without checking the parameter string,
        /// so it can start with an empty filter before the clip has a currency.
        /// </summary>
        public RReportContext NotMappedPlatPorReportContext
        {
            get
            {
                if (_notMappedPlatPorReportContext == null && !string.IsNullOrWhiteSpace(ReportPlatPorName) && EnableDoc)
                {
                    _notMappedPlatPorReportContext = new RReportContext(ReportPlatPorName, NotMappedPlatPorParam);
                    _notMappedPlatPorReportContext.ReportTemplateName = "NotMapped";
                }
                return _notMappedPlatPorReportContext;
            }
        }
        #endregion

        #region ReportReestr
        public string ReportReestrName
        {
            get { return _reportReestrName; }
            set
            {
                _reportReestrName = value;
            }
        }
        /// <summary>
        /// Same shape as MappedPlatPorParam, but the currency ID goes into N12RECU.
        /// </summary>
        public string MappedReestrParam
        {
            get
            {
                if (Clip != null && Clip.Owner != null && Clip.Valuta != null)
                    return string.Format("HasLink=1;N42DOID={0:0};B61CMPC={1:0};N12RECU={2:0}", Clip.ID, Clip.Owner.ID, Clip.Valuta.ID);
                if (Clip != null && Clip.Valuta != null)
                    return string.Format("HasLink=1;N42DOID={0:0};N12RECU={1:0}", Clip.ID, Clip.Valuta.ID);
                return string.Empty;
            }
        }
        public string NotMappedReestrParam
        {
            get
            {
                if (Clip != null && Clip.Owner != null && Clip.Valuta != null)
                    return string.Format("B61CMPC={0:0};N12RECU={1:0}", Clip.Owner.ID, Clip.Valuta.ID);
                return string.Empty;
            }
        }
        private RReportContext _mappedReestrReportContext;
        public RReportContext MappedReestrReportContext
        {
            get
            {


                // Same creation rule as MappedPlatPorReportContext: null until a clip with a
                // currency gives a non-empty parameter string.
                if (_mappedReestrReportContext == null && !string.IsNullOrWhiteSpace(ReportReestrName) && EnableDoc && !string.IsNullOrWhiteSpace(MappedReestrParam))
                {
                    _mappedReestrReportContext = new RReportContext(ReportReestrName, MappedReestrParam);
                    _mappedReestrReportContext.ReportTemplateName = "Mapped";


                    _mappedReestrReportContext.CollectionFilled += Mapped_Reestr_CollectionChanged;
                }
                return _mappedReestrReportContext;
            }
        }

        /// <summary>
        /// Uses the backing field directly; the handler is attached after each fill and then the
        /// total is computed once.
        /// </summary>
        void Mapped_Reestr_CollectionChanged(object sender, EventArgs e)
        {
            _mappedReestrReportContext.SqlCollection.CollectionChanged += SqlCollection_CollectionChanged;
            SetReestrSumm();
        }

        void SqlCollection_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            SetReestrSumm();
        }
        decimal _summReestrD;
        /// <summary>
        /// Reestr counterpart of SetPlorSum, summing N12SUM into _summReestrD, which OnOkCommand
        /// compares with _summPP.
        /// </summary>
        void SetReestrSumm()
        {
            _summReestrD = 0;
            var valuta = string.Empty;
            foreach (CYDALIXDataRowWrapper item in MappedReestrReportContext.SqlCollection)
            {
                _summReestrD += Convert.ToDecimal(item["N12SUM"]);
                var valutaNew = item["VALUTA"].ToString();
                if (!string.IsNullOrEmpty(valuta) && valuta != valutaNew)
                {
                    SummReestr = @"Реестры выбраны в разной валюте!";
                    AddError("SummReestr", "Реестры выбраны в разной валюте!");
                    return;
                }
                valuta = valutaNew;
            }

            if (MappedReestrReportContext.SqlCollection.Count == 1)
                SummReestr = string.Format(" Выбрано: 1 реестр  на сумму {0:F2} {1}", _summReestrD, valuta);
            else
                SummReestr = string.Format(" Выбрано: реестров {0} на сумму {1:F2} {2}", MappedReestrReportContext.SqlCollection.Count, _summReestrD, valuta);
        }

        private RReportContext _notMappedReestrReportContext;
        public RReportContext NotMappedReestrReportContext
        {
            get
            {
                if (_notMappedReestrReportContext == null && !string.IsNullOrWhiteSpace(ReportReestrName) && EnableDoc)
                {
                    _notMappedReestrReportContext = new RReportContext(ReportReestrName, NotMappedReestrParam);
                    _notMappedReestrReportContext.ReportTemplateName = "NotMapped";
                }
                return _notMappedReestrReportContext;
            }
        }
        #endregion

        #region Constructor
        /// <summary>
        /// Leaves every selection and the clip empty; one of the Init methods below is needed
        /// before the report contexts can exist.
        /// </summary>
        public RMappingPlatPorAndReestrModel0(IActivity activity)
            : base(activity)
        {
        }
        /// <summary>
        /// Selecting a bare unit by ID; its setter's reload makes Clip create a new clip owned by
        /// this ID.
        /// </summary>
        public void InitNew(decimal clientOrgID)
        {
            SelectedClientOrganizationUnit = new CutObject { ID = clientOrgID };
        }
        /// <summary>
        /// Loads the clip by ID; its setter aligns the selected unit and currency with the clip's
        /// owner and currency.
        /// </summary>
        public void InitForEdit(decimal clipID)
        {
            Clip = new RClip(clipID);
        }
        #endregion



        #region DocFunction
        /// <summary>
        /// Reads each context through its getter, which may create it now that conditions hold,
        /// then pushes the current parameter string into its collection and refills it. A context
        /// that still cannot be created is skipped.
        /// </summary>
        void ReloadReports()
        {
            if (MappedPlatPorReportContext != null && MappedPlatPorReportContext.SqlCollection != null)
            {
                MappedPlatPorReportContext.SqlCollection.ParseParametersString(MappedPlatPorParam, false);
                MappedPlatPorReportContext.SqlCollection.Fill();
            }
            if (NotMappedPlatPorReportContext != null && NotMappedPlatPorReportContext.SqlCollection != null)
            {
                NotMappedPlatPorReportContext.SqlCollection.ParseParametersString(NotMappedPlatPorParam, false);
                NotMappedPlatPorReportContext.SqlCollection.Fill();
            }


            if (MappedReestrReportContext != null && MappedReestrReportContext.SqlCollection != null)
            {
                MappedReestrReportContext.SqlCollection.ParseParametersString(MappedReestrParam, false);
                MappedReestrReportContext.SqlCollection.Fill();
            }
            if (NotMappedReestrReportContext != null && NotMappedReestrReportContext.SqlCollection != null)
            {
                NotMappedReestrReportContext.SqlCollection.ParseParametersString(NotMappedReestrParam, false);
                NotMappedReestrReportContext.SqlCollection.Fill();
            }
        }
        ICommand _deleteCommand;
        public ICommand DeleteCommand
        {
            get
            {
                // Built once; the command runs only when CanDelete allows it.
                if (_deleteCommand == null)
                    _deleteCommand = new RDelegateCommand(() => DeleteAllAndClose(), () => CanDelete());
                return _deleteCommand;
            }
        }
        protected bool CanDelete()
        {
            // Only a clip that is not New exists in storage, so only it can be deleted.
            return Clip != null && !Clip.New;
        }

        private void DeleteAllAndClose()
        {
            // Runs only after the user confirms with OK. The provider is taken from the pool and
            // released on both paths after the attempt; any exception becomes a SYS_ERROR entry
            // that triggers rollback and the error form.
            if (MessageBox.Show("Удалить текущую папку ?", "Удаление ", MessageBoxButton.OKCancel) == MessageBoxResult.OK)
            {
                var saveProvider = REnvironment.Current.SaveProviderPool.GetProvider();
                RErrorCollection bl = new RErrorCollection();
                try
                {
                    saveProvider.BeginTransaction((Activity as RBasePhaseActivity).ScriptState);
                    Clip.Delete(saveProvider);
                    saveProvider.Commit();
                    // The activity ends only after the commit succeeds.
                    Activity.Terminate();
                }
                catch (Exception ex)
                {
                    bl.Add(new RError("SYS_ERROR", ex.ToString()));
                }
                if (!bl.IsEmpty)
                {
                    saveProvider.Rollback();
                    REnvironment.Current.ValidateResultForm.ShowErrors(bl);
                }
                REnvironment.Current.SaveProviderPool.ReleaseProvider(saveProvider);

            }

        }
        ICommand _AddRemoveCommand;
        public ICommand AddRemoveCommand
        {
            get
            {
                // One command for all four moves; the command parameter names the move, e.g.
                // "AddPlatPor".
                if (_AddRemoveCommand == null)
                    _AddRemoveCommand =
                        new RDelegateCommand((x) => AddRemove(x), (x) => CanAddRemove(x));
                return _AddRemoveCommand;
            }
        }
        /// <summary>
        /// Enables a move only when the matching selection has at least one row; an unknown or null
        /// name gives false. The "AddPlatPor" check also refreshes the selection texts through
        /// SetDscr each time it is evaluated.
        /// </summary>
        protected bool CanAddRemove(object obj)
        {
            if (obj != null)
            {
                var name = obj.ToString();
                switch (name)
                {
                    case @"AddPlatPor":
                        SetDscr();
                        if (SelectedNotMappedPlatPor != null && SelectedNotMappedPlatPor.Count > 0)
                        {
                            return true;
                        }
                        break;
                    case @"RemovePlatPor":
                        if (SelectedMappedPlatPor != null && SelectedMappedPlatPor.Count > 0)
                        {
                            return true;
                        }
                        break;
                    case @"AddReestr":
                        if (SelectedNotMappedReestrs != null && SelectedNotMappedReestrs.Count > 0)
                        {
                            return true;
                        }
                        break;
                    case @"RemoveReestr":
                        if (SelectedMappedReestrs != null && SelectedMappedReestrs.Count > 0)
                        {
                            return true;
                        }
                        break;
                }
            }
            return false;
        }
        private void AddRemove(object obj)
        {
            if (obj != null)
            {
                var name = obj.ToString();
                switch (name)
                {
                    case @"AddPlatPor":
                        AddPlatPor();
                       break;
                    case @"RemovePlatPor":
                        RemovePlatPor();
                        break;
                    case @"AddReestr":
                        AddReestr();
                        break;
                    case @"RemoveReestr":
                        RemoveReestr();
                        break;
                }
            }
        }
        /// <summary>
        /// Moves the selected not-mapped Reestr rows to the top of the mapped list and records each
        /// N12REID as a link on the clip. An exception is shown in a message box, and the moves
        /// done before it stay in place.
        /// </summary>
        private void AddReestr()
        {
            try
            {
                // Copying the selection first keeps the loops working on a fixed list while rows
                // leave the collection the selection came from.
                List<CYDALIXDataRowWrapper> lst = new List<CYDALIXDataRowWrapper>(0);
                foreach (CYDALIXDataRowWrapper item in SelectedNotMappedReestrs)
                {
                    lst.Add(item);
                }
                foreach (CYDALIXDataRowWrapper item in lst)
                {
                    NotMappedReestrReportContext.SqlCollection.Remove(item);
                }

                foreach (CYDALIXDataRowWrapper item in lst)
                {
                    // Inserting into the mapped collection raises its change, which reruns
                    // SetReestrSumm once the handler has been attached by a fill.
                    MappedReestrReportContext.SqlCollection.Insert(0, item);
                    decimal n12reid = Convert.ToDecimal(item.Row["N12REID"]);
                    Clip.AddLinkN12(n12reid, 0);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }
        }
        /// <summary>
        /// Reverse of AddReestr: rows go back to the top of the not-mapped list and their links are
        /// marked deleted on the clip by N12REID.
        /// </summary>
        private void RemoveReestr()
        {
            try
            {
                List<CYDALIXDataRowWrapper> lst = new List<CYDALIXDataRowWrapper>(0);
                foreach (CYDALIXDataRowWrapper item in SelectedMappedReestrs)
                {
                    lst.Add(item);
                }
                foreach (CYDALIXDataRowWrapper item in lst)
                {
                    MappedReestrReportContext.SqlCollection.Remove(item);
                }

                foreach (CYDALIXDataRowWrapper item in lst)
                {
                    NotMappedReestrReportContext.SqlCollection.Insert(0, item);
                    decimal n12DEID = Convert.ToDecimal(item.Row["N12REID"]);
                    Clip.MakeDeleted12(n12DEID);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }
        }
        /// <summary>
        /// PlatPor counterpart of AddReestr, keyed by N52SEID and recorded with AddLinkn52.
        /// </summary>
        private void AddPlatPor()
        {
            try
            {
                List<CYDALIXDataRowWrapper> lst = new List<CYDALIXDataRowWrapper>(0);
                foreach (CYDALIXDataRowWrapper item in SelectedNotMappedPlatPor)
                {
                    lst.Add(item);
                }
                foreach (CYDALIXDataRowWrapper item in lst)
                {
                    NotMappedPlatPorReportContext.SqlCollection.Remove(item);
                }

                foreach (CYDALIXDataRowWrapper item in lst)
                {
                    MappedPlatPorReportContext.SqlCollection.Insert(0, item);
                    decimal n52SEID = Convert.ToDecimal(item.Row["N52SEID"]);
                    Clip.AddLinkn52(n52SEID, 0);
                
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }
        }
        /// <summary>
        /// PlatPor counterpart of RemoveReestr, marking each N52SEID link deleted with
        /// MakeDeleted52.
        /// </summary>
        private void RemovePlatPor()
        {
            try
            {
                List<CYDALIXDataRowWrapper> lst = new List<CYDALIXDataRowWrapper>(0);
                foreach (CYDALIXDataRowWrapper item in SelectedMappedPlatPor)
                {
                    lst.Add(item);
                }
                foreach (CYDALIXDataRowWrapper item in lst)
                {
                    MappedPlatPorReportContext.SqlCollection.Remove(item);
                }

                foreach (CYDALIXDataRowWrapper item in lst)
                {
                    NotMappedPlatPorReportContext.SqlCollection.Insert(0, item);
                    decimal n52SEID = Convert.ToDecimal(item.Row["N52SEID"]);
                    Clip.MakeDeleted52(n52SEID);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }
        }
        #endregion

        #region Save
        /// <summary>
        /// OK is enabled only for a clip with unsaved changes, no clip error and no error on this
        /// view model.
        /// </summary>
        protected override bool OnCanOkCommand()
        {
            return Clip != null && Clip.NeedToSave && Clip != null && string.IsNullOrWhiteSpace(Clip.Error) &&
                   string.IsNullOrWhiteSpace(((IDataErrorInfo)this).Error);
        }
        /// <summary>
        /// Validates, asks for confirmation on warnings, then saves. Both mapped report contexts
        /// must exist here, because their collections are read without null checks.
        /// </summary>
        protected override void OnOkCommand()
        {
            RErrorCollection bl = new RErrorCollection();
            if (string.IsNullOrEmpty(((IDataErrorInfo)this).Error))
            {
                // Null name, comment and flags are replaced with empty strings before saving, and
                // a clip with ID 0 is marked New.
                if (Clip.Name == null)
                    Clip.Name = string.Empty;
                if (Clip.Comment == null)
                    Clip.Comment = string.Empty;
                if (Clip.Flags == null)
                    Clip.Flags = string.Empty;
                if (Clip.ID == 0)
                    Clip.New = true;
                StringBuilder str = new StringBuilder();

                if (MappedPlatPorReportContext.SqlCollection.Count == 0)
                {
                    str.AppendLine(@"Платежых поручений нет");
                }
                if (MappedReestrReportContext.SqlCollection.Count == 0)
                {
                    str.AppendLine(@"Реестров  нет");
                }


                // Totals are compared only when both mapped lists have rows. Example: _summPP 500
                // and _summReestrD 480 add a message showing both sums, and Cancel in the dialog
                // stops the save.
                if (str.Length == 0 && _summPP != _summReestrD)
                {
                    str.AppendLine(string.Format("Сумма платежых поручений={0}\n" +
                                                 "Сумма реестров={1}", _summPP, _summReestrD));
                }
                if (str.Length > 0)
                {
                    if (MessageBox.Show(str.ToString(), "Продолжить?", MessageBoxButton.OKCancel,
                                           MessageBoxImage.Warning) == MessageBoxResult.Cancel)
                    {
                        return;
                    }
                }
            }
            else
            {
                base.ShowErrors(new Exception(((IDataErrorInfo)this).Error));
                return;
            }
            // The using block disposes the provider on every path. base.OnOkCommand runs only
            // after a successful commit.
            using (var saveProvider = REnvironment.Current.SaveProviderPool.GetProvider())
            {
                try
                {
                    saveProvider.BeginTransaction(ScriptState);
                    Clip.Save(saveProvider);
                    saveProvider.Commit();
                    base.OnOkCommand();

                }
                catch (RGeneralException ex)
                {
                    // Rollback only when a transaction is still open; the errors carried by the
                    // exception are copied one by one into the list shown below.
                    if (saveProvider.IsTransactionActive)
                        saveProvider.Rollback();
                    foreach (RError item in (RErrorCollection)ex.ErrorCollection)
                        bl.Add(item);
                }
                catch (Exception ex)
                {
                    if (saveProvider.IsTransactionActive)
                        saveProvider.Rollback();
                    // Any other failure is reported as a single SYS_ERROR entry with the exception
                    // message.
                    bl.Add(new RError("SYS_ERROR", ex.Message));
                }

                if (!bl.IsEmpty)
                    ShowErrors(bl);
            }
        }
        #endregion
    }
}
