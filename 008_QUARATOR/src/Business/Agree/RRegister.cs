/*
 * Register record whose ID and Name come from the mbid and name columns, with four more fields
 * mapped to mbst, owid, dsid and scde. Every getter calls CheckLoad before reading its backing
 * field, so values are fetched on first access. Setters only assign.
 */
using System;
using QUARATOR.Common;

namespace QUARATOR.Business.Agree
{
    [RSavedClassProperty("name","Name")]
    [RSavedClassProperty("mbid","ID")]
    public class RRegister : RObject

    {
        public RRegister() { }

        #region RegistrTypeID - TYPE
        /// <summary>
        /// Type and owner hold 0 until they are loaded or set.
        /// </summary>
        private decimal _RegistrTypeID;
        [RSavedProperty("mbst")]
        public decimal RegistrTypeID
        {
            get
            {
                CheckLoad();
                return _RegistrTypeID;
            }
            set
            {
                _RegistrTypeID = value;
            }
        }
        #endregion

        #region RegistrOWID - OWID
        /// <summary>
        /// As with the other setters in this class, assigning raises no change notification.
        /// </summary>
        private decimal _RegistrOWID;
        [RSavedProperty("owid")]
        public decimal RegistrOWID
        {
            get
            {
                CheckLoad();
                return _RegistrOWID;
            }
            set
            {
                _RegistrOWID = value;
            }
        }
        #endregion

        #region StateID - Nullable<Decimal>
        /// <summary>
        /// Nullable, so an absent dsid value can stay null instead of becoming 0.
        /// </summary>
        private Nullable<decimal> _RegistrDSID;
        [RSavedProperty("dsid")]
        private Nullable<decimal> RegistrDSID
        {
            get
            {
                CheckLoad();
                return _RegistrDSID;
            }
            set
            {
                _RegistrDSID = value;
            }
        }
        #endregion

        #region ClosedState - SCDE
        private int _RegistrSCDE;
        [RSavedProperty("scde")]
        private int RegistrSCDE
        {
            get
            {
                CheckLoad();
                return _RegistrSCDE;
            }
            set
            {
                _RegistrSCDE = value;
            }
        }
        #endregion
    }
}
