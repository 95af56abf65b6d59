/*
 * Holds one contact entry of an owner object: its type, value, comment and owner, each read and
 * written through the persistence attributes on the class and its properties. Every getter calls
 * CheckLoad before returning its backing field. The type and the owner are not stored as objects.
 * The type is kept as the number TEID, and the owner as the pair MBID and MBST. The object getters
 * build them from those numbers on first use and cache them, and the object setters write the
 * numbers back.
 */
using System;
using System.Data;
using QUARATOR.Business.Core;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Core.Metadata.Reflection;

namespace QUARATOR.Business.Address
{
    /// <summary>
    /// Контактная информация объекта (телефон, e-mail и т.п.), строка таблицы N71.
    /// Persistence mapping follows the address: CONTACT.GetContactInfo loads the row,
    /// CONTACT.saveContactInfo stores it and CONTACT.deleteContactInfo removes it.
    /// </summary>
    [RSavedClassProperty("n71mids", "p_sMIDS", "Name")]
    [RSavedProcedure("CONTACT.saveContactInfo", ThisOnly = true, CallLoad = false)]
    [RDeleteProcedure("CONTACT.deleteContactInfo", AutoAddErrorParam = false)]
    [RSavedClassProperty("p_nOBID", "p_nOBID", "ID", LoadOraType = DbParameterType.ora_Integer, LoadDirection = ParameterDirection.Input, SavedOraType = DbParameterType.ora_Integer, SavedDirection = ParameterDirection.InputOutput, DeleteName = "")]
    [RSavedClassProperty("", "p_bNew", "New", SavedOraType = DbParameterType.ora_Integer, SavedDirection = ParameterDirection.Input)]
    [RLoadProcedure("CONTACT.GetContactInfo", AutoAddErrorParam = false)]
    public class RContactInfo : RObject, IContactInfo
    {
        /// <summary>
        /// Cached type object. A null here on a loaded row means it has not been resolved from TEID
        /// yet.
        /// </summary>
        private RContactInfoType objContactInfoType;
        private decimal nTEID;
        private decimal nMBID;
        private long nMBST;
        private string sValue;
        private string sComment;
        private RObject objOwner;

        public RContactInfo()
        {
        }

        public RContactInfo(decimal p_nID)
            : base(p_nID)
        {
        }

        public RContactInfo(bool isNew)
            : base(isNew)
        {
        }

        /// <summary>
        /// A new, empty row of the given type for the owner.
        /// </summary>
        public RContactInfo(RObject p_objOwner, RContactInfoType p_objContactInfoType)
            : base(true)
        {
            // Both setters also write the stored key fields, so a new row carries MBID, MBST and
            // TEID before its first save.
            Owner = p_objOwner;
            ContactInfoType = p_objContactInfoType;
        }

        [RSavedProperty("n71teid", "p_nTEID")]
        protected virtual decimal TEID
        {
            get
            {
                CheckLoad();
                return nTEID;
            }
            set { nTEID = value; }
        }

        /// <summary>
        /// Тип контактной информации; read by its ID from TEID on first use.
        /// </summary>
        public RContactInfoType ContactInfoType
        {
            get
            {
                CheckLoad();
                // A TEID of 0 means no type: the getter returns null and builds nothing. Once
                // built, the cached object is returned even if TEID is set directly later, so
                // change the type through this setter.
                if (objContactInfoType == null && TEID != 0)
                {
                    objContactInfoType = new RContactInfoType(TEID);
                }
                return objContactInfoType;
            }
            set
            {
                objContactInfoType = value;
                // A null type stores 0, which the getter reads as no type. For example, setting
                // null and then reading returns null instead of a new RContactInfoType(0).
                TEID = objContactInfoType == null ? 0 : objContactInfoType.ID;
                NotifyPropertyChanged("ContactInfoType");
            }
        }

        [RValidateProperty]
        [RSavedProperty("n71tval", "p_sTVAL")]
        public string Value
        {
            get
            {
                CheckLoad();
                return sValue;
            }
            set
            {
                sValue = value;
                NotifyPropertyChanged("Value");
            }
        }

        [RSavedProperty("n71tcom", "p_sTCOM")]
        public string Comment
        {
            get
            {
                CheckLoad();
                return sComment;
            }
            set
            {
                sComment = value;
                NotifyPropertyChanged("Comment");
            }
        }

        [RSavedProperty("n71mbid", "p_nMBID", DeleteName = "MBID")]
        protected virtual decimal MBID
        {
            get
            {
                CheckLoad();
                return nMBID;
            }
            set { nMBID = value; }
        }

        [RSavedProperty("n71mbst", "p_nMBST", DeleteName = "MBST")]
        protected virtual long MBST
        {
            get
            {
                CheckLoad();
                return nMBST;
            }
            set { nMBST = value; }
        }

        /// <summary>
        /// Built on first read from the stored MBID and MBST, as for the address. The value set
        /// must not be null: its ID and TypeID are copied into MBID and MBST.
        /// </summary>
        public RObject Owner
        {
            get
            {
                CheckLoad();
                if (objOwner == null)
                {
                    // The built owner has an empty name and is kept. It reflects MBID and MBST as
                    // they were at first read.
                    objOwner = new RObject(MBID, MBST, string.Empty);
                }
                return objOwner;
            }
            set
            {
                objOwner = value;
                // ID and TypeID are copied together, so MBID and MBST always name the owner this
                // field holds.
                MBID = objOwner.ID;
                MBST = objOwner.TypeID;
            }
        }

        /// <summary>
        /// Gives interface callers the same lazily resolved and cached type object as the public
        /// property.
        /// </summary>
        IContactInfoType IContactInfo.ContactInfoType
        {
            get { return ContactInfoType; }
        }
    }
}
