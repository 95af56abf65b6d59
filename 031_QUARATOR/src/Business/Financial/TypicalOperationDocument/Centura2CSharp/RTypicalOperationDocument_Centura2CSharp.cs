/*
 * Represents a typical operation document record: it loads its fields from a database row, exposes
 * them as change-notifying properties, and writes them back through the insert, update and delete
 * service adapters. Nested parts are created lazily on first read, most of them under a lock on
 * SyncObject with a double check. These parts are a balance schema, an out-of-balance accounting
 * schema, an assignment template collection, cash symbols, the parent document and an analytical
 * SQL text. Scalar getters call CheckLoad before returning a field. Saving writes the document row
 * first when needed, then saves only the nested parts already created; XML, merge, validation and
 * reference code delegate to both schemas.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Linq.Expressions;
using QUARATOR.Business.Core;
using QUARATOR.Business.Core.AdditionalInfo;
using QUARATOR.BusinessFactory;
using QUARATOR.Collection;
using QUARATOR.Core;
using QUARATOR.Common;
using QUARATOR.Interfaces;
using QUARATOR.TypeManager;
using QUARATOR.Legal;
using QUARATOR.ViewModel.Core;
using QUARATOR.Xml;
using QUARATOR.Business.Financial.Internal.Service;

namespace QUARATOR.Business.Financial.TypicalOperationDocument.Centura2CSharp
{
    [QUARATOR.Common.RSavedClassPropertyAttribute("T61FTPN", "Name"),
    QUARATOR.BusinessFactory.RBusinessFactoryCacheableAttribute(KeepForever = true)]
    partial class RTypicalOperationDocument : QUARATOR.Common.RTypicalObject, ITypicalOperationDocument
    {
        /// <summary>
        /// Cache for the shared Empty instance.
        /// </summary>
        static ITypicalOperationDocument m_Empty;
        /// <summary>
        /// Shared placeholder with ID 0 and a fixed display name, built on first read and flagged
        /// as loaded through the private constructor; later reads return the cached instance.
        /// </summary>
        public static ITypicalOperationDocument Empty
        {
            get
            {
                ITypicalOperationDocument typicalOperationDocument = m_Empty;
                if (typicalOperationDocument == null)
                {
                    typicalOperationDocument = new RTypicalOperationDocument(new Decimal(0), "<Нет>", true);
                    m_Empty = typicalOperationDocument;
                }
                return typicalOperationDocument;
            }
        }
        /// <summary>
        /// Constructor for an existing document by ID; the parent getter calls it with
        /// ObjectUsingMode.New.
        /// </summary>
        internal RTypicalOperationDocument(Decimal id, ObjectUsingMode usingMode) : base(id, usingMode)
        {
        }
        /// <summary>
        /// Sets _IsLoad directly from the argument; being private, in this class only Empty uses
        /// it, passing true.
        /// </summary>
        private RTypicalOperationDocument(Decimal id, string name, bool loaded) : base(id, name)
        {
            _IsLoad = loaded;
        }
        public RTypicalOperationDocument() : base(ObjectUsingMode.New)
        {
        }
        /// <summary>
        /// Tags every instance with the typical document type after base initialization; VirtSave
        /// later sends this TypeID to the insert or update procedure.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();
            SetTypeID(RObjectStandardTypes.TypeTypicalDocument);
        }
        /// <summary>
        /// Parent object; when set, its ID takes precedence over
        /// m_ParentTypicalOperationDocumentID.
        /// </summary>
        ITypicalOperationDocument m_ParentTypicalOperationDocument;
        Decimal m_ParentTypicalOperationDocumentID;
        string m_NumberTemplate;
        string m_PrintReportName;
        bool m_IsNaturalAgreeSupported;
        bool m_IsLegalAgreeSupported;
        /// <summary>
        /// Raw bit set behind IsCash, CanWithdraw and CanIncome.
        /// </summary>
        RCashFlags m_CashFlags;
        string m_DefaultCashSymbol;
        int m_PrintCopy;
        bool? m_IsStandard;
        /// <summary>
        /// Cached analytical SQL text; null means not yet fetched, and empty means it was fetched
        /// with no result or the ID was 0.
        /// </summary>
        string m_SQL;
        RFinancialAccountingSxema m_FinancialAccountingSxema;
        RFinancialAccountingSxema m_OutOfBalanceFinancialAccountingSxema;
        /// <summary>
        /// Null until AssignmentTemplateCollection is first read; VirtSave and NeedToSave skip it
        /// while it is null.
        /// </summary>
        RAssignmentCollection m_AssignmentTemplateCollection;
        /// <summary>
        /// Balance schema (third constructor argument true), created on first read with a
        /// double-checked lock, in Edit mode when this document is in edit mode and New otherwise.
        /// The setter dereferences the value to set its back-reference to this document, so null is
        /// not accepted.
        /// </summary>
        public RFinancialAccountingSxema FinancialAccountingSxema
        {
            get
            {
                var financialAccountingSxema = m_FinancialAccountingSxema;
                if (financialAccountingSxema == null)
                {
                    lock (SyncObject)
                    {
                        financialAccountingSxema = m_FinancialAccountingSxema;
                        if (financialAccountingSxema == null)
                        {
                            financialAccountingSxema = new RFinancialAccountingSxema(this, IsEditMode ? ObjectUsingMode.Edit : ObjectUsingMode.New, true);
                            m_FinancialAccountingSxema = financialAccountingSxema;
                        }
                    }
                }
                return financialAccountingSxema;
            }
            set
            {
                m_FinancialAccountingSxema = value;
                m_FinancialAccountingSxema.TypicalOperationDocument = this;
            }
        }
        RCashSymbolCollection _cashSymbolCollection;
        /// <summary>
        /// Created and loaded on first read without a lock; later reads return the same collection.
        /// </summary>
        public ICashSymbolCollection CashSymbolCollection
        {
            get
            {
                if (_cashSymbolCollection == null)
                {
                    _cashSymbolCollection = new RCashSymbolCollection(this);
                    _cashSymbolCollection.Load();
                }

                return _cashSymbolCollection;
            }
        }
        /// <summary>
        /// Same lazy, locked creation as FinancialAccountingSxema but with false as the third
        /// argument, which the XML methods pair with the out-of-balance node.
        /// </summary>
        public RFinancialAccountingSxema OutOfBalanceFinancialAccountingSxema
        {
            get
            {
                var outOfBalanceFinancialAccountingSxema = m_OutOfBalanceFinancialAccountingSxema;
                if (outOfBalanceFinancialAccountingSxema == null)
                {
                    lock (SyncObject)
                    {
                        outOfBalanceFinancialAccountingSxema = m_OutOfBalanceFinancialAccountingSxema;
                        if (outOfBalanceFinancialAccountingSxema == null)
                        {
                            outOfBalanceFinancialAccountingSxema = new RFinancialAccountingSxema(this, IsEditMode ? ObjectUsingMode.Edit : ObjectUsingMode.New, false);
                            m_OutOfBalanceFinancialAccountingSxema = outOfBalanceFinancialAccountingSxema;
                        }
                    }
                }
                return outOfBalanceFinancialAccountingSxema;
            }
            set
            {
                m_OutOfBalanceFinancialAccountingSxema = value;
                m_OutOfBalanceFinancialAccountingSxema.TypicalOperationDocument = this;
            }
        }
        /// <summary>
        /// True when the base object needs saving, or an already created schema needs saving, or
        /// the assignment template collection has changed. Parts never read stay null and are not
        /// checked, so untouched lazy parts never force a save.
        /// </summary>
        public override bool NeedToSave
        {
            get
            {
                bool needToSave = base.NeedToSave;
                if (!needToSave && m_OutOfBalanceFinancialAccountingSxema != null)
                {
                    needToSave = m_OutOfBalanceFinancialAccountingSxema.NeedToSave;
                }
                if (!needToSave && m_FinancialAccountingSxema != null)
                {
                    needToSave = m_FinancialAccountingSxema.NeedToSave;
                }
                var assignmentCollection = m_AssignmentTemplateCollection;
                if (!needToSave && assignmentCollection != null)
                {
                    needToSave = assignmentCollection.Changed;
                }
                return needToSave;
            }
        }
        /// <summary>
        /// Stored parent ID, column T61PDOC. The getter prefers the ID of an assigned parent
        /// object, so setting only this value has no visible effect while a parent object is held;
        /// VirtLoad clears the object before setting the ID.
        /// </summary>
        [QUARATOR.Common.RSavedPropertyAttribute("T61PDOC")]
        Decimal ParentTypicalOperationDocumentID
        {
            get
            {
                CheckLoad();
                if (m_ParentTypicalOperationDocument == null)
                {
                    return m_ParentTypicalOperationDocumentID;
                }
                return m_ParentTypicalOperationDocument.ID;
            }
            set
            {
                m_ParentTypicalOperationDocumentID = value;
            }
        }
        /// <summary>
        /// Returns null when the stored ID is 0 or less; otherwise it builds the parent from that
        /// ID on first read under the lock. The setter replaces the object, which then also
        /// supplies ParentTypicalOperationDocumentID.
        /// </summary>
        public ITypicalOperationDocument ParentTypicalOperationDocument
        {
            get
            {
                if (m_ParentTypicalOperationDocument == null)
                {
                    lock (SyncObject)
                    {
                        if (m_ParentTypicalOperationDocument == null && ParentTypicalOperationDocumentID > 0)
                        {
                            m_ParentTypicalOperationDocument = new RTypicalOperationDocument(ParentTypicalOperationDocumentID, ObjectUsingMode.New);
                        }
                    }
                }
                return m_ParentTypicalOperationDocument;
            }
            set
            {
                m_ParentTypicalOperationDocument = value;
                RaisePropertyChanged(() => this.ParentTypicalOperationDocument);
            }
        }

        [QUARATOR.Common.RSavedPropertyAttribute("T61FNTT")]
        public string NumberTemplate
        {
            get
            {
                CheckLoad();
                return m_NumberTemplate;
            }
            set
            {
                m_NumberTemplate = value;
                RaisePropertyChanged(() => this.NumberTemplate);
            }
        }
        /// <summary>
        /// Explicit interface view that wraps the template string in a new RTemplate on every read.
        /// </summary>
        ITemplate ITypicalOperationDocument.NumberTemplate
        {
            get
            {
                return new RTemplate(NumberTemplate);
            }
        }
        /// <summary>
        /// Interface view that returns the same lazily built collection as
        /// AssignmentTemplateCollection.
        /// </summary>
        IAssignmentCollection ITypicalOperationDocument.AssignmentCollection
        {
            get
            {
                return this.AssignmentTemplateCollection;
            }
        }
        /// <summary>
        /// A new document gets an empty collection without a query. Otherwise each t64 row linked
        /// to this ID through :nIDTP, ordered by t64prio then t64fdtt, becomes one
        /// RAssignmentTemplate in this document's edit or new mode.
        /// </summary>
        RAssignmentCollection GetAssignmentTemplateCollection()
        {
            var res = new RAssignmentCollection();
            if (!New)
            {
                string sql = "SELECT * FROM t64 where t64type=1 and t64fhtp=:nIDTP  order  by t64prio,t64fdtt";
                QUARATOR.Common.RBaseCommand command = new QUARATOR.Common.RBaseCommand(sql);
                command.Parameters.Add("nIDTP", ID);
                // The pooled provider and the reader are disposed once all rows are read.
                using (var provider = REnvironment.Current.SaveProviderPool.GetProvider())
                using (var dr = provider.ExecuteReader(command.SQL, command.Parameters))
                {
                    while (dr.Read())
                    {
                        var item = new RAssignmentTemplate(this, IsEditMode ? ObjectUsingMode.Edit : ObjectUsingMode.New);
                        item.Load(dr);
                        res.Add(item);
                    }
                }
            }
            return res;
        }
        /// <summary>
        /// Built once by GetAssignmentTemplateCollection under the lock and reused afterwards, so
        /// later database changes are not re-read into it.
        /// </summary>
        [LoadedCollection(ItemType = typeof(RAssignmentTemplate))]
        public IAssignmentCollection AssignmentTemplateCollection
        {
            get
            {
                var assignmentTemplateCollection = m_AssignmentTemplateCollection;
                if (assignmentTemplateCollection == null)
                {
                    lock (SyncObject)
                    {
                        assignmentTemplateCollection = m_AssignmentTemplateCollection;
                        if (assignmentTemplateCollection == null)
                        {
                            assignmentTemplateCollection = GetAssignmentTemplateCollection();
                            m_AssignmentTemplateCollection = assignmentTemplateCollection;
                        }
                    }
                }
                return assignmentTemplateCollection;
            }
        }
        /// <summary>
        /// Never returns null: the setter turns null or whitespace into an empty string, and the
        /// getter maps an unset field to empty. For example, setting "  " stores "".
        /// </summary>
        [QUARATOR.Common.RSavedPropertyAttribute("T61DCFC")]
        public string PrintReportName
        {
            get
            {
                CheckLoad();
                return m_PrintReportName ?? string.Empty;
            }
            set
            {
                m_PrintReportName = string.IsNullOrWhiteSpace(value) ? string.Empty : value;
                RaisePropertyChanged(() => this.PrintReportName);
            }
        }
        /// <summary>
        /// Fetches the text once through RGetAnalyticalSignSQL, passing the ID truncated to long;
        /// an ID of 0 skips the call. A null result is cached as an empty string, so it is not
        /// requested again.
        /// </summary>
        string GetSQL()
        {
            var sql = m_SQL;
            if (sql == null)
            {
                lock (SyncObject)
                {
                    sql = m_SQL;
                    if (sql == null)
                    {
                        if (ID != 0)
                        {
                            var serviceAdapter = new QUARATOR.Business.Financial.Internal.Service.RGetAnalyticalSignSQL() { IDTP = (long)ID };
                            serviceAdapter.Execute();
                            sql = serviceAdapter.SQL;
                        }
                        sql = m_SQL = sql ?? string.Empty;
                    }
                }
            }
            return sql;
        }
        public string SQL
        {
            get
            {
                CheckLoad();
                return GetSQL();
            }
            // The private setter writes the cache directly and never calls the service.
            private set
            {
                m_SQL = value;
                RaisePropertyChanged(() => this.SQL);
            }
        }
        [QUARATOR.Common.RSavedPropertyAttribute("T61PCOP")]
        public int PrintCopy
        {
            get
            {
                CheckLoad();
                return m_PrintCopy;
            }
            set
            {
                m_PrintCopy = value;
                NotifyPropertyChanged(() => this.PrintCopy);
            }
        }
        /// <summary>
        /// Stored as character 1 of the T61FLAG string by VirtLoad and VirtSave.
        /// </summary>
        [QUARATOR.Common.RSavedPropertyAttribute("IsNaturalAgreeSupported")]
        public bool IsNaturalAgreeSupported
        {
            get
            {
                CheckLoad();
                return m_IsNaturalAgreeSupported;
            }
            set
            {
                m_IsNaturalAgreeSupported = value;
                RaisePropertyChanged(() => this.IsNaturalAgreeSupported);
            }
        }
        /// <summary>
        /// Stored as character 2 of the same T61FLAG string.
        /// </summary>
        [QUARATOR.Common.RSavedPropertyAttribute("IsLegalAgreeSupported")]
        public bool IsLegalAgreeSupported
        {
            get
            {
                CheckLoad();
                return m_IsLegalAgreeSupported;
            }
            set
            {
                m_IsLegalAgreeSupported = value;
                RaisePropertyChanged(() => this.IsLegalAgreeSupported);
            }
        }
        /// <summary>
        /// Set only by VirtLoad and the cash properties. The setter maps -1 to 0; for example, a
        /// stored T61CASH of -1 makes IsCash, CanWithdraw and CanIncome all read false.
        /// </summary>
        public RCashFlags CashFlags
        {
            get
            {
                CheckLoad();
                return m_CashFlags;
            }
            private set
            {
                if (value == (RCashFlags)(-1))
                    value = 0;
                m_CashFlags = value;
            }
        }
        /// <summary>
        /// Toggles only the IsCash bit. DefaultCashSymbol is also notified because its getter
        /// returns empty while IsCash is false.
        /// </summary>
        [QUARATOR.Common.RSavedPropertyAttribute("IsCash")]
        public bool IsCash
        {
            get
            {
                return CashFlags.BitGet(RCashFlags.IsCash);
            }
            set
            {
                CashFlags = CashFlags.SetFlag(RCashFlags.IsCash, value);
                RaisePropertyChanged(() => this.IsCash);
                RaisePropertyChanged(() => this.DefaultCashSymbol);
            }
        }
        /// <summary>
        /// The getter is false whenever IsCash is off, even if the bit is stored, while the setter
        /// writes the bit regardless. For example, with only the CanWithdraw bit set this reads
        /// false, and VirtSave then omits that bit because it rebuilds the flags from these
        /// getters.
        /// </summary>
        [QUARATOR.Common.RSavedPropertyAttribute("CanWithdraw")]
        public bool CanWithdraw
        {
            get
            {
                return IsCash && CashFlags.BitGet(RCashFlags.CanWithdraw);
            }
            set
            {
                CashFlags = CashFlags.SetFlag(RCashFlags.CanWithdraw, value);
                RaisePropertyChanged(() => CanWithdraw);
            }
        }
        /// <summary>
        /// Same rule as CanWithdraw, applied to the CanIncome bit.
        /// </summary>
        [QUARATOR.Common.RSavedPropertyAttribute("CanIncome")]
        public bool CanIncome
        {
            get
            {
                return IsCash && CashFlags.BitGet(RCashFlags.CanIncome);

            }
            set
            {
                CashFlags = CashFlags.SetFlag(RCashFlags.CanIncome, value);
                RaisePropertyChanged(() => CanIncome);
            }
        }
        /// <summary>
        /// Returns empty while IsCash is false but keeps the stored symbol, so the symbol reappears
        /// when IsCash is turned on again.
        /// </summary>
        [QUARATOR.Common.RSavedPropertyAttribute("T61KSSV")]
        public string DefaultCashSymbol
        {
            get
            {
                CheckLoad();
                if (!IsCash)
                    return string.Empty;
                return m_DefaultCashSymbol ?? string.Empty;
            }
            set
            {
                m_DefaultCashSymbol = value;
                NotifyPropertyChanged(() => this.DefaultCashSymbol);
            }
        }
        /// <summary>
        /// Maps one T61 row onto the fields through their setters, so property-change notifications
        /// fire during the load.
        /// </summary>
        protected override void VirtLoad(IDataRecord reader)
        {
            SetID(Convert.ToDecimal(reader["T61FHTP"]));
            Name = Convert.ToString(reader["T61FTPN"]);
            // Both agree flags are reset first so a reload clears values from an earlier row;
            // T61FLAG then turns each one on only where its character is "1".
            IsNaturalAgreeSupported = false;
            IsLegalAgreeSupported = false;
            var flags = Convert.ToString(reader["T61FLAG"]);
            if (flags.ByteGet(1) == "1")
            {
                this.IsNaturalAgreeSupported = true;
            }
            if (flags.ByteGet(2) == "1")
            {
                this.IsLegalAgreeSupported = true;
            }
            NumberTemplate = Convert.ToString(reader["T61FNTT"]);
            PrintReportName = Convert.ToString(reader["T61DCFC"]);
            DefaultCashSymbol = Convert.ToString(reader["T61KSSV"]);
            // A null T61CASH leaves CashFlags at its previous value instead of clearing it.
            var obj = reader["T61CASH"];
            if (obj != DBNull.Value)
            {
                CashFlags = (RCashFlags)Convert.ToInt32(obj);
            }
            // The parent ID and the cached parent object are cleared before T61PDOC is read, so a
            // null column yields no parent rather than a stale one.
            ParentTypicalOperationDocumentID = 0;
            this.m_ParentTypicalOperationDocument = null;
            obj = reader["T61PDOC"];
            if (obj != DBNull.Value)
            {
                ParentTypicalOperationDocumentID = Convert.ToDecimal(obj);
            }
            // A null T61PCOP leaves PrintCopy at its previous value.
            obj = reader["T61PCOP"];
            if (obj != DBNull.Value)
            {
                PrintCopy = Convert.ToInt32(obj);
            }
            // SavedPropColl.SetDinProp is called only in edit mode, after every field has been
            // set.
            if (IsEditMode)
            {
                SavedPropColl.SetDinProp(this);
            }
        }

        /// <summary>
        /// Reads by this ID through RLoadTypicalOperationDocumentService and loads only the first
        /// row. If no row comes back, it throws RTypicalOperationDocumentNotFoundException with the
        /// ID cast to long.
        /// </summary>
        protected override void VirtLoad(IRSaveProvider provider)
        {
            using (var dataReader = new RLoadTypicalOperationDocumentService(this.ID).GetDataReader(provider))
            {
                if (dataReader.Read())
                {
                    Load(dataReader);
                }
                else
                {
                    throw new RTypicalOperationDocumentNotFoundException((long)this.ID);
                }
            }
        }

        /// <summary>
        /// Deletes both schemas before the document row, then lets the base class finish. Reading
        /// the schema properties here creates them if they were never loaded.
        /// </summary>
        protected override void VirtDelete(IRSaveProvider provider)
        {
            this.FinancialAccountingSxema.Delete(provider);
            this.OutOfBalanceFinancialAccountingSxema.Delete(provider);
            new RTypicalDocumentDeleteService() { TypicalDocumentID = this.ID }.Execute(provider);
            base.VirtDelete(provider);
        }

        /// <summary>
        /// Writes the document row only when it is new, changed or imported from XML, then saves
        /// each nested part that was already created.
        /// </summary>
        protected override void VirtSave(IRSaveProvider provider)
        {
            if (New || Changed || this.IsLoadedFromXml)
            {
                RTypicalDocumentInsertService serviceAdapter = null;
                // ID ranges follow IsStandard: a standard document above 10000, or a non-standard
                // one below 10000, has its ID reset to 0 and gets a new one from GetNextID. For
                // example, an imported standard document with ID 10500 becomes 0 and then takes
                // GetNextID(true). An ID of exactly 10000 is kept in either case.
                if (New || this.IsLoadedFromXml)
                {
                    if (IsStandard && this.ID > 10000)
                    {
                        SetID(0);
                    }
                    else if (!IsStandard && this.ID < 10000)
                    {
                        SetID(0);
                    }
                    if (this.ID == 0)
                    {
                        SetID(GetNextID(IsStandard));
                    }

                    serviceAdapter = new RTypicalDocumentInsertService();
                }
                else
                {
                    // The update adapter inherits all the insert parameters, so the assignments
                    // below serve both adapters.
                    serviceAdapter = new RTypicalDocumentUpdateService();
                }
                serviceAdapter.TypicalDocumentID = ID;
                // ParentTypeDoc stays null unless the parent ID is above 0, so a missing parent is
                // written as null rather than 0.
                serviceAdapter.ParentTypeDoc = null;
                if (ParentTypicalOperationDocumentID > 0)
                {
                    serviceAdapter.ParentTypeDoc = ParentTypicalOperationDocumentID;
                }
                serviceAdapter.TypeID = (Decimal)TypeID;
                serviceAdapter.TypeDoc = 1;
                serviceAdapter.PrintCopy = PrintCopy;
                // Non-cash documents always send an empty cash symbol.
                serviceAdapter.KassaSymbol = IsCash ? DefaultCashSymbol : string.Empty;
                serviceAdapter.Name = Name;
                serviceAdapter.NumberTemplate = NumberTemplate;
                serviceAdapter.PrintReportName = PrintReportName;

                // The flags are rebuilt from an empty string with positions 1 and 2 set, the same
                // positions VirtLoad reads from T61FLAG.
                string flags = string.Empty;
                flags = flags.ByteSet(1, IsNaturalAgreeSupported ? "1" : "0");
                flags = flags.ByteSet(2, IsLegalAgreeSupported ? "1" : "0");
                serviceAdapter.Flags = flags;
                // The cash bits are rebuilt from the getters rather than copied from m_CashFlags.
                // As a result, withdraw and income bits are written only for cash documents, and
                // any bit other than these three is dropped.
                var cashFlag = RCashFlags.NoBits;
                cashFlag = cashFlag.SetFlag(RCashFlags.IsCash, IsCash);
                cashFlag = cashFlag.SetFlag(RCashFlags.CanWithdraw, CanWithdraw);
                cashFlag = cashFlag.SetFlag(RCashFlags.CanIncome, CanIncome);
                serviceAdapter.CashFlags = (int)cashFlag;
                serviceAdapter.Execute(provider);
            }

            // A schema is saved only if it was created; for a new document it first takes this
            // document's ID.
            if (m_OutOfBalanceFinancialAccountingSxema != null)
            {
                if (New)
                {
                    m_OutOfBalanceFinancialAccountingSxema.ID = this.ID;
                }
                m_OutOfBalanceFinancialAccountingSxema.Save(provider);
            }

            // Templates are saved only if the collection was ever read.
            var assignmentTemplateCollection = m_AssignmentTemplateCollection;
            if (assignmentTemplateCollection != null)
            {
                foreach (RAssignmentTemplate assignmentTemplate in assignmentTemplateCollection)
                {
                    // Every template is forced to the assignment-template type before saving.
                    assignmentTemplate.TypeText = TemplateType.AssignmentTemplate;
                }

                assignmentTemplateCollection.Save(provider);
            }
            if (this.m_FinancialAccountingSxema != null)
            {
                if (New)
                {
                    m_FinancialAccountingSxema.ID = this.ID;
                }
                m_FinancialAccountingSxema.Save(provider);
            }
            // Reached with Changed false, for example when only nested parts were saved; the base
            // modify event is then raised for this object.
            if (!Changed)
            {
                base.SetEvent_ModifyObject(provider, this);
            }
        }

        /// <summary>
        /// Appends the references of the balance schema and then the out-of-balance schema to the
        /// base list; reading the properties creates any schema not yet loaded.
        /// </summary>
        public override IList<IBDObjectReference> GetReferencesOnUsedObjects()
        {
            IList<IBDObjectReference> result = base.GetReferencesOnUsedObjects();
            IList<IBDObjectReference> references = this.FinancialAccountingSxema.GetReferencesOnUsedObjects();
            foreach (IBDObjectReference r in references)
            {
                result.Add(r);
            }
            references = this.OutOfBalanceFinancialAccountingSxema.GetReferencesOnUsedObjects();
            foreach (IBDObjectReference r in references)
            {
                result.Add(r);
            }
            return result;
        }
        /// <summary>
        /// Passes the same loaded-object list and provider first to the base class and then to both
        /// schemas.
        /// </summary>
        public override void RecoveryUsedObjects(IList<RecoveryObjectStruct> allLoadedObjects, IRSaveProvider prov)
        {
            base.RecoveryUsedObjects(allLoadedObjects, prov);
            this.FinancialAccountingSxema.RecoveryUsedObjects(allLoadedObjects, prov);
            this.OutOfBalanceFinancialAccountingSxema.RecoveryUsedObjects(allLoadedObjects, prov);
        }
        /// <summary>
        /// A parent ID above 0 must match exactly one T61 row; otherwise a warning naming that ID
        /// is added, not an error. The validation results of both schemas are appended afterwards.
        /// </summary>
        protected override IErrorCollection VirtValidateBeforeSaving(IRSaveProvider provider)
        {
            var errors = base.VirtValidateBeforeSaving(provider);

            if (ParentTypicalOperationDocumentID > 0)
            {
                var cnt = SqlHelper.ExecuteSelectSimpleLong("Select count(*) from T61 where T61FHTP =:ID",
                   new[] { new NamedValue(ParentTypicalOperationDocumentID, "ID") });
                if (cnt != 1)
                {
                    errors.Add(new RWarning("TEXT", $"Отсутствует базовый типовой операционный документ {ParentTypicalOperationDocumentID} "));
                }
            }
            errors.AddRange(FinancialAccountingSxema.Validate(provider));
            errors.AddRange( OutOfBalanceFinancialAccountingSxema.Validate(provider));

            return errors;
        }
        /// <summary>
        /// The ID is written with format "#", which yields an empty string for 0. Each schema goes
        /// under its own named child node, which VirtLoadFromXML reads back.
        /// </summary>
        protected override System.Xml.XmlNode VirtAppendToXML(System.Xml.XmlNode parent)
        {
            System.Xml.XmlNode xmlDoc = base.VirtAppendToXML(parent);
            XMLHelper.SetText(xmlDoc, "ID", this.ID.ToString("#"));
            var node = XMLHelper.CreateXmlNode(xmlDoc, "BalanceFinancialAccountingSxema");
            this.FinancialAccountingSxema.AppendToXML(node);
            node = XMLHelper.CreateXmlNode(xmlDoc, "OutOfBalanceFinancialAccountingSxema");
            this.OutOfBalanceFinancialAccountingSxema.AppendToXML(node);
            return xmlDoc;
        }

        /// <summary>
        /// A schema is replaced only when its node exists. It is built in Edit mode from that
        /// node's first child, which is where VirtAppendToXML places it. A missing node leaves the
        /// current or lazily created schema in use.
        /// </summary>
        protected override void VirtLoadFromXML(System.Xml.XmlNode node)
        {
            base.VirtLoadFromXML(node);
            var xmlNode = node.SelectSingleNode("BalanceFinancialAccountingSxema");
            if (xmlNode != null)
            {
                var sh = new RFinancialAccountingSxema(this, ObjectUsingMode.Edit, true);
                sh.LoadFromXML(xmlNode.FirstChild);
                this.m_FinancialAccountingSxema = sh;
            }
            xmlNode = node.SelectSingleNode("OutOfBalanceFinancialAccountingSxema");
            if (xmlNode != null)
            {
                var shem = new RFinancialAccountingSxema(this, ObjectUsingMode.Edit, false);
                shem.LoadFromXML(xmlNode.FirstChild);
                this.m_OutOfBalanceFinancialAccountingSxema = shem;
            }
        }

        /// <summary>
        /// Casts the source with as and merges its balance and out-of-balance schemas into this
        /// document's schemas. Reading either property creates the schema if it does not exist yet.
        /// </summary>
        protected override void VirtMerge(IBaseObject source, MergeMode mode)
        {
            base.VirtMerge(source, mode);
            var item = source as RTypicalOperationDocument;
            if (item.FinancialAccountingSxema != null)
            {
                this.FinancialAccountingSxema.Merge(item.FinancialAccountingSxema, mode);
            }
            if (item.OutOfBalanceFinancialAccountingSxema != null)
            {
                this.OutOfBalanceFinancialAccountingSxema.Merge(item.OutOfBalanceFinancialAccountingSxema, mode);
            }
        }
    }
}
