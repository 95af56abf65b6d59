/*
 * Gathers the inputs for the SOURCEDOC.ClientConfirm_CreateNotify service and exposes each under a
 * p_ parameter name: the script state's OPID and PHID, the source document, a delivery address, a
 * code creation rule, and the event and channel of a typical notification. After the adapter runs,
 * the output properties NotificationID and ConfirmationCode hold the values of p_nNFID and
 * p_sCODE. The string inputs and the code output read as empty strings rather than null.
 */
using System;
using System.Data;

using QUARATOR.Core.OperationEngine;
using QUARATOR.Common;
using QUARATOR.Collection;


namespace QUARATOR.Business.ProviderServices.Notification.Service
{
    [RServiceName("SOURCEDOC.ClientConfirm_CreateNotify", AutoAddErrorParam = true)]
    internal class RCreateNotifyForClientConfirmationService : RExecServiceAdapter
    {
        /// <summary>
        /// OPID and PHID are read from this script state on every access of those properties, not
        /// copied in the constructor.
        /// </summary>
        private IScriptState objSS;
        private decimal sourceDocID;
        private string deliveryAddress;
        private RTypicalNotification typicalNotification;
        private string confirmationCodeCreationRule;

        #region Out params
        /// <summary>
        /// Null until a value is assigned to NotificationID, which carries the p_nNFID output.
        /// </summary>
        private decimal? notificationID;
        private string confirmationCode;
        #endregion
        
        public RCreateNotifyForClientConfirmationService(IScriptState p_objSS, decimal sourceDocID, string deliveryAddress, RTypicalNotification typicalNotification, string confirmationCodeCreationRule)
        {
            this.objSS = p_objSS;
            this.SourceDocID = sourceDocID;
            this.DeliveryAddress = deliveryAddress;
            this.TypicalNotification = typicalNotification;
            this.ConfirmationCodeCreationRule = confirmationCodeCreationRule;
        }

        #region Implementation of the abstract class RExecServiceAdapter
        [RNonServiceProperty]
        private IScriptState ScriptState
        {
            get { return this.objSS; }
        }

        [RServiceProperty("p_nOPID")]
        private decimal OPID
        {
            get { return this.ScriptState.OPID; }
        }

        [RServiceProperty("p_nPHID")]
        private decimal PHID
        {
            // PHID passes through Convert.ToDecimal, so whatever the script state holds there must
            // be convertible to decimal.
            get { return Convert.ToDecimal(this.ScriptState.PHID); }
        }
        #endregion
        
        #region Service params
        [RServiceProperty("p_nSEID")]
        public decimal SourceDocID
        {
            get
            {
                return this.sourceDocID;
            }
            set
            {
                this.sourceDocID = value;
            }
        }

        [RServiceProperty("p_sADDR")]
        public string DeliveryAddress
        {
            get
            {
                // A null or empty address is replaced by an empty string and stored back, so the
                // parameter never receives null. For example, a null constructor argument reads as
                // "".
                if (string.IsNullOrEmpty(deliveryAddress))
                    deliveryAddress = string.Empty;
                return this.deliveryAddress;
            }
            set
            {
                this.deliveryAddress = value;
            }
        }

        [RNonServiceProperty]
        public RTypicalNotification TypicalNotification
        {
            get
            {
                return this.typicalNotification;
            }
            set
            {
                this.typicalNotification = value;
            }
        }

        [RServiceProperty("p_nTYPE")]
        private decimal TypicalNotificationID
        {
            // TypicalNotification and its Form must be non-null when the adapter reads this
            // property. The value sent is the form's NotifyEventID, not an ID of the typical
            // notification itself.
            get { return this.TypicalNotification.Form.NotifyEventID; }
        }

        [RServiceProperty("p_nCANL")]
        private decimal TypicalNotificationCannel
        {
            // The channel must be non-null here. Its ID passes through Convert.ToDecimal to match
            // the decimal type of p_nCANL.
            get { return Convert.ToDecimal(this.TypicalNotification.Channel.ID); }
        }

        [RServiceProperty("p_sCodeRule")]
        public string ConfirmationCodeCreationRule
        {
            get
            {
                // Same normalisation as DeliveryAddress: null becomes an empty string and is
                // cached in the field.
                if (string.IsNullOrEmpty(this.confirmationCodeCreationRule))
                    this.confirmationCodeCreationRule = string.Empty;
                return this.confirmationCodeCreationRule;
            }
            set
            {
                this.confirmationCodeCreationRule = value;
            }
        }
        #endregion

        #region Service out params
        /// <summary>
        /// Output parameter: the service writes the notification ID into it, and it stays null
        /// until that happens.
        /// </summary>
        [RServiceProperty("p_nNFID", Direction = ParameterDirection.Output, OutDbType = DbParameterType.Number)]
        public decimal? NotificationID
        {
            get { return this.notificationID; }
            set { this.notificationID = value; }
        }
        
        [RServiceProperty("p_sCODE", Direction = ParameterDirection.Output, OutDbType = DbParameterType.Text, Size = 254)]
        public string ConfirmationCode
        {
            // Null is turned into an empty string and cached. The Size of 254 bounds the text read
            // back from p_sCODE.
            get { return this.confirmationCode ?? (this.confirmationCode = string.Empty); }
            set { this.confirmationCode = value; }
        }
        #endregion
    }
}
