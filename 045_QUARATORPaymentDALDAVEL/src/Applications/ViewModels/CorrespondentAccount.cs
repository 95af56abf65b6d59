/*
 * Provides view models for clearing payment documents across correspondent accounts.
 * CorrespondentAccountWrapper adds formatted display text, a remaining balance and the account's
 * distributed documents, loaded through RGetDistributedDocumentsService with the owner's ID.
 * Reading Rest reads PayDocuments first, so the documents load before the balance. PayDocument
 * adds display properties over a remittance. BindingObjectDocumentsRouting keeps the queue
 * screen's state, and Reload swaps DocumentsCollection between undistributed, all, or one
 * account's documents and sets the counts. The adapter classes pass their constructor values to
 * stored-procedure parameters through RServiceProperty attributes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using QUARATOR.Common;
using QUARATOR.Controls;
using QUARATOR.Core;
using QUARATOR.Business;
using QUARATOR.Business.BankTopology;
using QUARATOR.Business.Core;
using QUARATOR.Business.Financial;
using QUARATOR.Business.Money;
using QUARATOR.Business.Agree;
using QUARATOR.Business.Core.Validation;
using QUARATOR.BusinessFactory;

namespace QUARATOR.Payment.DALDAVEL.Applications.ViewModels
{
    /// <summary>    
    /// Левый обёрточный кровавый класс за то, что нет возможности автоматически генеруемому коду добавить вычисляемое свойство 
    /// </summary>
    public class CorrespondentAccountWrapper : QUARATOR.Business.Financial.RCorrespondentAccount
    {
        public CorrespondentAccountWrapper(decimal id) : base(id) { }
        public CorrespondentAccountWrapper() : base() { }
        /// <summary>
        /// Cached display text; a null or empty value makes the next read rebuild it from Name, so
        /// assigning "" through the setter resets it.
        /// </summary>
        private string m_CorrespondentAcount;

        public string CorrespondentAcount
        {
            get
            {
                // Example: Name "30101810400000000225" becomes "30101-810-4-0000-0000225", because
                // the custom format has 20 zero placeholders with literal hyphens; shorter numbers
                // are padded with leading zeros. Non-numeric Name text fails the conversion and
                // gives "<Нет>", so the special entries Reload looks for can only come from the
                // setter.
                if ( string.IsNullOrEmpty( m_CorrespondentAcount ) )
                {
                    try { m_CorrespondentAcount = string.Format( "{0:00000-000-0-0000-0000000}", Convert.ToDecimal( this.Name ) ); }
                    catch { m_CorrespondentAcount = "<Нет>"; }
                }
                return m_CorrespondentAcount;
            }
            set
            {
                m_CorrespondentAcount = value;
                // Raises change notification by name so bound views reread the text.
                this.NotifyPropertyChanged( "CorrespondentAcount" );
            }
        }//Свойтво 

        public string ViewRating
        {
            get
            {
                // Empty when Rating is null; otherwise the value is converted with the current
                // culture and gets a percent sign, e.g. 12.5 becomes "12.5%".
                string str = String.Empty;
                if ( Rating != null )
                    str = Convert.ToString( Rating ) + "%";
                return str;
            }
        }

        #region Остаток

        /// <summary>
        /// Временный остаток на основе внешних документов
        /// </summary>
        private ISum rest;
        /// <summary>
        /// остаток
        /// </summary>
        public ISum Rest
        {
            get
            {
                // Computed only once, and only for a saved account (ID not 0); an unsaved account
                // returns null. Assigning null through the setter forces a new calculation on the
                // next read.
                if ( rest == null && ID != 0 )
                {
                    // рассчитываем остаток
                    rest = AccountRest( AccountRestTypes.Active );
                    
                    // Subtracts every distributed document from the active balance in place on the
                    // returned RSum, e.g. 1000 minus documents of 200 and 300 leaves 500; this
                    // read loads PayDocuments if they are not cached.
                    foreach ( PayDocument doc in PayDocuments )
                    {                        
                        ( rest as RSum ).Amount = ( rest as RSum ).Amount - doc.Sum.Amount;
                    }
                }
                  
                return rest;
            }
            set
            {
                rest = value;
                this.RaisePropertyChanged<ISum>( () => Rest );
            }
        }

        #endregion

        #region Колекция подчиненых документов

        private PayDocumentCollection payDocuments;
        public PayDocumentCollection PayDocuments
        {
            get
            {
                // Created once and cached; Reload assigns null to force a fresh load on the next
                // read.
                if ( payDocuments == null )
                {
                    payDocuments = new PayDocumentCollection();
                    // Without an owner, or with owner ID 0, the collection stays empty and gets no
                    // adapter.
                    if ( Owner != null && Owner.ID != 0 )
                    {
                        // The owner's ID goes into the p_nCorrAgreeID parameter, so only documents
                        // distributed for that owner are read.
                        var _ServicePayDocument = new RGetDistributedDocumentsService( Owner.ID );
                        payDocuments.Adapter = _ServicePayDocument;
                        payDocuments.Load();
                    }
                }
                return payDocuments;
            }
            set 
            {
                payDocuments = value;
                this.RaisePropertyChanged<PayDocumentCollection>( () => PayDocuments );
            }
        }
        #endregion

    }

    /// <summary>
    /// Reads the account list through the ACC_CLEARING.CorrAccounts_Get procedure.
    /// </summary>
    [RReadCollection( "ACC_CLEARING.CorrAccounts_Get", AutoAddErrorParam = false, Method = RReadMethod.Standard, ColID = "n67acnc" )]
    public class CorrespondentAccountsWrapperCollection : RObjectCollection<CorrespondentAccountWrapper> { }

    /// <summary>    
    /// класс за то, что нет возможности автоматически генеруемому коду добавить вычисляемое свойство 
    /// </summary>
    public class PayDocument : QUARATOR.Business.Payment.RBaseRemittance
    {

        /// <summary>
        /// Users are fetched through the object factory on first access and cached afterwards.
        /// </summary>
        private RUser m_Creator;    //Создал документ
        private RUser m_Inspector;  //Проверил документ  
                      
        /// <summary>
        /// <c>PayDocument</c> constructor
        /// </summary>
        public PayDocument() : base() { }
        /// <summary>
        /// <c>PayDocument</c> constructor
        /// </summary>
        public PayDocument( decimal id ) : base( id ) { }
        public PayDocument( decimal id, long type ) : base( id, type ) { }        

        public string PayerAcc
        {
            get
            {
                // Only a 20-character debit account is formatted into the grouped pattern; any
                // other length shows an empty string.
                if ( DebitAccount.Length == 20 )
                {
                    return String.Format( "{0:00000-000-0-0000-0000000}", Convert.ToDecimal( DebitAccount ) );                        
                }
                return String.Empty;
            }
        }
        public string RecipientAcc
        {
            get
            {
                // MT103 credit accounts are shown as stored; every other type is converted and
                // grouped with no length check.
                if ( TypeID != (long)RObjectStandardTypes.mt103Type )
                    return String.Format( "{0:00000-000-0-0000-0000000}", Convert.ToDecimal( CreditAccount ) );
                else
                    return CreditAccount;
            }
        }

        public string TypeName
        {
            get
            {
                // Short display codes for five document types; any other type shows an empty
                // string.
                switch ( (RObjectStandardTypes)TypeID )
                {
                    case RObjectStandardTypes.PaymentOrder: return "ПП";
                    case RObjectStandardTypes.PayRequest: return "ПТ";
                    case RObjectStandardTypes.IncassoPaymentOrder: return "ИП";
                    case RObjectStandardTypes.prioritypayorderType:return "ПО";
                    case RObjectStandardTypes.mt103Type: return "ЗПС";
                }
                return "";
            }
        }

        ///<summary>
        /// Счет отправвителя средств
        ///</summary>
        public string SenderAccount
        {
            get { return DebitAccount; }
        }

        /// <summary> 
        /// Бик банка получателя  
        /// </summary>
        public string RecipientBankBIK
        {            
            get
            {
                    // TypeID is cast to decimal and compared numerically with the MT103 code;
                    // MT103 documents show the recipient bank's SWIFT code, all others its BIC.
                    if ((decimal)TypeID != (long)RObjectStandardTypes.mt103Type)
                        return BankRecipientBIC;
                    else
                        return BankRecipientSWIFT;
            }
        }

        ///<summary>
        /// Статус документа
        ///</summary>                
        public int AppStateID
        {            
            // Direct alias for ApplicationStateID in both directions.
            get { return ApplicationStateID; }
            set { ApplicationStateID = value; }
        }
        /// <summary>
        /// Пользователь, создавший документ (<c>Получение</c> с созданием объекта типа <c>RUser</c> из свойства UserID)
        /// </summary>
        public RUser Creator
        {
            get
            {
                if ( m_Creator == null )
                {
                    // While CreatorID is null the field stays null, so every read checks again;
                    // the setter can replace the cached user.
                    if ( CreatorID != null )
                        m_Creator = RBusinessObjectFactory.Current.GetObject( (decimal)CreatorID, typeof( RUser ) ) as RUser;
                }
                return m_Creator;
            }
            set
            {
                m_Creator = value;
                this.RaisePropertyChanged<RUser>( () => Creator );
            }
        }
        /// <summary>
        /// Пользователь, обработавший документ (<c>Получение</c> с созданием объекта типа <c>RUser</c> из свойства UserID)
        /// </summary>
        public RUser Inspector
        {
            get
            {
                // CheckLoad runs on every read, before InspectorID is consulted, unlike Creator.
                CheckLoad();
                if ( m_Inspector == null )
                {
                    if ( InspectorID != null )
                        m_Inspector = RBusinessObjectFactory.Current.GetObject( (decimal)InspectorID, typeof( RUser ) ) as RUser;
                }
                return m_Inspector;
            }
            set
            {
                m_Inspector = value;
                this.RaisePropertyChanged<RUser>( () => Inspector );
            }
        }



    }

    /// <summary>
    /// The element collection used for all document lists here; its content comes from the adapter
    /// assigned before Load.
    /// </summary>
    [RReadCollection( "EMPTY", ColID = "N52SEID" )]
    public class PayDocumentCollection : RObjectCollection<PayDocument> { }


    [RReadCollection( "ACC_CLEARING.GetDistributedDocuments" )]
    public class RGetDistributedDocumentsService : RCollectionServiceAdapter
    {
        /// <summary>
        /// Reads the department bank's BIK from the current environment at construction;
        /// corrAgreeID stays null, so the query is not limited to one owner.
        /// </summary>
        public RGetDistributedDocumentsService()
        {
            departmentBIK = REnvironment.Current.Department.Bank.BIK;
        }

        public RGetDistributedDocumentsService(decimal AgreeID)
        {            
            // Limits the distributed documents to the given ID, sent as p_nCorrAgreeID.
            corrAgreeID = AgreeID;
            departmentBIK = REnvironment.Current.Department.Bank.BIK;
        }

        /// <summary>
        /// Private properties are bound to procedure parameters only through these attributes.
        /// </summary>
        [RServiceProperty( "p_sDepartmentBIK" )]
        private string departmentBIK { get; set; }
        [RServiceProperty( "p_nCorrAgreeID" )]
        private decimal? corrAgreeID { get; set; } 
    }

    [RReadCollection( "ACC_CLEARING.GetUndistributedDocuments" )]
    public class RGetUndistributedDocumentsService : RCollectionServiceAdapter
    {
        /// <summary>
        /// Same department BIK binding as the distributed service, with no further filter.
        /// </summary>
        public RGetUndistributedDocumentsService()
        {
            departmentBIK = REnvironment.Current.Department.Bank.BIK;
        }

        [RServiceProperty( "p_sDepartmentBIK" )]
        private string departmentBIK { get; set; }
    }

    /// <summary> 
    /// Исходящая очередь  
    /// </summary>
    public class BindingObjectDocumentsRouting : ObservableObject
    {

        #region Kоптики
        /// <summary>
        /// The operational day is set once here; the setter raises notification for later changes.
        /// </summary>
        public BindingObjectDocumentsRouting( DateTime dtoper )
        {
            OperDate = dtoper;
        }

        /// <summary>
        /// Количество распределенных документов
        /// </summary>
        decimal m_CountRoutingDocument;
        /// <summary>
        /// Each count setter raises change notification; Reload writes these counts after loading.
        /// </summary>
        public decimal CountRoutingDocument
        {
            get { return this.m_CountRoutingDocument; }
            set
            {
                this.m_CountRoutingDocument = value;
                this.RaisePropertyChanged<decimal>( () => CountRoutingDocument );
            }
        }//Свойтво CountRoutingDocument 

        /// <summary>
        /// Общее количество документов
        /// </summary>
        decimal m_CountAllDocument;
        public decimal CountAllDocument
        {
            get { return this.m_CountAllDocument; }
            set
            {
                this.m_CountAllDocument = value;
                this.RaisePropertyChanged<decimal>( () => CountAllDocument );
            }
        }//Свойтво CountAllDocument 
        /// <summary>
        /// Количество нераспределенных документов
        /// </summary>
        decimal m_CountDocument;
        public decimal CountDocument
        {
            get { return this.m_CountDocument; }
            set
            {
                this.m_CountDocument = value;
                this.RaisePropertyChanged<decimal>( () => CountDocument );
            }
        }//Свойтво CountDocument 
        //Данные

        /// <summary>
        /// Операционный день
        /// </summary>
        DateTime m_OperDate = new DateTime();
        public DateTime OperDate
        {
            get { return this.m_OperDate; }
            set
            {
                this.m_OperDate = value;
                this.RaisePropertyChanged<DateTime>( () => OperDate );
            }
        }//Свойтво OperDate 

        /// <summary>
        /// Коллекция отображаемых документов
        /// </summary>
        PayDocumentCollection m_DocumentsCollection = new PayDocumentCollection();
        /// <summary>
        /// The list the screen shows; Reload replaces it rather than clearing it, so bound views
        /// get the new instance.
        /// </summary>
        public PayDocumentCollection DocumentsCollection
        {
            get { return this.m_DocumentsCollection; }
            set
            {
                this.m_DocumentsCollection = value;
                this.RaisePropertyChanged<PayDocumentCollection>( () => DocumentsCollection );
            }
        }//Свойтво DocumentsCollection 
        /// <summary>
        /// Коллекция распределенных документов
        /// </summary>
        PayDocumentCollection distributedDocuments;
        public PayDocumentCollection DistributedDocuments
        {
            get
            {
                // Loaded on first read with the parameterless service, covering the whole
                // department; cached until set to null.
                if ( distributedDocuments == null )
                {
                    distributedDocuments = new PayDocumentCollection();
                    var _ServicePayDocument = new RGetDistributedDocumentsService();

                    distributedDocuments.Adapter = _ServicePayDocument;                    
                    distributedDocuments.Load();
                }
                return distributedDocuments;
            }
            set
            {
                distributedDocuments = value;
                NotifyPropertyChanged( () => DistributedDocuments );
            }
        }

        /// <summary>
        /// Коллекция нераспределенных документов
        /// </summary>
        PayDocumentCollection undistributedDocuments;
        public PayDocumentCollection UndistributedDocuments
        {
            get
            {
                // Same lazy pattern: loaded once through the undistributed service, reloaded only
                // after null is assigned.
                if ( undistributedDocuments == null )
                {
                    undistributedDocuments = new PayDocumentCollection();
                    RGetUndistributedDocumentsService _restService = new RGetUndistributedDocumentsService();
                    undistributedDocuments.Adapter = _restService;
                    undistributedDocuments.Load();
                }
                return undistributedDocuments;

            }
            set
            {
                undistributedDocuments = value;
                NotifyPropertyChanged( () => UndistributedDocuments );
            }
        }

        /// <summary>
        /// Выбранные документы в коллекции документов
        /// </summary>
        System.Collections.IList m_SelectedCollectionDocument;
        public System.Collections.IList SelectedCollectionDocument
        {
            get
            {
                // Created on demand so the sum and bound views never see null; the setter also
                // notifies SelectedCollectionDocumentSum, since the sum depends on this list.
                if ( m_SelectedCollectionDocument == null )
                    m_SelectedCollectionDocument = new ObservableCollection<QUARATOR.Business.Payment.RBaseRemittance>();
                return this.m_SelectedCollectionDocument;
            }
            set
            {
                m_SelectedCollectionDocument = value;
                this.NotifyPropertyChanged( "SelectedCollectionDocument" );
                this.NotifyPropertyChanged( "SelectedCollectionDocumentSum" );
            }
        }//Свойтво SelectedCollectionDocument 

        /// <summary>
        /// Сумма выбранных документов
        /// </summary>
        ISum m_SelectedCollectionDocumentSum;
        public ISum SelectedCollectionDocumentSum
        {
            get
            {
                // Recomputed from scratch on every read by adding each selected document's amount,
                // e.g. 100 and 250 give 350; an empty selection gives a fresh RSum with nothing
                // added.
                m_SelectedCollectionDocumentSum = new RSum( );
                foreach ( QUARATOR.Business.Payment.RBaseRemittance doc in SelectedCollectionDocument )
                    ( m_SelectedCollectionDocumentSum as RSum ).Amount = ( m_SelectedCollectionDocumentSum as RSum ).Amount + doc.Sum.Amount;
                return m_SelectedCollectionDocumentSum;
            }
        }//Свойтво SelectedCollectionDocumentSum 
        /// <summary>
        /// Выбранный коррсчет
        /// </summary>
        CorrespondentAccountWrapper m_CorrAcountObj;
        public CorrespondentAccountWrapper CorrAcountObj
        {
            get { return this.m_CorrAcountObj; }
            set
            {
                this.m_CorrAcountObj = value;
                // The selected account is stored before loading, so the view shows it even if
                // loading fails.
                this.NotifyPropertyChanged( "CorrAcountObj" );
            }
        }//Свойтво CorrAcountObj 

        private DataExport.DALDAVEL.Applications.ViewModels.RUFEBMElectronicDocumentCollection _RUFEBMColl;

        private DataExport.DALDAVEL.Applications.ViewModels.RUFEBMElectronicDocumentCollection RUFEBMColl
        {
            get
            {                
                return _RUFEBMColl;
            }
            set
            {
                _RUFEBMColl = value;
            }
        }
        #endregion                

        /// <summary>
        /// Chooses the document source from the selected account's display text: the undistributed
        /// marker, the all marker, or an ordinary account.
        /// </summary>
        public void Reload(CorrespondentAccountWrapper Acc)
        {
            this.CorrAcountObj = Acc;
            // Any exception while loading is swallowed, and DocumentsCollection and the counts
            // are then cleared, so nothing from an earlier selection stays on screen.
            try
            {
                if ( CorrAcountObj.CorrespondentAcount == "<Нераспределенные>" )
                {
                    // Reuses the cached undistributed collection without reloading and updates
                    // only CountDocument.
                    DocumentsCollection = UndistributedDocuments;
                    CountDocument = UndistributedDocuments.Count;
                }
                else
                    if ( CorrAcountObj.CorrespondentAcount == "<Все>" )
                    {
                        DocumentsCollection = new PayDocumentCollection();
                        
                        // Assigning null first makes the getter load fresh data, so the combined
                        // list does not reuse stale documents.
                        UndistributedDocuments = null;
                        DocumentsCollection.AddRange( UndistributedDocuments );
                        CountDocument = UndistributedDocuments.Count;
                        
                        DistributedDocuments = null;
                        // The same reset-then-read order for the distributed documents, appended
                        // after the undistributed ones.
                        DocumentsCollection.AddRange( DistributedDocuments );
                        CountRoutingDocument = DistributedDocuments.Count;

                        // Example: 4 undistributed plus 6 distributed documents set
                        // CountAllDocument to 10.
                        CountAllDocument = CountDocument + CountRoutingDocument;
                    }
                    else
                    {
                        // Clearing the account's cached documents makes the next read load them
                        // again for this account; the counts are left as they were.
                        CorrAcountObj.PayDocuments = null;
                        DocumentsCollection = CorrAcountObj.PayDocuments;
                    }
            }
            catch
            {
                DocumentsCollection = new PayDocumentCollection();
                CountDocument = 0;
                CountRoutingDocument = 0;
                CountAllDocument = 0;
            }
        }
    }

    /// <summary>
    /// Runs ACC_CLEARING.CrCopyPayDocWithNewCorrAcc to copy a payment document with a new
    /// correspondent account.
    /// </summary>
    [RServiceName( "ACC_CLEARING.CrCopyPayDocWithNewCorrAcc", AutoAddErrorParam=true )]
    public class RCreateCopyPayDocumentWithNewCorrespondentAccountAdapter : RExecServiceAdapter
    {
        private decimal m_IdPrimaryDoc;
        private decimal m_IdSecondaryDoc;
        private string m_CorrespondentAccountNumber; 

        /// <summary>
        /// The new document's ID starts at 0 until the procedure's output parameter is written
        /// back.
        /// </summary>
        public RCreateCopyPayDocumentWithNewCorrespondentAccountAdapter( decimal idPrimaryDoc, string correspondentAcc )
        {
            m_IdPrimaryDoc = idPrimaryDoc;
            m_CorrespondentAccountNumber = correspondentAcc;
            //по умолчанию = 0
            m_IdSecondaryDoc = 0;
        }

        /// <summary>
        /// Input: ID of the document to copy.
        /// </summary>
        [RServiceProperty( "p_PrimaryDocID", Direction = System.Data.ParameterDirection.Input, OutDbType = DbParameterType.Decimal )]
        public decimal IdPrimaryDoc
        {
            get { return m_IdPrimaryDoc; }
            set { m_IdPrimaryDoc = value; }
        }

        /// <summary>
        /// Input: correspondent account number for the copy.
        /// </summary>
        [RServiceProperty( "p_CorrespondentAcc", Direction = System.Data.ParameterDirection.Input, OutDbType = DbParameterType.String )]
        public string CorrespondentAccountNumber
        {
            get { return m_CorrespondentAccountNumber; }
            set { m_CorrespondentAccountNumber = value; }
        }
        
        /// <summary>
        /// Output parameter carrying the ID of the created copy.
        /// </summary>
        [RServiceProperty( "p_SecondaryDocID", Direction = System.Data.ParameterDirection.Output, OutDbType = DbParameterType.Decimal )]
        public decimal IdSecondaryDoc
        {
            get { return m_IdSecondaryDoc; }
            set { m_IdSecondaryDoc = value; }
        }

    }

}
