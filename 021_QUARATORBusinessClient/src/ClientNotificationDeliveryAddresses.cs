/*
 * Maps one client's notification delivery settings onto an I21 row. The settings are e-mail, SMS
 * and phone strings, SMS option bits, a phone call time window, an agreement id and a key. Saving
 * and deleting go through the attribute-declared procedures, and loading goes through a direct
 * select in VirtLoad keyed by nCLID. Every getter calls CheckLoad first, so any read triggers the
 * lazy load. Setters raise change notifications for derived properties too. A record whose three
 * address strings are all empty is skipped when new and reported as deleted once stored.
 */
using System;
using System.Linq;
using QUARATOR.Business.Address;
using QUARATOR.Business.Core;
using QUARATOR.Business.Core.ClassData;
using QUARATOR.Business.Core.Data;
using QUARATOR.Business.TypeManager;
using QUARATOR.Common;
using QUARATOR.Core;

namespace QUARATOR.Business.Client
{
    /// <summary>
    /// CallLoad = false means no reload after saving, and the extra p_nNew input is filled from the
    /// New property, passing the object's new state to the save procedure.
    /// </summary>
    [RSavedProcedure("RNOTIFY.I21_Save", CallLoad = false)]
    [RDeleteProcedure("RNOTIFY.I21_Delete")]
    [RLoadProcedure("RNOTIFY.I21_GetCRS", AutoAddErrorParam = false)]
    [RSavedClassProperty("", "p_nNew", "New", SavedOraType = DbParameterType.Number, SavedDirection = System.Data.ParameterDirection.Input)]
    public class ClientNotificationDeliveryAddresses : RBaseObject
    {
        private decimal nCLID;
        private String sEML;
        private String sSMS;
        private String sTEL;
        private Decimal nSMSF;
        private DateTime? dtTELB;
        private DateTime? dtTELE;
        private decimal? nAGID;
        private String sPKEY;
        private ClientNotificationAddressesSMSFlags nSMSFlag;

        private RContactInfoType ctSMS;
        private RContactInfoType ctEmail;
        private RContactInfoType ctPhone;

        public ClientNotificationDeliveryAddresses(Boolean isNew) : base(isNew) { }

        public ClientNotificationDeliveryAddresses() { }

        public ClientNotificationDeliveryAddresses(decimal id)
        {
            // Only the key is set here; the row itself is read on first property access, when
            // VirtLoad binds this value.
            nCLID = id;
        }

        [RSavedProperty("I21CLID", "p_nCLID")]
        public Decimal ClientID {
            get {
                CheckLoad();
                return nCLID;
            }
            set {
                nCLID = value;
                NotifyPropertyChanged("ClientID");
            }
        }

        [RSavedProperty("I21_EML", "p_sEML")]
        public String EMail
        {
            get
            {
                CheckLoad();
                // Null or empty values are normalized to String.Empty and written back to the
                // field, so callers never receive null.
                if (String.IsNullOrEmpty(sEML))
                {
                    sEML = string.Empty;
                }
                return sEML;
            }
            set {
                sEML = value;
                NotifyPropertyChanged("EMail");
                // EMailAsContactInfo takes its Value from EMail, so it is announced as changed as
                // well.
                NotifyPropertyChanged("EMailAsContactInfo");
            }
        }
        
        [RSavedProperty("I21_SMS", "p_sSMS")]
        public String SMS
        {
            get
            {
                CheckLoad();
                if (String.IsNullOrEmpty(sSMS))
                {
                    sSMS = string.Empty;
                }
                return sSMS;
            }
            set {
                sSMS = value;
                NotifyPropertyChanged("SMS");
                // SMSAsContactInfo wraps SMS, so its change is raised too.
                NotifyPropertyChanged("SMSAsContactInfo");
            }
        }
        
        [RSavedProperty("I21_TEL", "p_sTEL")]
        public String Phone
        {
            get
            {
                CheckLoad();
                if (String.IsNullOrEmpty(sTEL))
                {
                    // Same normalization as EMail: a null phone is stored and returned as
                    // String.Empty.
                    sTEL = string.Empty;
                }
                return sTEL;
            }
            set {
                sTEL = value;
                NotifyPropertyChanged("Phone");
                NotifyPropertyChanged("PhoneAsContactInfo");
            }
        }
        
        /// <summary>
        /// This property is private but carries the saved attribute, so the raw decimal goes
        /// through the save and load mapping. Its setter keeps nSMSFlag in step so the two Boolean
        /// properties see loaded bits.
        /// </summary>
        [RSavedProperty("I21SMSF", "p_nSMSF")]
        private Decimal SMSFlags {
            get { 
                CheckLoad(); 
                return nSMSF; 
            }
            set { 
                nSMSF = value;
                // The decimal is cast through Int32, which truncates toward zero, so 3 becomes
                // enum value 3 and 3.7 would also become 3.
                nSMSFlag = (ClientNotificationAddressesSMSFlags)(Int32)nSMSF;
                NotifyPropertyChanged("SMSFlags");
                NotifyPropertyChanged("IsSMSSupportMMS");
                NotifyPropertyChanged("IsSMSSupportCyrillic");
            }
        }

        public Boolean IsSMSSupportMMS
        {
            get {
                CheckLoad();
                return BitUtility.BitGet(nSMSFlag, ClientNotificationAddressesSMSFlags.SupportMMS);
            }
            set {
                // The bit is changed on the enum copy first and then copied back to nSMSF, because
                // only nSMSF reaches the saved SMSFlags mapping; without that write-back the
                // change would not be saved.
                if (value)
                    nSMSFlag = BitUtility.BitSet(nSMSFlag, ClientNotificationAddressesSMSFlags.SupportMMS);
                else
                    nSMSFlag = BitUtility.BitClear(nSMSFlag, ClientNotificationAddressesSMSFlags.SupportMMS);
                // For example, if nSMSFlag holds 0 and setting the bit yields enum value N, nSMSF
                // becomes the decimal N.
                nSMSF = (Decimal)(Int32)nSMSFlag;
                NotifyPropertyChanged("IsSMSSupportMMS");
            }
        }

        public Boolean IsSMSSupportCyrillic
        {
            get {
                CheckLoad();
                return BitUtility.BitGet(nSMSFlag, ClientNotificationAddressesSMSFlags.SupportCyrillic);
            }
            set {
                // Works like IsSMSSupportMMS: the bit is set or cleared on nSMSFlag and then
                // mirrored into nSMSF for saving.
                if (value)
                    nSMSFlag = BitUtility.BitSet(nSMSFlag, ClientNotificationAddressesSMSFlags.SupportCyrillic);
                else
                    nSMSFlag = BitUtility.BitClear(nSMSFlag, ClientNotificationAddressesSMSFlags.SupportCyrillic);
                nSMSF = (Decimal)(Int32)nSMSFlag;
                NotifyPropertyChanged("IsSMSSupportCyrillic");
            }
        }

        [RSavedProperty("I21TELB", "p_dtTELB")]
        public DateTime? PhoneCallBeginTime {
            get {
                CheckLoad();
                return dtTELB;
            }
            set { 
                dtTELB = value;
                NotifyPropertyChanged("PhoneCallBeginTime");
            }
        }

        [RSavedProperty("I21TELE", "p_dtTELE")]
        public DateTime? PhoneCallEndTime {
            get { 
                CheckLoad(); 
                return dtTELE; 
            }
            set { 
                dtTELE = value;
                NotifyPropertyChanged("PhoneCallEndTime");
            }
        }

        [RSavedProperty("I21AGID", "p_nAGID")]
        public decimal? AgreeID {
            get { 
                CheckLoad(); 
                return nAGID; 
            }
            set { 
                nAGID = value;
                NotifyPropertyChanged("AgreeID");
            }
        }

        [RSavedProperty("I21PKEY", "p_sPKEY")]
        public String PublicKey
        {
            get
            {
                CheckLoad();
                // A null key is returned and stored as String.Empty, as for the address strings.
                if (String.IsNullOrEmpty(sPKEY))
                {
                    sPKEY = string.Empty;
                }
                return sPKEY;
            }
            set {
                sPKEY = value;
                NotifyPropertyChanged("PublicKey");
            }
        }

        public RContactInfo SMSAsContactInfo
        {
            get {
                CheckLoad();
                // The contact-info type is created once per object and reused. Each read still
                // returns a new RContactInfo around a blank RObject, with fixed ID -1 and the
                // current SMS text.
                if (ctSMS == null)
                {
                    ctSMS = new RContactInfoType();
                    ctSMS.New = true;
                    ctSMS.Name = "Номер телефона";
                    ctSMS.InputMask = string.Empty;
                }
                return new RContactInfo(new RObject() { }, ctSMS) { ID = -1, Value = SMS };
            }
        }

        public RContactInfo EMailAsContactInfo
        {
            get {
                CheckLoad();
                if (ctEmail == null)
                {
                    // The e-mail wrapper follows the same pattern, with ID -2 and Value copied
                    // from EMail at the time of the read.
                    ctEmail = new RContactInfoType();
                    ctEmail.New = true;
                    ctEmail.Name = "E-mail";
                    ctEmail.InputMask = string.Empty;
                }
                return new RContactInfo(new RObject() { }, ctEmail) { ID = -2, Value = EMail };
            }
        }
        
        public RContactInfo PhoneAsContactInfo
        {
            get {
                CheckLoad();
                if (ctPhone == null)
                {
                    // The phone wrapper uses ID -3 and copies Phone, so the three wrappers never
                    // share an ID.
                    ctPhone = new RContactInfoType();
                    ctPhone.New = true;
                    ctPhone.Name = "Номер телефона";
                    ctPhone.InputMask = string.Empty;
                }
                return new RContactInfo(new RObject() { }, ctPhone) { ID = -3, Value = Phone };
            }
        }	
		
		protected override void VirtLoad(IRSaveProvider pConnection)
		{
		    // The select binds the nCLID field directly rather than ClientID, whose getter would
		    // call CheckLoad again from inside the load.
		    const String sql = @"select I21CLID, I21_EML, I21_SMS, I21_TEL, I21SMSF, I21TELB, I21TELE, I21AGID, I21PKEY from I21 where I21CLID = :p_nCLID";

		    var command = new RBaseCommand(sql);
            command.Parameters.Add("p_nCLID", nCLID);

		    using (var dataReader = pConnection.ExecuteReader(command.SQL, command.Parameters))
		    {
                // If no I21 row exists for the client, the object is marked New so a later save
                // goes down the new-record path; otherwise Load fills the saved properties from
                // the columns.
                if (dataReader.Read())
                    Load(dataReader);
                else
                    New = true;
		    }
		}

        /// <summary>
        /// Besides the base rule, a loaded, already stored record whose three addresses are all
        /// empty reports itself as deleted, so clearing every address turns into a deletion.
        /// </summary>
        protected override bool IsDeleted()
        {
            return base.IsDeleted()
                   || (IsLoaded && !IsNew() && IsEmpty);
        }

        public override bool NeedToSave
        {
            get
            {
                if (base.NeedToSave)
                {
                    // A new record with no address is not saved even if other fields changed. For
                    // example, a new object with only PhoneCallBeginTime set has IsEmpty true, so
                    // this returns false.
                    if (IsNew() && IsEmpty)
                    {
                        return false;
                    }

                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// Only the three address strings count; times, flags, AgreeID and PublicKey are ignored.
        /// Reading goes through the getters, so it triggers CheckLoad.
        /// </summary>
        public bool IsEmpty
        {
            get
            {
                return String.IsNullOrEmpty(EMail)
                       && String.IsNullOrEmpty(SMS)
                       && String.IsNullOrEmpty(Phone);
            }
        }
	}
}
