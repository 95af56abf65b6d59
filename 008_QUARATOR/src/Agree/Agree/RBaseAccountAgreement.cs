/*
 * Represents one account-agreement record as a persistable business object. Class attributes name
 * the load procedure and the ID parameter, and property attributes bind each property to a column
 * code. The constructors fix the object's type ID, and can also set the ID and the New flag. Every
 * property getter calls CheckLoad before returning its backing field. Every setter writes the
 * field directly and then raises NotifyPropertyChanged for that property.
 */
using System;
using System.Data;

using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Core.Reflection;
using QUARATOR.BusinessFactory;
using QUARATOR.Business.Core;
using QUARATOR.Business;
using QUARATOR.Business.Agree;
using QUARATOR.Business.LegalPayment;



namespace QUARATOR.Agree.Agree
{
    /// <summary>
    /// The ID is bound to N32OBID as an Int64 input-output load parameter, so the load procedure
    /// both receives the ID and may return it. New is saved under the name IsNew.
    /// </summary>
    [RSavedClassProperty("", "IsNew", "New")]
    [RSavedClassPropertyAttribute("N32OBID", "", "ID", LoadDirection = ParameterDirection.InputOutput, LoadOraType = DbParameterType.Int64)]
    [RLoadProcedureAttribute(QUARATORProcedures.INTEREST_PAKG + "." + QUARATORProcedures.GET_ACCOUNT_AGREEMENT)]
    public class RBaseAccountAgreement : RObject

    {

        #region Constructor

        /// <summary>
        /// Only the type ID is set here, so the object has no ID until SetID is called elsewhere.
        /// </summary>
        public RBaseAccountAgreement()
        {
            SetTypeID(RObjectStandardTypes.RAccountAgreement);
        }

        /// <summary>
        /// The id goes to the base constructor and is also set again through SetID after the type
        /// ID is assigned.
        /// </summary>
        public RBaseAccountAgreement(decimal id)
            : base(id)
        {
            SetTypeID(RObjectStandardTypes.RAccountAgreement);
            SetID(id);
        }

        /// <summary>
        /// Chaining through the id constructor means the type ID and ID are already set before New
        /// is overridden with bNew.
        /// </summary>
        public RBaseAccountAgreement(decimal id, Boolean bNew)
            : this(id)
        {
            New = bNew;
        }

        #endregion


        #region Проперти

        #region N32AGID
        private decimal _agreementId;
        [RSavedPropertyAttribute("N32AGID")]
        public decimal AgreementId 
        { 
            get 
            {
                // CheckLoad runs on every read, before the field is returned, so reads go through
                // the class's loading path instead of returning a raw default.
                this.CheckLoad();
                return _agreementId;                
            }
            set
            {
                // The setter skips CheckLoad, so assigning a value never starts a load. It only
                // stores the value and raises the notification.
                _agreementId = value;
                // Because the lambda names the property itself, the notified name follows the
                // property if it is renamed.
                NotifyPropertyChanged(() => AgreementId);
            }
        }
        #endregion

        #region N32ACNC
        private decimal _accountNumberCode;
        [RSavedPropertyAttribute("N32ACNC")]
        public decimal AccountNumberCode 
        { 
            get 
            {
                this.CheckLoad();
                return _accountNumberCode;
                
            }
            set
            {
                _accountNumberCode = value;
                NotifyPropertyChanged(() => AccountNumberCode);
            }
        }
        #endregion

        #region N32ACGN
        /// <summary>
        /// A decimal bound to column N32ACGN, used like the other numeric codes.
        /// </summary>
        private decimal _accountGroupName;
        [RSavedPropertyAttribute("N32ACGN")]
        public decimal AccountGroupName 
        { 
            get 
            {
                this.CheckLoad();
                return _accountGroupName;                
            }
            set
            {
                _accountGroupName = value;
                NotifyPropertyChanged(() => AccountGroupName);
            }
        }
        #endregion

        #region N32ACRC
        private decimal _currCode;
        [RSavedPropertyAttribute("N32ACRC")]
        public decimal CurrCode 
        { 
            get 
            {
                this.CheckLoad();
                return _currCode;
            }
            set
            {
                _currCode = value;
                NotifyPropertyChanged(() => CurrCode);
            }
        }
        #endregion

        #region N32INSC
        private decimal _schemaCode;
        [RSavedPropertyAttribute("N32INSC")]
        public decimal SchemaCode 
        { 
            get 
            {
                this.CheckLoad();
                return _schemaCode;               
            }
            set
            {
                _schemaCode = value;
                NotifyPropertyChanged(() => SchemaCode);
            }
        }
        #endregion

        #region N32PHID
        private decimal _phaseId;
        [RSavedPropertyAttribute("N32PHID")]
        public decimal PhaseId 
        { 
            get 
            {
                this.CheckLoad();
                return _phaseId;
            }
            set
            {
                _phaseId = value;
                NotifyPropertyChanged(() => PhaseId);
            }
        }
        #endregion

        #region N32SEID
        private decimal _seid;
        [RSavedPropertyAttribute("N32SEID")]
        public decimal SEID 
        { 
            get 
            {
                this.CheckLoad(); 
                return _seid;
            }
            set
            {
                _seid = value;
                NotifyPropertyChanged(() => SEID);
            }
        }
        #endregion

        #region N32AHCD
        /// <summary>
        /// This is the only reference-typed property, so it stays null until it is loaded or
        /// assigned.
        /// </summary>
        private string _hashcode;
        [RSavedPropertyAttribute("N32AHCD")]
        public string Hashcode 
        { 
            get 
            {
                this.CheckLoad(); 
                return _hashcode;
            }
            set
            {
                _hashcode = value;
                NotifyPropertyChanged(() => Hashcode);
            }
        }
        #endregion

        #endregion
    }


}
