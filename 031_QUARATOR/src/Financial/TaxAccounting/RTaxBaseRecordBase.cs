/*
 * Abstract base for a client's tax-base records. It keeps the stored columns (client, tax agent's
 * legal person, date, code, amounts, rates, resident status, record source) in nullable backing
 * fields. Their getters call CheckLoad first, so the record is loaded before any value is
 * returned. The class attributes bind these properties to the get, save and delete procedures. The
 * constructor fills in the client, the operation, the date and the agent's legal person. Jpid,
 * TaxAgent and Sbcd are kept in step through their setters and the lazy TaxAgent getter. Before
 * saving, validation requires a client, a legal person and a date.
 */
namespace QUARATOR.Financial.TaxAccounting
{
    using System;
    using QUARATOR.Budgetary.BudgetaryForm;
    using QUARATOR.BudgetaryForm.CustomBudgetaryForm;
    using QUARATOR.Business.BankTopology;
    using QUARATOR.Business.Client;
    using QUARATOR.Business.Core;
    using QUARATOR.Business.Money;
    using QUARATOR.Common;
    using QUARATOR.Core;
    using QUARATOR.Core.Metadata.Reflection;
    using QUARATOR.Financial.FinTopology;
    using QUARATOR.Financial.TaxAccounting.Services;
    using QUARATOR.Unity.Core;

    /// <summary>
    /// ID is passed as input to the load procedure and as input/output to the save procedure.
    /// TypeID, ApplicationStateID and New are mapped only on the side where a column or parameter
    /// name is given.
    /// </summary>
    [RSavedClassProperty("N90OBTP", "p_nOBTP", "TypeID", DeleteName="")]
    [RSavedClassProperty("N90SCDE", "", "ApplicationStateID"), RSavedClassProperty("", "p_nNew", "New"), RLoadProcedure("TAXACCOUNTING.TaxBaseRecord_Get"), RSavedClassProperty("p_nOBID", "p_nOBID", "ID", LoadOraType=QUARATOR.Common.DbParameterType.Number, LoadDirection=System.Data.ParameterDirection.Input, SavedOraType=QUARATOR.Common.DbParameterType.Number, SavedDirection=System.Data.ParameterDirection.InputOutput), RDeleteProcedure("TAXACCOUNTING.TaxBaseRecord_Delete", AutoAddErrorParam=false), RSavedProcedure("TAXACCOUNTING.TaxBaseRecord_Save", AutoAddErrorParam=true)]
    public abstract class RTaxBaseRecordBase : RBusinessObject<RTaxBaseState>, ITaxBaseRecordBase, IBusinessObject<RTaxBaseState>, IBusinessObject, IObject, IObjectReference, IBDObjectReference, QUARATOR.Business.Core.AdditionalInfo.IDynamicTypeDescriptor, IBaseObject, IComparableObject, System.ICloneable, System.ComponentModel.INotifyPropertyChanged, IValidateableObject, System.ComponentModel.ICustomTypeDescriptor, System.ComponentModel.IDataErrorInfo, IXmlSerialaze, IName, IStateableObject<RTaxBaseState>
    {
        private decimal? _agid;
        private DateTime? _apdt;
        private string _code;
        private string _comm;
        /// <summary>
        /// This stays null in the base class. Every derived class shown creates it in each
        /// constructor, before its date setter calls Execute on it.
        /// </summary>
        protected QUARATOR.Financial.TaxAccounting.Services.ClientTaxStatusAdapter Ctsa;
        private decimal? _curc;
        private int? _cles;
        private int? _clst;
        /// <summary>
        /// Resolved from the service locator once per instance. Derived classes use it to set the
        /// resident currency, or the record's own currency, on the ISum views they build.
        /// </summary>
        protected ICurrencyManager MCurrencyManager = ServiceLocator.Instance.Resolve<ICurrencyManager>();
        private decimal? _clid;
        private INatural _client;
        private decimal? _frid;
        private decimal? _jpid;
        private decimal? _linkProfitCode;
        private decimal? _pctt;
        private decimal? _pctx;
        private decimal? _curs;
        private decimal? _phid;
        /// <summary>
        /// Unlike the other amounts this is not nullable, so a new or unloaded record reads zero
        /// rather than null.
        /// </summary>
        private decimal _ptsb;
        private decimal? _ptsa;
        private decimal? _ptrt;
        private decimal? _pftx;
        private decimal? _ptxr;
        /// <summary>
        /// Zero by default, so a record made with the parameterless constructor reports
        /// RecordSource as the enum member with value 0.
        /// </summary>
        private int _soid;
        private decimal? _seid;
        private decimal? _summ;
        private IDepartment _taxAgent;

        protected RTaxBaseRecordBase()
        {
        }

        /// <summary>
        /// bNew goes to the base class. The remaining arguments fill the client, the operation id,
        /// the date and the agent's legal person directly, without going through their setters.
        /// </summary>
        protected RTaxBaseRecordBase(bool bNew, decimal ClientId, decimal OpidId, DateTime OperDate, decimal OperOwid, decimal Jpid) : base(bNew)
        {
            this._clid = new decimal?(ClientId);
            this._seid = new decimal?(OpidId);
            this._apdt = new DateTime?(OperDate);
            // A Jpid of zero means the caller gave no agent. The legal person is then taken from
            // the parent owner of department OperOwid. If that department is not found or has no
            // parent owner, _jpid stays null and validation reports it. For example, Jpid 0 with
            // OperOwid 42 uses the legal person of department 42's ParentOwner1.
            if (Jpid == 0M)
            {
                IDepartment objectDepartment = QUARATOR.BusinessFactory.RBusinessObjectFactory.Current.GetObject(OperOwid, typeof(IDepartment)) as IDepartment;
                if ((objectDepartment != null) && (objectDepartment.ParentOwner1 != null))
                {
                    this._jpid = new decimal?(objectDepartment.ParentOwner1.LegalPerson.ID);
                }
            }
            else
            {
                this._jpid = new decimal?(Jpid);
            }
            // New records built here are always marked as entered by the operator; the
            // parameterless constructor leaves Soid at zero.
            this.RecordSource = RDatabaseRecordSource.Operator;
        }

        /// <summary>
        /// Errors are collected rather than returned early, so a record missing all three values
        /// gets three messages on top of the base class's errors. Reading Client here may trigger
        /// the lazy client lookup.
        /// </summary>
        protected override IErrorCollection VirtValidateBeforeSaving(IRSaveProvider provider)
        {
            IErrorCollection collection = base.VirtValidateBeforeSaving(provider);
            if (this.Client == null)
            {
                collection.Add(new RError("TEXT", "Не задан налогоплательщик"));
            }
            if (!this.Jpid.HasValue)
            {
                collection.Add(new RError("TEXT", "Не задан налоговый агент"));
            }
            if (!this.Apdt.HasValue)
            {
                collection.Add(new RError("TEXT", "Не задан дата для налогового периода"));
            }
            return collection;
        }

        [RSavedProperty("N90CLID", "p_nCLID")]
        protected decimal? Clid
        {
            get
            {
                this.CheckLoad();
                return this._clid;
            }
            set
            {
                this._clid = value;
            }
        }

        /// <summary>
        /// Fetched once from Clid as a natural client and cached. The Clid setter does not reset
        /// the cache, so a later Clid change is not reflected until a new instance is made. A null
        /// Clid gives null, and a factory result that is not INatural leaves the cache empty, so
        /// the lookup is retried on the next read.
        /// </summary>
        public INatural Client
        {
            get
            {
                if ((this._client == null) && this.Clid.HasValue)
                {
                    this._client = QUARATOR.BusinessFactory.RBusinessObjectFactory.Current.GetObject(this.Clid.Value, RObjectStandardTypes.NaturalClient) as INatural;
                }
                return this._client;
            }
        }

        [RSavedProperty("N90JPID", "")]
        public decimal? Jpid
        {
            get
            {
                this.CheckLoad();
                return this._jpid;
            }
            // Also raises TaxAgent changed; a cached agent of another legal person is cleared
            // together with Sbcd, so TaxAgent looks the department up again on the next read.
            set
            {
                this._jpid = value;
                if ((this._taxAgent != null) && (value != this._taxAgent.LegalPerson.ID))
                {
                    this._taxAgent = null;
                    this.Sbcd = null;
                }
                base.RaisePropertyChanged<decimal?>(() => this.Jpid);
                base.RaisePropertyChanged<IDepartment>(() => this.TaxAgent);
            }
        }

        [RValidateProperty]
        public IDepartment TaxAgent
        {
            // A null or zero Jpid gives no agent and clears Sbcd. Otherwise
            // RGetDepartmentByJPIDAdapter finds the department id for the legal person. A
            // non-positive OWID leaves the cache null, so the service runs again on every read
            // until a department is found. Sbcd is taken from the found department's bank.
            get
            {
                if (this._taxAgent == null)
                {
                    if (this.Jpid.HasValue && (this.Jpid.GetValueOrDefault() != decimal.Zero))
                    {
                        RGetDepartmentByJPIDAdapter service = new RGetDepartmentByJPIDAdapter(this.Jpid.Value);
                        service.Execute();
                        if (service.OWID > 0M)
                        {
                            this._taxAgent = QUARATOR.BusinessFactory.RBusinessObjectFactory.Current.GetObject(service.OWID, typeof(IDepartment)) as IDepartment;
                            this.Sbcd = (this._taxAgent != null) ? new decimal?(this._taxAgent.Bank.ID) : null;
                        }
                    }
                    else
                    {
                        this._taxAgent = null;
                        this.Sbcd = null;
                    }
                }
                return this._taxAgent;
            }
            set
            {
                // The cache is assigned before Jpid. Because of this, the Jpid setter sees a
                // matching legal person and does not discard the new agent. A null value fails
                // here, since its LegalPerson is read.
                this._taxAgent = value;
                this.Jpid = new decimal?(this._taxAgent.LegalPerson.ID);
                this.Sbcd = new decimal?(this._taxAgent.Bank.ID);
                base.RaisePropertyChanged<IDepartment>(() => this.TaxAgent);
            }
        }

        /// <summary>
        /// This has a save parameter but no load column, so after loading it stays null until
        /// TaxAgent is read or assigned.
        /// </summary>
        [RSavedProperty("", "p_nSBCD")]
        protected decimal? Sbcd { get; set; }

        [RSavedProperty("N90APDT", "p_dAPDT"), RValidateProperty]
        public DateTime? Apdt
        {
            get
            {
                this.CheckLoad();
                return this._apdt;
            }
            set
            {
                this._apdt = value;
            }
        }

        /// <summary>
        /// A null backing value is replaced by an empty string on read and kept. Derived classes
        /// match this text against reference code names.
        /// </summary>
        [RSavedProperty("N90CODE", "p_sCODE")]
        protected string Code
        {
            get
            {
                this.CheckLoad();
                return (this._code ?? (this._code = string.Empty));
            }
            set
            {
                this._code = value;
            }
        }

        [RSavedProperty("N90PTSB", "p_nPTSB")]
        protected decimal Ptsb
        {
            get
            {
                this.CheckLoad();
                return this._ptsb;
            }
            set
            {
                this._ptsb = value;
            }
        }

        [RSavedProperty("N90PFTX", "p_nPFTX")]
        protected decimal? Pftx
        {
            get
            {
                this.CheckLoad();
                return this._pftx;
            }
            set
            {
                this._pftx = value;
            }
        }

        [RSavedProperty("N90SEID", "p_nOPID")]
        public decimal? Seid
        {
            get
            {
                this.CheckLoad();
                return this._seid;
            }
            set
            {
                this._seid = value;
            }
        }

        [RSavedProperty("N90COMM", "p_sCOMM")]
        public string Comment
        {
            get
            {
                this.CheckLoad();
                return (this._comm ?? (this._comm = string.Empty));
            }
            set
            {
                this._comm = value;
            }
        }

        [RSavedProperty("N90PPTR", "p_nPPTR")]
        public decimal? LinkProfitCode
        {
            get
            {
                this.CheckLoad();
                return this._linkProfitCode;
            }
            set
            {
                this._linkProfitCode = value;
            }
        }

        /// <summary>
        /// This property and the others with an empty save name have only a load column, so values
        /// set on them are not passed to the save procedure.
        /// </summary>
        [RSavedProperty("N90AGID", "")]
        protected decimal? Agid
        {
            get
            {
                this.CheckLoad();
                return this._agid;
            }
            set
            {
                this._agid = value;
            }
        }

        [RSavedProperty("N90SUMM", "")]
        protected decimal? Summ
        {
            get
            {
                this.CheckLoad();
                return this._summ;
            }
            set
            {
                this._summ = value;
            }
        }

        [RSavedProperty("N90CURC", "")]
        protected decimal? Curc
        {
            get
            {
                this.CheckLoad();
                return this._curc;
            }
            set
            {
                this._curc = value;
            }
        }

        [RSavedProperty("N90CURS", "")]
        protected decimal? Curs
        {
            get
            {
                this.CheckLoad();
                return this._curs;
            }
            set
            {
                this._curs = value;
            }
        }

        [RSavedProperty("N90PTSA", "")]
        protected decimal? Ptsa
        {
            get
            {
                this.CheckLoad();
                return this._ptsa;
            }
            set
            {
                this._ptsa = value;
            }
        }

        [RSavedProperty("N90PTRT", "")]
        protected decimal? Ptrt
        {
            get
            {
                this.CheckLoad();
                return this._ptrt;
            }
            set
            {
                this._ptrt = value;
            }
        }

        [RSavedProperty("N90PTXR", "p_nPTXR")]
        protected decimal? Ptxr
        {
            get
            {
                this.CheckLoad();
                return this._ptxr;
            }
            set
            {
                this._ptxr = value;
            }
        }

        [RSavedProperty("N90PCTX", "")]
        protected decimal? Pctx
        {
            get
            {
                this.CheckLoad();
                return this._pctx;
            }
            set
            {
                this._pctx = value;
            }
        }

        [RSavedProperty("N90PCTT", "")]
        protected decimal? Pctt
        {
            get
            {
                this.CheckLoad();
                return this._pctt;
            }
            set
            {
                this._pctt = value;
            }
        }

        [RSavedProperty("N90CLST", "p_nCLST")]
        public int? Clst
        {
            get
            {
                this.CheckLoad();
                return this._clst;
            }
            set
            {
                this._clst = value;
                // ClientTaxStatus is derived from Clst, so its change is raised here as well.
                base.RaisePropertyChanged<string>(() => this.ClientTaxStatus);
            }
        }

        /// <summary>
        /// 1 gives "Резидент" (resident), 0 gives "Нерезидент" (non-resident), any other number
        /// gives "Не определялся" (was not determined), and null gives "Не определен" (not
        /// defined).
        /// </summary>
        public string ClientTaxStatus
        {
            get
            {
                if (this.Clst.HasValue)
                {
                    switch (this.Clst.Value)
                    {
                        case 1:
                            return "Резидент";

                        case 0:
                            return "Нерезидент";
                    }
                    return "Не определялся";
                }
                return "Не определен";
            }
        }

        [RSavedProperty("N90PCLES", "")]
        protected int? Cles
        {
            get
            {
                this.CheckLoad();
                return this._cles;
            }
            set
            {
                this._cles = value;
            }
        }

        /// <summary>
        /// Unlike ClientTaxStatus, this has no third text: any value other than 1, for example 0 or
        /// 2, reads as non-resident, and only null gives the not-defined text.
        /// </summary>
        public string ClientTaxStatusEnd
        {
            get
            {
                if (this.Cles.HasValue)
                {
                    if (this.Cles.Value == 1)
                    {
                        return "Резидент";
                    }
                    return "Нерезидент";
                }
                return "Не определен";
            }
        }

        [RSavedProperty("N90PHID", "")]
        protected decimal? Phid
        {
            get
            {
                this.CheckLoad();
                return this._phid;
            }
            set
            {
                this._phid = value;
            }
        }

        [RSavedProperty("N90SOID", "")]
        protected int Soid
        {
            get
            {
                this.CheckLoad();
                return this._soid;
            }
            set
            {
                this._soid = value;
            }
        }

        /// <summary>
        /// The cast has no range check. A stored number that matches no enum member comes back as
        /// an undefined RecordSource value, and the setter stores the enum's underlying number.
        /// </summary>
        public RDatabaseRecordSource RecordSource
        {
            get
            {
                return (RDatabaseRecordSource)this.Soid;
            }
            set
            {
                this.Soid = (int)value;
            }
        }

        [RSavedProperty("N90FRID", "")]
        protected decimal? Frid
        {
            get
            {
                this.CheckLoad();
                return this._frid;
            }
            set
            {
                this._frid = value;
            }
        }
    }
}
