/*
 * Models a structural unit of a legal entity as a persisted business object, with deleting, saving
 * and loading bound by class attributes to named procedures. Scalar getters call CheckLoad before
 * returning their backing fields. The link to the parent entity is stored as a numeric key, and
 * the Owner object is resolved from that key on demand through the business object factory;
 * setting Owner writes the key back. AccessTag exposes ObjectTag as a lookup item. Contacts and
 * Addresses are created on first use and are loaded only for units that are not new.
 */
using System;
using QUARATOR.Core;
using QUARATOR.Common;
using QUARATOR.Business.Core;
using QUARATOR.Collection;
using QUARATOR.Core.Metadata.Reflection;
using QUARATOR.Business.BankTopology;
using QUARATOR.Business.Legal;
using QUARATOR.BusinessFactory;
using QUARATOR.Business.Address;

using AdditionalInfo = QUARATOR.Business.Core.AdditionalInfo;

namespace QUARATOR.Legal
{
    /// <summary>
    /// Разыменовывает ссылку на структурное подразделение юридического лица.  
    /// </summary>
    [RDeleteProcedure("LEGAL.DeleteLegalUnit")]
    [RSavedProcedure("LEGAL.SaveLegalUnit")]
    [RSavedClassProperty("New", "New", SavedOraType = DbParameterType.Decimal)]
    [RSavedClassProperty("Stat", "ApplicationStateID", "B61STAT", "B61STAT")]
    [RLoadProcedure("LEGAL.GetLegalUnitCRS")]
    [RSavedClassProperty("ID", "ID", "ID", LoadOraType = DbParameterType.Decimal, SavedOraType = DbParameterType.Decimal)]
    [RSavedClassProperty("B61CMPN", "Name", "Name")]
    public class RLegalUnit : RBusinessObject, ILegalUnit
    {
            #region Поля

        /// <summary>
        /// Backing fields for the mapped columns and for the lazily created child collections.
        /// </summary>
        decimal  _juridicalPersonId;
            
        ILegal  _owner;
            
        string  _companyEmbossName;
            
        string  _companyBankCode;
            
        IUser  _creator;
            
        int? _objectTag;
        RContactInfoCollection _mContacts;
        RAddressCollection _mAddresses;
            #endregion

            #region Конструкторы
    
            /// <summary>
            /// Passes false to the base and sets the type to the legal-unit kind; the owner
            /// constructor chains here.
            /// </summary>
            public RLegalUnit()
                    : base(false)
            {
                    TypeID = (long)RObjectStandardTypes.rotLegalUnit;
            }

            /// <summary>
            /// Forwards the caller's flag to the base, then sets the same type id.
            /// </summary>
            public RLegalUnit(bool bNew)
                    : base(bNew)
            {
                    TypeID = (long)RObjectStandardTypes.rotLegalUnit;
            }
    
            /// <summary>
            /// Passes the id and the legal-unit type to the base together with an empty string,
            /// instead of setting TypeID afterwards.
            /// </summary>
            public RLegalUnit(decimal p_nID) 
                    : base(p_nID, (long)RObjectStandardTypes.rotLegalUnit, string.Empty)
            {
            }
    
            /// <summary>
            /// Assigning Owner also sets JuridicalPersonId, so the saved key matches the owner.
            /// </summary>
            public RLegalUnit(ILegal owner)
                    : this()
            {
                    Owner = owner;
            }

            #endregion Конструкторы

        #region Свойства

            /// <summary>
            /// Protected saved key of the parent legal entity; Owner is derived from it.
            /// </summary>
            [RSavedProperty("B61JPID", "JuridicalPersonID")]
            protected decimal JuridicalPersonId 
            {
                get {
                    CheckLoad();
                    return _juridicalPersonId; 
                    }
                set {
                    _juridicalPersonId = value; 
                    NotifyPropertyChanged(() => JuridicalPersonId);
                }
            }

            public ILegal Owner 
            {
                get {
                    // Reads the property rather than the field, so an unloaded unit with only an
                    // ID is loaded before the key is checked.
                    if (_owner == null && JuridicalPersonId > 0)
                    {
                        // The cast with as gives null if the factory returns anything other than
                        // an RLegal. _owner then stays null, and the next read tries the lookup
                        // again.
                        _owner =  RBusinessObjectFactory.Current.GetObject(_juridicalPersonId, RObjectStandardTypes.rotLegal) as RLegal;
                    }
                    return _owner; 
                }
                set {
                    _owner = value;
                    // Keeps the key in step with the object. A null owner stores 0, and the getter
                    // treats 0 as no owner because it requires a key greater than 0.
                    JuridicalPersonId = _owner != null ? _owner.ID : 0;
                    RaisePropertyChanged(() => Owner);
                }
            }

            [RSavedProperty("B61CMEN", "CompanyEmbossName")]
            public string CompanyEmbossName 
            {
                get {
                    CheckLoad();
                    return _companyEmbossName; 
                    }
                set {
                    _companyEmbossName = value; 
                    NotifyPropertyChanged(() => CompanyEmbossName);
                }
            }

            [RSavedProperty("B61CBNC", "CompanyBankCode")]
            public string CompanyBankCode 
            {
                get {
                    CheckLoad();
                    return _companyBankCode; 
                    }
                set {
                    _companyBankCode = value; 
                    NotifyPropertyChanged(() => CompanyBankCode);
                }
            }

            [RSavedProperty("B61OPRI", "OperatorID", "ID")]
            public IUser Creator 
            {
                get {
                    CheckLoad();
                    return _creator; 
                    }
                set {
                    _creator = value; 
                    NotifyPropertyChanged(() => Creator);
                }
            }

            [RSavedProperty("B61TAGO", "ObjectTag")]
            public int? ObjectTag 
            {
                get {
                    CheckLoad();
                    return _objectTag; 
                    }
                set {
                    _objectTag = value; 
                    NotifyPropertyChanged(() => ObjectTag);
                    // AccessTag is derived from ObjectTag, so a change is raised for it as well.
                    RaisePropertyChanged(() => AccessTag);
                }
            }

            public IStandardCollectionItem AccessTag {
                get {
                        // Convert.ToInt32 on a null int? returns 0, so an untagged unit looks up
                        // ID 0 in the AccessTag user collection.
                        var _mccb_item = RUserCollectionPull.GetUserCollection(RUserCollectionTypes.AccessTag).FindByID(Convert.ToInt32(ObjectTag));
                        return _mccb_item;
                }
                set {
                        // A non-null item stores its ID, and null clears the tag.
                        if (value != null)
                                ObjectTag = value.ID;
                        else
                                ObjectTag = null;
                        RaisePropertyChanged(() => AccessTag);
                }
            }
            public RContactInfoCollection Contacts
            {
                get
                {
                    // Created on first access. Load runs only for a unit that is not new, since a
                    // new unit has no saved contacts to read.
                    if (_mContacts == null)
                    {
                        _mContacts = new RContactInfoCollection(this, false);
                        if (!New)
                            _mContacts.Load();
                    }
                    return _mContacts;
                }
            }
            public RAddressCollection Addresses
            {
                get
                {
                    // Same lazy pattern as Contacts: the collection is loaded only when the unit
                    // is not new.
                    if (_mAddresses == null)
                    {
                        _mAddresses = new RAddressCollection(this);
                        if (!New)
                            _mAddresses.Load();
                    }
                    return _mAddresses;
                }
            }
            #endregion
    }
}
