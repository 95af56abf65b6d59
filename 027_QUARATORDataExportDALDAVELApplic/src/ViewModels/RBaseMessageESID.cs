/*
 * Base for message ESIDs, exposing three decimal fields bound to saved columns (B98RND2, B98IIDC,
 * B98OPRI). Their getters call CheckLoad before returning the field, so reading one can fill the
 * object from its load procedure, and setters write the field directly. MessageType and
 * MessageTypeName are built on top of the message type number.
 */
using System;
using QUARATOR.Business.Core;
using QUARATOR.Core.RC.Clients.Common;
using QUARATOR.Common;

namespace QUARATOR.DataExport.DALDAVEL.Applications.ViewModels
{
    [RLoadProcedure("EMPTY")]
    public abstract class RBaseMessageESID : RBaseED, IUFEBMED
    {
        /// <summary>
        /// Left at 0 until set or filled by loading.
        /// </summary>
        protected decimal m_MessageTypeNumber;

        #region B98RND2
        [RSavedProperty("B98RND2", "p_nB98RND2")]
        public decimal MessageTypeNumber
        {
            get
            {
                // Loads first so the number is not read before the stored value arrives; the
                // setter skips this, so a load after a set may overwrite it.
                CheckLoad();
                return m_MessageTypeNumber;
            }
            set
            {
                m_MessageTypeNumber = value;
            }
        }
        #endregion
        #region MESSAGE TYPE
        public override string MessageType
        {
            get
            {
                // Reads the field, not the property, so CheckLoad is not called; before loading it
                // gives "ED0". Decimal keeps its scale, so 21m gives "ED21" but 21.0m gives
                // "ED21.0".
                return "ED" + m_MessageTypeNumber.ToString();
            }
        }
        #endregion


        #region TYPE CODE
        protected decimal m_TypeCode = 0;
        [RSavedProperty("B98IIDC", "p_nB98IIDC")]
        public decimal TypeCode
        {
            get
            {
                CheckLoad();
                return m_TypeCode;
            }
            set
            {
                m_TypeCode = value;
            }
        }
        #endregion


        #region OPERATION ID
        protected decimal m_OperationID;
        [RSavedProperty("B98OPRI", "p_nB98OPRI")]
        public decimal OperationID
        {
            get
            {
                CheckLoad();
                return m_OperationID;
            }
            set
            {
                m_OperationID = value;
            }
        }
        #endregion


        /// <summary>
        /// Passes through MessageTypeNumber, so reading it triggers CheckLoad. A number with no
        /// named member still casts without error, and any fraction is dropped.
        /// </summary>
        public RUFEBMMessageTypeNames MessageTypeName
        {
            get
            {
                return (RUFEBMMessageTypeNames)MessageTypeNumber;
            }
            set
            {
                MessageTypeNumber = (decimal)value;
            }
        }

        #region CTORs
        public RBaseMessageESID() : base()
        {

        }
        public RBaseMessageESID(decimal id) : base(id)
        {

        }
        #endregion
    }
}
