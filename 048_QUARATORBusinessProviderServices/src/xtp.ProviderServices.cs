/*
 * Ties provider-message data to named database routines through attributes. The two collection
 * classes carry an RReadCollection attribute that names a read routine and a column, and their
 * properties marked RServiceProperty become that routine's named parameters, while
 * RNonServiceProperty keeps a property out. Each of the three internal adapters is built around
 * one call: it takes a message object, and for the create calls a script state as well, and reads
 * parameter values from them only when the parameter properties are read. In the count adapter,
 * Count receives an output parameter. The notification part fills one list of channels, shared
 * across the process, from a standard collection on first access, and looks channels up by ID.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QUARATOR.Collection;
using QUARATOR.Common;
using QUARATOR.Core.OperationEngine;

namespace QUARATOR.Business.ProviderServices
{
    /// <summary>
    /// Collection of typical provider message types, read with the routine named in the attribute.
    /// </summary>
    [RReadCollection("PROVIDER_MESSAGES.TypicalMessage_GetListCRS", AutoAddErrorParam = false, Method = RReadMethod.Standard, ColID = "i38type")]
    public class RTypicalProviderMessageCollection : RObjectCollection<RTypicalProviderMessage>
    {
        public RTypicalProviderMessageCollection()
        { }

        public RTypicalProviderMessageCollection(IEnumerable<RTypicalProviderMessage> coll)
            : base(coll)
        { }

        /// <summary>
        /// Returns the first element whose ID matches, so if IDs are duplicated the earlier entry
        /// wins. First throws when nothing matches, and the catch turns that into null: a
        /// collection holding IDs 1 and 2 returns null for 5. Any other exception raised during the
        /// search also becomes null.
        /// </summary>
        public RTypicalProviderMessage FindTypicalProviderMessageByID(decimal p_nID)
        {
            try
            {
                return this.First(p => p.ID == p_nID);
            }
            catch
            {
                return null;
            }
        }
    }

    [RReadCollection("PROVIDER_MESSAGES.Message_GetListCRS", AutoAddErrorParam = false, Method = RReadMethod.Standard, ColID = "i39obid")]
    public class RProviderMessageCollection : RObjectCollection<RProviderMessage>
    {
        /// <summary>
        /// Backing field for TypicalProviderMessage. It stays null unless the two-argument
        /// constructor or the setter assigns it.
        /// </summary>
        private RTypicalProviderMessage objTypicalProviderMessage;
        private decimal? nProviderMessageTypeID;

        public RProviderMessageCollection()
        { }

        /// <summary>
        /// The only constructor that sets the parameter sources. The message type passed in must
        /// not be null, because TypicalProviderMessageID dereferences it.
        /// </summary>
        public RProviderMessageCollection(RTypicalProviderMessage p_objTypicalProviderMessage , decimal p_nProviderMessageTypeID )
        {
            this.TypicalProviderMessage = p_objTypicalProviderMessage;
            this.ProviderMessageTypeID = p_nProviderMessageTypeID;
        }

        public RProviderMessageCollection(IEnumerable<RProviderMessage> coll)
            : base(coll)
        { }

        /// <summary>
        /// Excluded from the routine's parameters; only its ID is sent, through the private
        /// property below.
        /// </summary>
        [RNonServiceProperty]
        public RTypicalProviderMessage TypicalProviderMessage 
        {
            get { return this.objTypicalProviderMessage; }
            set { this.objTypicalProviderMessage = value; }
        }

        /// <summary>
        /// Private but still bound as p_nTYPE. Reading it throws NullReferenceException when
        /// TypicalProviderMessage is null, which is the state the parameterless and IEnumerable
        /// constructors leave behind.
        /// </summary>
        [RServiceProperty("p_nTYPE")]
        private decimal TypicalProviderMessageID
        {
            get { return this.TypicalProviderMessage.ID; }
        }

        /// <summary>
        /// Nullable, so it stays null after the parameterless constructor, even though the
        /// two-argument constructor always supplies a value.
        /// </summary>
        [RServiceProperty("p_nOBTP")]
        public decimal? ProviderMessageTypeID
        {
            get { return this.nProviderMessageTypeID; }
            set { this.nProviderMessageTypeID = value; }
        }
    }
}

namespace QUARATOR.Business.ProviderServices.Service
{
    /// <summary>
    /// Sends the type's ID as p_nTYPE and receives the number of messages of that type into Count.
    /// </summary>
    [RServiceName("PROVIDER_MESSAGES.Message_GetCountByTypeID", AutoAddErrorParam = false)]
    internal class RGetProviderMessageCountService : RExecServiceAdapter
    {
        private RTypicalProviderMessage objTypicalProviderMessage;
        private decimal nCount;

        public RGetProviderMessageCountService( RTypicalProviderMessage p_objTypicalProviderMessage )
        {
            this.objTypicalProviderMessage = p_objTypicalProviderMessage;
        }

        [RNonServiceProperty]
        public RTypicalProviderMessage TypicalProviderMessage 
        {
            get { return objTypicalProviderMessage; }
        }

        [RServiceProperty("p_nTYPE")]
        public decimal TypicalProviderMessageID 
        {
            // Reads the ID from the object given to the constructor at the time of each read, so a
            // null type fails only when the parameter is read.
            get { return this.objTypicalProviderMessage.ID; }
        }

        /// <summary>
        /// Marked as an output parameter. Its setter is the only path by which a value reaches
        /// nCount, which stays 0 until something assigns it.
        /// </summary>
        [RServiceProperty("p_nCount", Direction = System.Data.ParameterDirection.Output, OutDbType = DbParameterType.Number)]
        public decimal Count 
        {
            get { return nCount; }
            set { nCount = value; }
        }
    }

    /// <summary>
    /// Maps one outgoing message and the script state onto the creation routine's parameters.
    /// TypicalProviderMessage, ExternalSystemName, RecipientPoint and State are dereferenced
    /// without checks and must be set. SenderPoint, TypicalProviderService, Message, User,
    /// LinkedMessage and Decision may be null.
    /// </summary>
    [RServiceName("PROVIDER_MESSAGES.Message_CreateOutgoing")]
    internal class RProviderMessageCreateOutgoingService : RExecServiceAdapter
    {
        private RProviderMessage objProviderMessage;
        private IScriptState objSS;

        public RProviderMessageCreateOutgoingService( RProviderMessage p_objProviderMessage , IScriptState p_objSS )
        {
            this.objProviderMessage = p_objProviderMessage;
            this.objSS = p_objSS;
        }

        [RNonServiceProperty]
        private RProviderMessage ProviderMessage
        {
            get { return objProviderMessage; }
        }

        [RNonServiceProperty]
        private IScriptState ScriptState
        {
            get { return objSS; }
        }

        [RServiceProperty("p_nTYPE")]
        private decimal TypicalProviderMessageID
        {
            get { return this.ProviderMessage.TypicalProviderMessage.ID; }
        }

        [RServiceProperty("p_sSYSN")]
        private string SYSN
        {
            get { return this.ProviderMessage.ExternalSystemName.StringID; }
        }

        [RServiceProperty("p_nAREC")]
        private string AREC
        {
            get { return this.ProviderMessage.RecipientPoint.Code; }
        }

        [RServiceProperty("p_nASND")]
        private string ASND
        {
            // A missing sender is sent as an empty string rather than null.
            get { return (this.ProviderMessage.SenderPoint == null ) ?  string.Empty : this.ProviderMessage.SenderPoint.Code ; }
        }

        [RServiceProperty("p_sLNAM")]
        private string LNAM
        {
            get { return this.ProviderMessage.ExternalNumber ; }
        }

        [RServiceProperty("p_sEXIN")]
        private string EXIN
        {
            get { return this.ProviderMessage.CNR ; }
        }

        [RServiceProperty("p_sSERV")]
        private string SERV
        {
            get { return (this.ProviderMessage.TypicalProviderService == null ) ? string.Empty : this.ProviderMessage.TypicalProviderService.ServiceId ; }
        }

        [RServiceProperty("p_sHEAD")]
        private string HEAD
        {
            get { return this.ProviderMessage.Subject ; }
        }

        [RServiceProperty("p_nBODY")]
        private decimal BODY
        {
            // A missing body is sent as 0. A missing user, linked message or decision is sent as
            // null instead.
            get { return ( this.ProviderMessage.Message == null ) ? 0 : this.ProviderMessage.Message.ID ; }
        }

        [RServiceProperty("p_nCREC")]
        private decimal? CREC
        {
            get { return ( this.ProviderMessage.User == null ) ? (decimal?) null : this.ProviderMessage.User.ID; }
        }

        [RServiceProperty("p_sCSND")]
        private string CSND
        {
            get { return this.ProviderMessage.ContactPerson ; }
        }

        [RServiceProperty("p_nLINK")]
        private decimal? LINK
        {
            get { return ( this.ProviderMessage.LinkedMessage == null ) ? (decimal?) null : this.ProviderMessage.LinkedMessage.ID; }
        }

        [RServiceProperty("p_nSTAT")]
        private decimal STAT
        {
            // The cast gives the decimal the parameter expects.
            get { return (decimal) this.ProviderMessage.State.ApplicationStateID ; }
        }

        [RServiceProperty("p_dtDACT")]
        private DateTime? DACT
        {
            get { return this.ProviderMessage.ActualDate; }
        }

        [RServiceProperty("p_nOBTP")]
        private decimal OBTP
        {
            get { return (decimal) this.ProviderMessage.TypeID ; }
        }

        [RServiceProperty("p_nANSW")]
        private decimal? ANSW
        {
            get { return this.ProviderMessage.Decision != null ?  (decimal?)this.ProviderMessage.Decision.ID : null ; }
        }

        /// <summary>
        /// Owner, OPID, IDTP and PHID come from the script state, not the message, so the state and
        /// its Department must not be null.
        /// </summary>
        [RServiceProperty("p_nOWID")]
        private decimal OWID 
        {
            get { return this.ScriptState.Department.ID; }
        }

        [RServiceProperty("p_nOPID")]
        private decimal OPID
        {
            get { return this.ScriptState.OPID; }
        }

        [RServiceProperty("p_nIDTP")]
        private decimal IDTP
        {
            get { return (decimal)this.ScriptState.IDTP; }
        }

        [RServiceProperty("p_nPHID")]
        private decimal PHID
        {
            get { return (decimal)this.ScriptState.PHID; }
        }

    }

    /// <summary>
    /// Same mapping as the adapter above, with three differences: there is no recipient parameter
    /// (p_nAREC) and no decision parameter (p_nANSW), and a missing linked message is sent as 0
    /// instead of null.
    /// </summary>
    [RServiceName("PROVIDER_MESSAGES.Message_CreateOutgoingBySS")]
    internal class RProviderMessageCreateOutgoingBySubscriptionService : RExecServiceAdapter
    {
        private RProviderMessage objProviderMessage;
        private IScriptState objSS;

        public RProviderMessageCreateOutgoingBySubscriptionService( RProviderMessage p_objProviderMessage , IScriptState p_objSS )
        {
            this.objProviderMessage = p_objProviderMessage;
            this.objSS = p_objSS;
        }

        [RNonServiceProperty]
        private RProviderMessage ProviderMessage
        {
            get { return objProviderMessage; }
        }

        [RNonServiceProperty]
        private IScriptState ScriptState
        {
            get { return objSS; }
        }

        [RServiceProperty("p_nTYPE")]
        private decimal TypicalProviderMessageID
        {
            get { return this.ProviderMessage.TypicalProviderMessage.ID; }
        }

        [RServiceProperty("p_sSYSN")]
        private string SYSN
        {
            get { return this.ProviderMessage.ExternalSystemName.StringID; }
        }

        [RServiceProperty("p_nASND")]
        private string ASND
        {
            get { return (this.ProviderMessage.SenderPoint == null) ? string.Empty : this.ProviderMessage.SenderPoint.Code; }
        }

        [RServiceProperty("p_sLNAM")]
        private string LNAM
        {
            get { return this.ProviderMessage.ExternalNumber; }
        }

        [RServiceProperty("p_sEXIN")]
        private string EXIN
        {
            get { return this.ProviderMessage.CNR; }
        }

        [RServiceProperty("p_sSERV")]
        private string SERV
        {
            get { return (this.ProviderMessage.TypicalProviderService == null) ? string.Empty : this.ProviderMessage.TypicalProviderService.ServiceId; }
        }

        [RServiceProperty("p_sHEAD")]
        private string HEAD
        {
            get { return this.ProviderMessage.Subject; }
        }

        [RServiceProperty("p_nBODY")]
        private decimal BODY
        {
            get { return (this.ProviderMessage.Message == null) ? 0 : this.ProviderMessage.Message.ID; }
        }

        [RServiceProperty("p_nCREC")]
        private decimal? CREC
        {
            get { return (this.ProviderMessage.User == null) ? (decimal?)null : this.ProviderMessage.User.ID; }
        }

        [RServiceProperty("p_sCSND")]
        private string CSND
        {
            get { return this.ProviderMessage.ContactPerson; }
        }

        /// <summary>
        /// Unlike the other adapter's LINK, this one is a non-nullable decimal, so "no linked
        /// message" is sent as 0.
        /// </summary>
        [RServiceProperty("p_nLINK")]
        private decimal LINK
        {
            get { return (this.ProviderMessage.LinkedMessage == null) ? 0 : this.ProviderMessage.LinkedMessage.ID; }
        }

        [RServiceProperty("p_nSTAT")]
        private decimal STAT
        {
            get { return (decimal)this.ProviderMessage.State.ApplicationStateID; }
        }

        [RServiceProperty("p_dtDACT")]
        private DateTime? DACT
        {
            get { return this.ProviderMessage.ActualDate; }
        }

        [RServiceProperty("p_nOBTP")]
        private decimal OBTP
        {
            get { return (decimal)this.ProviderMessage.TypeID; }
        }

        [RServiceProperty("p_nOWID")]
        private decimal OWID
        {
            get { return this.ScriptState.Department.ID; }
        }

        [RServiceProperty("p_nOPID")]
        private decimal OPID
        {
            get { return this.ScriptState.OPID; }
        }

        [RServiceProperty("p_nIDTP")]
        private decimal IDTP
        {
            get { return (decimal)this.ScriptState.IDTP; }
        }

        [RServiceProperty("p_nPHID")]
        private decimal PHID
        {
            get { return (decimal)this.ScriptState.PHID; }
        }

    }
}

namespace QUARATOR.Business.ProviderServices.Notification
{
    /// <summary>
    /// A notification channel. Its ID doubles as the numeric value of the NotificationChannels
    /// enum.
    /// </summary>
    public class RNotificationChannel: RObject
    {
        private string m_sConstantName;
        private bool m_bIsForClientChanel;

        public RNotificationChannel(decimal p_nID, string p_sName, string p_sConstantName, bool p_bIsForClientChanel)
            : base(true)
        {
            ID = p_nID;
            Name = p_sName;
            ConstantName = p_sConstantName;
            IsForClientChanel = p_bIsForClientChanel;
        }

        /// <summary>
        /// Both setters raise a change notification after storing the value, so listeners see the
        /// new value.
        /// </summary>
        public string ConstantName
        {
            get { return m_sConstantName; }
            set 
            { 
                m_sConstantName = value;
                RaisePropertyChanged(() => ConstantName);
            }
        }

        public bool IsForClientChanel
        {
            get { return m_bIsForClientChanel; }
            set 
            { 
                m_bIsForClientChanel = value;
                RaisePropertyChanged(() => IsForClientChanel);
            }
        }

        /// <summary>
        /// Converts the decimal ID through int. The fractional part is truncated, so 3.7 becomes 3.
        /// An ID outside the int range throws OverflowException. An int with no named enum member
        /// still casts without error.
        /// </summary>
        public NotificationChannels NotificationChannel
        {
            get { return (NotificationChannels)(int)ID; }

        }
    }



    public class RNotificationChannelList : List<RNotificationChannel>
    {
        /// <summary>
        /// Single cached list shared by every caller, filled on first access to
        /// NotificationChannelList.
        /// </summary>
        private static RNotificationChannelList m_NotificationChannelList;

        public static RNotificationChannelList NotificationChannelList
        {
            get 
            {
                // The list is loaded into a local first and stored only after Load returns. If
                // Load throws, the cache stays null and the next access tries again.
                if (m_NotificationChannelList == null)
                {
                    RNotificationChannelList lstTmp = new RNotificationChannelList();

                    lstTmp.Load();

                    m_NotificationChannelList = lstTmp;
                }

                return m_NotificationChannelList; 
            }
        }

        internal void Load()
        {
            // Each standard collection item becomes a channel: StringID becomes ConstantName, and
            // the client flag is true when ShortName contains the character 'C'. For example, "EC"
            // gives true and "E" gives false. A null ShortName throws. Select is lazy, so the
            // channels are built only when AddRange enumerates them.
            IEnumerable<RNotificationChannel> lstChannels = RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.NotificationSendingChannelTypes).Select(item => new RNotificationChannel(item.ID, item.Name, item.StringID, item.ShortName.Contains('C')));
            
            AddRange(lstChannels);
        }

        /// <summary>
        /// Works the same way as FindTypicalProviderMessageByID: the first match wins, and no match
        /// or any exception returns null.
        /// </summary>
        public RNotificationChannel FindByID(decimal p_nID)
        {
            try
            {
                return this.First(channel => channel.ID == p_nID);
            }
            catch
            {
                return null;
            }
        }
    }
}
