/*
 * Holds one message header record and its participant list, which are loaded, saved and deleted
 * through the database procedures named in the attributes; each attribute binds a property to a
 * column and a procedure parameter. Scalar getters call CheckLoad before reading their field, so
 * the first read fills the record, while setters only write the field. The participant collection
 * is built and loaded on first use, and the five role properties each cache the first non-deleted
 * participant of their side. A new instance gets its defaults from OnCreateOes, and saving writes
 * the header, then the participants, then an add or modify event.
 */
using System;
using System.Data;
using System.Linq;
using QUARATOR.Business.BankTopology;
using QUARATOR.Business.Core.AdditionalInfo;
using QUARATOR.Business.TypeManager;
using QUARATOR.BusinessFactory;
using QUARATOR.Common;
using QUARATOR.Collection;

namespace QUARATOR.FinancialMonitoring.Oes
{
    /// <summary>
    /// The ID mapping is input-only for loading but InputOutput for saving, so the save procedure
    /// can hand an identifier back through p_nOEID on the first save.
    /// </summary>
    [RSavedClassProperty( "H20OETP", "p_nOETP", "TypeID", DeleteName = "" )]
    [RSavedClassProperty( "H20MSST", "p_nMSST", "ApplicationStateID" )]
    [RSavedClassProperty( "", "p_nNew", "New" )]
    [RLoadProcedure( "OES.OesHeader_Get" )]
    [RSavedProcedure( "OES.OesHeader_Save", AutoAddErrorParam = false )]
    [RSavedClassProperty( "p_nOEID", "p_nOEID", "ID", LoadOraType=DbParameterType.Number, LoadDirection=ParameterDirection.Input, SavedOraType=DbParameterType.Number, SavedDirection=ParameterDirection.InputOutput)]
    [RDeleteProcedure( "OES.OesHeader_Delete", AutoAddErrorParam = false )]
    public class ROesBase : QUARATOR.Common.RBusinessObject<OesState>, IOesBase
    {
        #region Constructors
        /// <summary>
        /// Sets no defaults: every field keeps its CLR default until the record is loaded or
        /// assigned.
        /// </summary>
        public ROesBase() { }

        /// <summary>
        /// The base constructor runs first, then OnCreateOes for new objects only; because
        /// OnCreateOes is virtual, an override in a derived class runs before that class's own
        /// constructor body.
        /// </summary>
        public ROesBase( bool bNew )
            : base( bNew )
        {
            if( bNew )
                OnCreateOes();
        }
        #endregion

        #region Fields
        /// <summary>
        /// Role caches stay null until first read, when they are filled by searching Members; a
        /// null here means either not searched yet or no matching participant.
        /// </summary>
        private ROesMemberBase m_Payer;
        private ROesMemberBase m_PayerRepresentative;
        private ROesMemberBase m_Receiver;
        private ROesMemberBase m_ReceiverRepresentative;
        private ROesMemberBase m_ChargePerson;
        private DateTime m_dtCreateDate;
        private string m_sEmployeeOriginator; 
        private string m_sVersion;
        private decimal m_nActionID;
        private decimal? m_nKfmRecordNumber;
        private DateTime? m_dtKfmRecordSendDate;
        private decimal? m_sFileID;
        private string m_sExportFileName;
        private string m_sResponsibleEmployeePhone;
        private string m_sProvisionIndependenceSignInner;
        private decimal m_nSuspectInformationSenderBankID;
        /// <summary>
        /// Caches the bank object resolved from m_nSuspectInformationSenderBankID, so the factory
        /// is asked only once per instance while this stays non-null.
        /// </summary>
        private IBank m_nSenderBank;

        /// <summary>
        /// Created and loaded on first access to Members, under SyncObject.
        /// </summary>
        private ROesMemberCollection m_Members;
        #endregion

        #region Properties
        
        [RSavedProperty("H20MSDT", "p_dtMSDT")]
        public DateTime CreateDate
        {
            get
            {
                // Reading triggers loading through CheckLoad; the setter writes the field directly
                // without it.
                CheckLoad();
                return m_dtCreateDate;
            }
            set
            {
                m_dtCreateDate = value;
            }
        }

        [RSavedProperty("H20MSOR", "p_sMSOR")]
        public string EmployeeOriginator
        {
            get
            {
                CheckLoad();

                // A null field is replaced by an empty string and stored, so this getter never
                // returns null.
                if( m_sEmployeeOriginator == null )
                    m_sEmployeeOriginator = string.Empty;

                return m_sEmployeeOriginator;
            }
            set
            {
                m_sEmployeeOriginator = value;
            }
        }

        [RSavedProperty("H20VERS", "p_sVERS")]
        public string Version
        {
            get
            {
                CheckLoad();

                if( m_sVersion == null )
                    m_sVersion = string.Empty;

                return m_sVersion;
            }
            set
            {
                m_sVersion = value;
            }
        }

        /// <summary>
        /// Persisted as a decimal and exposed to callers only through KfmAction.
        /// </summary>
        [RSavedProperty("H20ACTN", "p_nACTN")]
        private decimal KfmActionID
        {
            get
            {
                CheckLoad();
                return m_nActionID;
            }
            set
            {
                m_nActionID = value;
            }
        }

        public OesKfmAction KfmAction
        {
            get
            {
                // The decimal is cast to int and then to the enum; for example a stored 1 becomes
                // the member with value 1, and a fractional value would be truncated by the
                // decimal-to-int cast.
                return (OesKfmAction)(int)KfmActionID;
            }
            set
            {
                KfmActionID = (int)value;
            }
        }

        [RSavedProperty("H20NUMP", "p_nNUMP")]
        public decimal? KfmRecordNumber
        {
            get
            {
                CheckLoad();
                return m_nKfmRecordNumber;
            }
            set
            {
                m_nKfmRecordNumber = value;
            }
        }

        [RSavedProperty("H20DATP", "p_dtDATP")]
        public DateTime? KfmRecordSendDate
        {
            get
            {
                CheckLoad();
                return m_dtKfmRecordSendDate;
            }
            set
            {
                m_dtKfmRecordSendDate = value;
            }
        }

        [RSavedProperty("H20FSID", "p_nFSID")]
        public decimal? FileID
        {
            get
            {
                CheckLoad();
                return m_sFileID;
            }
            set
            {
                m_sFileID = value;
            }
        }

        [RSavedProperty("H20FNAM", "p_sFNAM")]
        public string ExportFileName
        {
            get
            {
                CheckLoad();

                if( m_sExportFileName == null )
                    m_sExportFileName = string.Empty;

                return m_sExportFileName;
            }
            set
            {
                m_sExportFileName = value;
            }
        }

        [RSavedProperty("H20STEL", "p_sSTEL")]
        public string ResponsibleEmployeePhone
        {
            get
            {
                CheckLoad();

                if( m_sResponsibleEmployeePhone == null )
                    m_sResponsibleEmployeePhone = string.Empty;

                return m_sResponsibleEmployeePhone;
            }
            set
            {
                m_sResponsibleEmployeePhone = value;
            }
        }

        /// <summary>
        /// Holds the sign as the text of its integer value, for example "2" for the member whose
        /// value is 2.
        /// </summary>
        [RSavedProperty("H20BRCH", "p_sBRCH")]
        private string ProvisionIndependenceSignInner
        {
            get
            {
                CheckLoad();
                if( m_sProvisionIndependenceSignInner == null )
                    m_sProvisionIndependenceSignInner = string.Empty;
                return m_sProvisionIndependenceSignInner;
            }
            set
            {
                m_sProvisionIndependenceSignInner = value;
            }
        }

        public OesProvisionIndependenceSign ProvisionIndependenceSign
        {
            get
            {
                // A record whose inner value was never set has an empty string here and yields the
                // default sign.
                string sInner = ProvisionIndependenceSignInner;
                if( sInner.Length == 0 )
                    return default( OesProvisionIndependenceSign );
                // Non-numeric text makes int.Parse throw FormatException.
                return (OesProvisionIndependenceSign)int.Parse( sInner );
            }
            set
            {
                ProvisionIndependenceSignInner = ( ( int )value ).ToString();
            }
        }

        /// <summary>
        /// Persisted bank key, set through SuspectInformationSenderBank when a non-null bank is
        /// assigned.
        /// </summary>
        [RSavedProperty("H20BNCD", "p_nBNCD")]
        private decimal SenderBankID
        {
            get
            {
                CheckLoad();
                return m_nSuspectInformationSenderBankID;
            }
            set
            {
                m_nSuspectInformationSenderBankID = value;
            }
        }

        /// <summary>
        /// The getter asks the factory for the bank with SenderBankID once and caches it; assigning
        /// null clears the cache but leaves SenderBankID unchanged.
        /// </summary>
        private IBank SuspectInformationSenderBank
        {
            get
            {
                if( m_nSenderBank == null )
                    m_nSenderBank = RBusinessObjectFactory.Current.GetObject<IBank>( SenderBankID );
                return m_nSenderBank;
            }
            set
            {
                m_nSenderBank = value;
                if(value != null)
                    SenderBankID = value.ID;
            }
        }

        /// <summary>
        /// Double-checked locking on SyncObject means only one thread creates the collection, with
        /// this object as owner, and calls Load on it.
        /// </summary>
        public ROesMemberCollection Members
        {
            get
            {
                if( m_Members == null )
                    lock( SyncObject )
                        if( m_Members == null )
                        {
                            m_Members = new ROesMemberCollection( this );
                            m_Members.Load();
                        }
                return m_Members;
            }
        }

        /// <summary>
        /// Searches Members for the first participant that is not deleted and has the Payer side;
        /// FirstOrDefault returns null when none matches. A null result is not remembered, so the
        /// search repeats on every read until a payer exists. This is the only role property that
        /// is virtual.
        /// </summary>
        public virtual ROesMemberBase Payer
        {
            get
            {
                if( m_Payer == null )
                    lock( SyncObject )
                        if( m_Payer == null )
                            m_Payer = Members.Where( member => !member.Deleted && member.OperationSide == OesOperationMemberSide.Payer ).FirstOrDefault() as ROesMemberBase;

                return m_Payer;
            }
            // The setter stamps the Payer side onto the new participant, then raises change
            // notifications for Payer and IsPayerEmpty so bound views refresh both. Assigning null
            // only clears the cache; the next read searches Members again and can still find a
            // participant marked as payer.
            protected set
            {
                if( value != null )
                    value.OperationSide = OesOperationMemberSide.Payer;
                m_Payer = value;
                RaisePropertyChanged( () => Payer );
                RaisePropertyChanged( () => IsPayerEmpty );
            }
        }

        /// <summary>
        /// Same lookup and caching as Payer, matching the PayerRepresentative side.
        /// </summary>
        public ROesMemberBase PayerRepresentative
        {
            get
            {
                if( m_PayerRepresentative == null )
                    lock( SyncObject )
                        if( m_PayerRepresentative == null )
                            m_PayerRepresentative = Members.Where( member => !member.Deleted && member.OperationSide == OesOperationMemberSide.PayerRepresentative ).FirstOrDefault() as ROesMemberBase;

                return m_PayerRepresentative;
            }
            protected set
            {
                // Like the Payer setter: stamps the side and notifies both this property and its
                // emptiness flag.
                if( value != null )
                    value.OperationSide = OesOperationMemberSide.PayerRepresentative;
                m_PayerRepresentative = value;
                RaisePropertyChanged( () => PayerRepresentative );
                RaisePropertyChanged( () => IsPayerRepresentativeEmpty );
            }
        }

        /// <summary>
        /// Same lookup and caching as Payer, matching the Receiver side.
        /// </summary>
        public ROesMemberBase Receiver
        {
            get
            {
                if( m_Receiver == null )
                    lock( SyncObject )
                        if( m_Receiver == null )
                            m_Receiver = Members.Where( member => !member.Deleted && member.OperationSide == OesOperationMemberSide.Receiver ).FirstOrDefault() as ROesMemberBase;

                return m_Receiver;
            }
            protected set
            {
                if( value != null )
                    value.OperationSide = OesOperationMemberSide.Receiver;
                m_Receiver = value;
                RaisePropertyChanged( () => Receiver );
                RaisePropertyChanged( () => IsReceiverEmpty );
            }
        }

        /// <summary>
        /// Same lookup and caching as Payer, matching the ReceiverRepresentative side.
        /// </summary>
        public ROesMemberBase ReceiverRepresentative
        {
            get
            {
                if( m_ReceiverRepresentative == null )
                    lock( SyncObject )
                        if( m_ReceiverRepresentative == null )
                            m_ReceiverRepresentative = Members.Where( member => !member.Deleted && member.OperationSide == OesOperationMemberSide.ReceiverRepresentative ).FirstOrDefault() as ROesMemberBase;

                return m_ReceiverRepresentative;
            }
            protected set
            {
                if( value != null )
                    value.OperationSide = OesOperationMemberSide.ReceiverRepresentative;
                m_ReceiverRepresentative = value;
                RaisePropertyChanged( () => ReceiverRepresentative );
                RaisePropertyChanged( () => IsReceiverRepresentativeEmpty );
            }
        }

        /// <summary>
        /// Same lookup and caching as Payer, matching the ChargePerson side.
        /// </summary>
        public ROesMemberBase ChargePerson
        {
            get
            {
                if( m_ChargePerson == null )
                    lock( SyncObject )
                        if( m_ChargePerson == null )
                            m_ChargePerson = Members.Where( member => !member.Deleted && member.OperationSide == OesOperationMemberSide.ChargePerson ).FirstOrDefault() as ROesMemberBase;
                
                return m_ChargePerson;
            }
            protected set
            {
                if( value != null )
                    value.OperationSide = OesOperationMemberSide.ChargePerson;
                m_ChargePerson = value;
                RaisePropertyChanged( () => ChargePerson );
                RaisePropertyChanged( () => IsChargePersonEmpty );
            }
        }

        /// <summary>
        /// Goes through the Payer getter, so checking emptiness can load Members and run the
        /// search.
        /// </summary>
        public bool IsPayerEmpty
        {
            get
            {
                return Payer == null;
            }
        }
        public bool IsPayerRepresentativeEmpty
        {
            get
            {
                return PayerRepresentative == null;
            }
        }
        public bool IsReceiverEmpty
        {
            get
            {
                return Receiver == null;
            }
        }
        public bool IsReceiverRepresentativeEmpty
        {
            get
            {
                return ReceiverRepresentative == null;
            }
        }
        public bool IsChargePersonEmpty
        {
            get
            {
                return ChargePerson == null;
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Fills a new record with starting values: state OnCheck, action Add, today's date without
        /// a time part, and the current user's name. The phone comes from the user's employee
        /// telephone attribute, and the sender bank comes from ParentOwner1 of the current
        /// department; assigning the bank also copies its ID into SenderBankID.
        /// </summary>
        protected virtual void OnCreateOes()
        {
            base.ApplicationState = OesState.OnCheck;
            KfmAction = OesKfmAction.Add;
            CreateDate = DateTime.Today;
            EmployeeOriginator = REnvironment.Current.User.Name;
            // A null attribute value is replaced by an empty string before ToString, so the phone
            // never becomes null here.
            ResponsibleEmployeePhone = (REnvironment.Current.User[AttributeSystemName.EMPLOYEE_TEL].Value ?? string.Empty).ToString();
            SuspectInformationSenderBank = REnvironment.Current.Department.ParentOwner1.Bank;
        }

        /// <summary>
        /// Finds the header through the h09 link table, matching the given document ID as a bound
        /// parameter, and loads the first matching row. If no row matches, RGeneralException is
        /// thrown with the document ID in its message. The provider and reader are disposed by the
        /// using blocks whether or not loading succeeds.
        /// </summary>
        public void LoadByOperationalDocumentID( string sOperationalDocumentID )
        {
            // The selected columns are the ones mapped by the class and property attributes, so
            // Load can fill every persisted property from this row.
            string sQuery = "SELECT h20oeid,h20oetp,h20vers,h20msst,h20msdt,h20msor,h20actn,h20nump,h20datp,h20brch,h20fnam,h20fsid,h20stel,h20bncd FROM h09, h20 WHERE h09seid = :sSEID AND h20oeid = h09oeid";
            RBaseCommand oComm = new RBaseCommand( sQuery );
            oComm.Parameters.Add( "sSEID", sOperationalDocumentID );
            using( IRSaveProvider pSaveProvider = REnvironment.Current.SaveProviderPool.GetProvider() )
                using( IRDataReader pDataReader = pSaveProvider.ExecuteReader( oComm.SQL, oComm.Parameters ) )
                    if( pDataReader.Read() )
                        Load( pDataReader );
                    else
                        throw new RGeneralException( string.Format( "Сообщение ОЭС по операционному документу {0} не найдено", sOperationalDocumentID ) );
        }
        #endregion

        #region System Implement
        /// <summary>
        /// Reports a pending save when the header has changed or, failing that, when the
        /// participant collection reports changes. Reading Members here loads the collection if it
        /// has not been loaded yet.
        /// </summary>
        public override bool NeedToSave
        {
            get
            {
                bool needToSave = base.NeedToSave;
                if( !needToSave )
                {
                    needToSave = Members.Changed;
                }
                return needToSave;
            }
        }
        /// <summary>
        /// Saves the header first through the base class, so an ID returned through p_nOEID is in
        /// place before the participants are written on the same connection. Then one event is
        /// recorded for this ID and TypeID: add when New is true, modify otherwise.
        /// </summary>
        protected override void VirtSave( IRSaveProvider pConnection )
        {
            base.VirtSave( pConnection );

            Members.Save( pConnection );

            if( New )
                SetEvent_AddObject( pConnection, ID, TypeID );
            else
                SetEvent_ModifyObject( pConnection, ID, TypeID );
        }
        #endregion
    }
}
