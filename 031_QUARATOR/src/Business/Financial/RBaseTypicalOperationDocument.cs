/*
 * Holds a typical operation document read from the T61 table. The provider overload of VirtLoad
 * selects the row whose T61FHTP equals ID and passes it to Load, and the record overload copies
 * that row's columns into the fields behind the properties. Most getters call CheckLoad before
 * they read those fields. The cash flags are one RCashFlags value that four boolean properties
 * read and write. Every write goes through CashFlags, which drops the cached cash symbol
 * collection so the next read queries symbols for the new flags. The related collections are built
 * on first access and then kept in fields.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using QUARATOR.AccountingDocument.Models;
using QUARATOR.BusinessFactory;
using QUARATOR.Collection;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Business.Core;
using QUARATOR.Business.TypeManager.Report;

namespace QUARATOR.Business.Financial
{
    public abstract class RBaseTypicalOperationDocument : RBaseViewObject, ITypicalOperationDocument
    {

        #region Properies

        /// <summary>
        /// Zero when the row's T61PDOC column is null, because VirtLoad resets it to zero before it
        /// reads that column.
        /// </summary>
        private decimal m_ParentTypicalOperationDocumentID; // кеширует id его старшего типового документа

        /// <summary>
        /// Возвращает старший типовой документ по операциям.
        /// </summary>
        public ITypicalOperationDocument ParentTypicalOperationDocument
        {
            get
            {
                // A new RTypicalOperationDocument is built on every read, so each caller gets its
                // own instance. An ID of zero or below yields null.
                ITypicalOperationDocument p = null;

                if (ParentTypicalOperationDocumentID > 0)
                {
                    p = new RTypicalOperationDocument(ParentTypicalOperationDocumentID);
                }
                return p;
            }
        }

        /// <summary>
        /// Возвращает код старшего типового документа в иерархии объекта
        /// </summary>
        [RSavedProperty("T61PDOC")]
        internal decimal ParentTypicalOperationDocumentID
        {
            get 
            {
                CheckLoad();

                return m_ParentTypicalOperationDocumentID;
            }
            private set 
            {
                m_ParentTypicalOperationDocumentID = value;
            }
        }


        private int _printCopy ; 

        [RSavedProperty("", "PrintCopy")]
        public int PrintCopy
        {
            get { return _printCopy; }
            set
            {
                _printCopy = value;
                NotifyPropertyChanged(() => PrintCopy);
            }
        }

        private string sxemaFlags;

        [RSavedProperty("", "SxemaFlags")]
        public string SxemaFlags
        {
            get { return sxemaFlags; }
            set
            {
                sxemaFlags = value;
                NotifyPropertyChanged("SxemaFlags");
                NotifyPropertyChanged("Changed");
            }
        }

        private string objTemplateStr;

        /// <summary>
        /// Persisted string form of NumberTemplate. Whenever a template object exists, its Template
        /// text replaces the stored string, so the string follows the object after the object is
        /// changed.
        /// </summary>
        [RSavedProperty("", "NumberTemplate")]
        private string NumberTemplateStr
        {
            get
            {
                CheckLoad();

                if (_objTemplate != null)
                {
                    objTemplateStr = _objTemplate.Template;
                }
                return objTemplateStr;
            }
            set
            {
                objTemplateStr = value;
                NotifyPropertyChanged("NumberTemplate");
            }
        }

        private ITemplate _objTemplate;

        public ITemplate NumberTemplate
        {
            get
            {
                CheckLoad();

                // The object is built from the string only when first needed and only when the
                // string has non-blank text. Otherwise null is returned and the next read tries
                // again. Reading NumberTemplateStr here cannot loop back into this getter, because
                // that getter only uses _objTemplate when the field is set.
                if (_objTemplate == null)
                {
                    if (!string.IsNullOrWhiteSpace(NumberTemplateStr))
                    {
                        _objTemplate = new RTemplate(NumberTemplateStr);
                    }
                }
                return _objTemplate;
            }
            set
            {
                _objTemplate = value;

                // Setting the object also rewrites the persisted string, or sets it to null when
                // the template is removed.
                if (this._objTemplate != null)
                {
                    NumberTemplateStr = _objTemplate.Template;
                }
                else
                {
                    NumberTemplateStr = null;
                }

                NotifyPropertyChanged("NumberTemplate");
            }
        }

        private IAssignmentCollection m_colAssignments;
        /// <summary>
        /// Loaded once for the ID held at first access. Later reads return the same collection even
        /// if the ID has changed since.
        /// </summary>
        public IAssignmentCollection AssignmentCollection
        {
            get 
            {
                if (m_colAssignments == null)
                {
                    InitializeAssignmentsCollection();
                }

                return m_colAssignments;
            }
        }
        private void InitializeAssignmentsCollection()
        {
            m_colAssignments = new RAssignmentCollection();
            m_colAssignments.Load(ID);
        }


        private RCashSymbolCollection _cashSymbolCollection;
        public ICashSymbolCollection CashSymbolCollection
        {
            get
            {
                if (_cashSymbolCollection == null)
                {
                    // The collection receives this document, so its service properties can pass
                    // the document ID and cash flags to the stored procedure that fills it.
                    _cashSymbolCollection = new RCashSymbolCollection(this);
                    _cashSymbolCollection.Load();
                }
                return _cashSymbolCollection;
            }
        }

        private List<IBDObjectReference> _cashSymbolCollection2;
        public List<IBDObjectReference> CashSymbolCollection2
        {
            get
            {
                // A flat copy of CashSymbolCollection, taken on first access and returned
                // unchanged afterwards.
                if (_cashSymbolCollection2 == null)
                {
                    _cashSymbolCollection2 = new List<IBDObjectReference>();
                    foreach (ICashSymbol s in CashSymbolCollection)
                    {
                        _cashSymbolCollection2.Add(s);
                    }
                }
               
                return _cashSymbolCollection2;
            }

        }

        protected RCashFlags _cashFlags;

        [RSavedProperty("", "CashFlags")]
        public RCashFlags CashFlags
        {
            get
            {
                CheckLoad();
                return _cashFlags;
            }
            set
            {
                _cashFlags = value;
                // Clearing the cached collection makes the next CashSymbolCollection read load
                // symbols for the new flags. The notifications cover every property derived from
                // the flags.
                _cashSymbolCollection = null;
                this.NotifyPropertyChanged(() => this.CashSymbolCollection);
                NotifyPropertyChanged("NonCash");
                NotifyPropertyChanged("IsCash");
                NotifyPropertyChanged("CanIssued");
                NotifyPropertyChanged("CanReceive");
            }
        }
        /// <summary>
        /// NonCash, IsCash, CanIssued and CanReceive each map to one RCashFlags bit. Their getters
        /// read the field without CheckLoad. Their setters go through CashFlags, so the cache reset
        /// and the notifications happen.
        /// </summary>
        public bool NonCash
        {
            get
            {
                return BitUtility.BitGet(_cashFlags, RCashFlags.NonCash);
            }
            set
            {
                CashFlags = BitUtility.SetFlag(_cashFlags, RCashFlags.NonCash, value);
            }
        }
        /// <summary>
        /// Standard operation types take the IDs below 10000, the bank's own ones the IDs from
        /// 10000 up.
        /// </summary>
        public bool IsStandard
        {
            get { return ID < 10000; }
        }
        public bool IsCash
        {
            get
            {
                return BitUtility.BitGet(_cashFlags, RCashFlags.IsCash);
            }
            set
            {
                CashFlags = BitUtility.SetFlag(_cashFlags, RCashFlags.IsCash, value);
            }
        }
        public bool CanIssued
        {
            get
            {
                return BitUtility.BitGet(_cashFlags, RCashFlags.CanWithdraw); 
            }
            set
            {
                CashFlags = BitUtility.SetFlag(_cashFlags, RCashFlags.CanWithdraw, value);
            }
        }
        public bool CanReceive
        {
            get
            {
                return BitUtility.BitGet(_cashFlags, RCashFlags.CanIncome);
            }
            set
            {
                CashFlags = BitUtility.SetFlag(_cashFlags, RCashFlags.CanIncome, value);
            }
        }

        private string sCashSymbolDefault;
        [RSavedProperty("", "DefaultCashSymbol")]
        public string DefaultCashSymbol
        {
            get
            {
                CheckLoad();

                // A null stored value is replaced by an empty string, so this getter never returns
                // null.
                if (sCashSymbolDefault == null)
                {
                    sCashSymbolDefault = string.Empty;
                }
                return sCashSymbolDefault;
            }
            set
            {
                sCashSymbolDefault = value;
                NotifyPropertyChanged(() => DefaultCashSymbol);
            }
        }

        private ICollection<IBDObjectReference> _valutCashSymbolCollection;
        public ICollection<IBDObjectReference> ValutCashSymbolCollection
        {
            get
            {
                // Built once from the shared ValutCashSymbol standard collection. Each item
                // becomes a non-new RCashSymbol whose Name comes from the item, whose Code is the
                // item's StringID, and whose ID is the hash code of that string.
                if (_valutCashSymbolCollection == null)
                {
                    RStandardCollection cs = RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.ValutCashSymbol, true);
                    _valutCashSymbolCollection = new Collection<IBDObjectReference>();
                    foreach (IStandardCollectionItem i in (List<IStandardCollectionItem>)cs)
                    {
                        var csc = new RCashSymbol
                        { 
                            New = false
                            ,Name = i.Name
                            ,Code = i.StringID
                        };

                        csc.SetID(i.StringID.GetHashCode());
                        _IsLoad = true;
                        _valutCashSymbolCollection.Add(csc);
                    }
                }
                return _valutCashSymbolCollection;
            }
        }

        private RTypicalPrimaryDocument m_TypicalPrimaryDocument;

        public RTypicalPrimaryDocument TypicalPrimaryDocument
        {
            get
            {
                this.CheckLoad();
                return this.m_TypicalPrimaryDocument;
            }
            set
            {
                this.m_TypicalPrimaryDocument = value;
                NotifyPropertyChanged(() => this.TypicalPrimaryDocument);
            }
        }
        #endregion

		#region Methods
		
         /// <summary>
         /// Ends with "where ", so callers append their own condition. VirtLoad appends the T61FHTP
         /// filter.
         /// </summary>
         internal static string SQLStatement_Select = "select * from T61 where ";

		
        public RBaseTypicalOperationDocument(decimal id, string name)
            : base(id, name)
        { }

        /// <summary>
        /// Only sets the ID. No column is read here.
        /// </summary>
        public RBaseTypicalOperationDocument(decimal id)
        {
            SetID(id);
        }

        public RBaseTypicalOperationDocument()
            : base(false)
        { }

        protected override void Initialize()
        {
            base.Initialize();
        }

        protected override void VirtLoad(IRSaveProvider pConnection)
        {
            // The ID is bound as a long parameter named nIDTP rather than written into the SQL
            // text.
            long kodDTP = Convert.ToInt64(ID);

            // Получение DataTable.
            string sql = SQLStatement_Select + "T61FHTP = :nIDTP";

            RBaseCommand command = new RBaseCommand(sql);
            command.Parameters.Add("nIDTP", kodDTP);

            using (IRDataReader rdr = pConnection.ExecuteReader(command.SQL, command.Parameters))
            {
                DataTable tbl = rdr.FetchInDataTable(int.MaxValue);

                using (DataTableReader dtReader = new DataTableReader(tbl))
                {
                    // Only the first row is used. An empty result raises
                    // RTypicalOperationDocumentNotFoundException carrying the requested code.
                    if (dtReader.Read())
                        Load(dtReader);
                    else
                        throw new RTypicalOperationDocumentNotFoundException(kodDTP);
                }
            }
        }

        protected override void VirtLoad(IDataRecord reader)
        {
            SetID(Convert.ToDecimal(reader["T61FHTP"]));
            Name = Convert.ToString(reader["T61FTPN"]);
            // Each nullable column is compared with DBNull before it is converted, so a null
            // column leaves the matching field as it was.
            object value = reader["T61FLAG"];
            if (value != DBNull.Value)
            {
                SxemaFlags = Convert.ToString(reader["T61FLAG"]);
            }
            value = reader["t61fntt"];
            if (value != DBNull.Value)
            {
                // A blank template string is skipped, so NumberTemplate stays null instead of
                // wrapping empty text.
                if (!string.IsNullOrWhiteSpace(value.ToString()))
                {
                    NumberTemplateStr = Convert.ToString(value);
                }
            }
            value = reader["t61cash"];
            if(value != DBNull.Value)
            {
                // Enum.TryParse accepts either the numeric value or the flag names, and sets
                // _cashFlags to zero for text it cannot parse. The field is written directly, so
                // the CashFlags setter's cache reset and notifications do not run.
                Enum.TryParse<RCashFlags>(value.ToString(), out _cashFlags);
            }
            value = reader["t61dtid"];
            if (value != DBNull.Value)
            {
                // The column holds a primary document ID, which the business object factory
                // resolves as a TypicalAccountingDocument. If the factory returns another type,
                // the as cast gives null.
                TypicalPrimaryDocument = RBusinessObjectFactory.Current.GetObject(decimal.Parse(value.ToString()),
                    RObjectStandardTypes.TypicalAccountingDocument) as RTypicalPrimaryDocument;
            }
            // Reset first, so that a null T61PDOC leaves zero rather than a value kept from an
            // earlier load.
            ParentTypicalOperationDocumentID = 0M;

            value = reader["T61PDOC"];
            if(value != DBNull.Value)
            {
                ParentTypicalOperationDocumentID = Convert.ToDecimal(value);
            }
            
            SetLoadValues();
        }

		#endregion
    }
}
