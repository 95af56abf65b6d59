/*
 * Models a historical slice of a legal entity: a record that points at a live RLegal through
 * LegalId and has its own historical addresses and contact details. GetHistoricalLegal builds a
 * slice by cloning a live entity inside a transaction that is always rolled back, then returns the
 * loaded copy marked as new. VirtSave writes the children before the entity itself, keeping
 * warning-only errors and rethrowing the rest. SaveInVirtualTables writes the entity and its
 * children under one shared HTID. The child collections are created on first access and are loaded
 * only for objects that are not new.
 */
#region Using directives

using QUARATOR.Collection;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Business.Core;
using QUARATOR.Business.Client;
using QUARATOR.Business.Converter;
using QUARATOR.Business.Core.AdditionalInfo;
using QUARATOR.Business.TypeManager;
using QUARATOR.Common.Attributes;
using System.Data;
using QUARATOR.Core.Validate;
using QUARATOR.Core.HyperTemplate.Activators;
using System.Linq;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using QUARATOR.Business.HyperTemplate;
using QUARATOR.Business.Address;
using QUARATOR.HyperTemplate;
using QUARATOR.Business.Text;
using QUARATOR.BusinessFactory;
using QUARATOR.Business.HyperTemplate.Support;
using QUARATOR.Data.Attributes;
using QUARATOR.Business.Legal.Services;
using QUARATOR.FinancialMonitoring;
using QUARATOR.Globalization;

#endregion

namespace QUARATOR.Business.Legal
{
    /// <summary>
    /// The attributes map properties to parameters of the H_LEGAL load, save and delete procedures.
    /// ID travels as p_nHTID, which is input on load and input-output on save, and the New and
    /// TypeID flags are sent only on save.
    /// </summary>
    [RLoadProcedure("H_LEGAL.getLegalCRS", ThisOnly = true)]
    [RSavedClassProperty("p_nHTID", "p_nHTID", "ID", LoadOraType = DbParameterType.Decimal,
        LoadDirection = ParameterDirection.Input, SavedOraType = DbParameterType.Decimal,
        SavedDirection = ParameterDirection.InputOutput)]
    //Флаг Новый объект или нет
    [RSavedClassProperty("", "p_bNew", "New", SavedOraType = DbParameterType.Decimal,
        SavedDirection = ParameterDirection.Input)]
    //Тип объекта = 900 (Историческое юридическое лицо)
    [RSavedClassProperty("", "p_nTPID", "TypeID", SavedOraType = DbParameterType.Decimal,
        SavedDirection = ParameterDirection.Input)]
    [RSavedProcedure("H_LEGAL.saveLegal", CallLoad = false, ThisOnly = true)]
    [RDeleteProcedure("H_LEGAL.deleteLegal", AutoAddErrorParam = false, ThisOnly = true)]
    [RSavedClassProperty("t84jpnm", "p_sJPNM", "Name")]
    [RSavedClassProperty("t84stat", "p_nSTAT", "ApplicationStateID")]
    public class RHistoricalLegal : RBaseLegal, ILegal
    {
        #region Virt members

        /// <summary>
        /// Holds the ID of the live legal entity this slice refers to. It is read through LegalId,
        /// which calls CheckLoad first.
        /// </summary>
        private decimal
            _mNLegalId;

        /// <summary>
        /// Caches the live entity, filled on the first read of Legal that finds a LegalId.
        /// </summary>
        private RLegal
            _mLegal;

        /// <summary>
        /// The two child collections stay null until their property is first read, and NeedToSave
        /// and VirtSave use that null to skip untouched children.
        /// </summary>
        private RHistoricalAddressCollection
            _mAddresses;

        private RHistoricalContactInfoCollection
            _mContactInfoCollection;

        #endregion Virt members

        #region Constructors

        public RHistoricalLegal()
        {
            // Every slice built this way gets the historical legal type ID, overwriting whatever
            // the base constructor set.
            TypeID = CRSLegalObjectsTypeProcessor.HLegalObjectTypeId;
        }

        public RHistoricalLegal(bool bNew) : base(bNew)
        {
            TypeID = CRSLegalObjectsTypeProcessor.HLegalObjectTypeId;
        }

        public RHistoricalLegal(Decimal p_nID, long p_nTypeID) : base(p_nID, p_nTypeID)
        {
            // Keeps the type left by the base constructor unless it is 0; for example, a type of 0
            // becomes the historical legal type ID.
            TypeID = TypeID == 0 ? CRSLegalObjectsTypeProcessor.HLegalObjectTypeId : TypeID;
        }

        #endregion Constructors

        #region Properties

        [RSavedProperty("t84jpid", "p_nJPID")]
        public decimal LegalId
        {
            get
            {
                CheckLoad();
                return _mNLegalId;
            }
            private set
            {
                _mNLegalId = value;
                RaisePropertyChanged(() => LegalId);
            }
        }

        public RLegal Legal
        {
            get
            {
                CheckLoad();
                // Fetches the live entity only once a LegalId is known. If the factory returns
                // nothing or an object that is not an RLegal, the field stays null and the lookup
                // repeats on the next read.
                if ((_mLegal == null) && (LegalId != RObject.EmptyID))
                    _mLegal = RBusinessObjectFactory.Current.GetObject(LegalId, RObjectStandardTypes.LegalTypeID)
                        as RLegal;
                return _mLegal;
            }
            set
            {
                _mLegal = value;
                RaisePropertyChanged(() => Legal);
            }
        }

        public RHistoricalAddressCollection Addresses
        {
            get
            {
                if (_mAddresses == null)
                {
                    // The collection is built from the live entity's ID and this slice's type, and
                    // it also receives the slice's own ID; it is loaded only when the slice is not
                    // new.
                    _mAddresses = new RHistoricalAddressCollection(new RObject(LegalId, TypeID, string.Empty), ID);
                    if (!New)
                        _mAddresses.Load();
                }
                return _mAddresses;
            }
        }

        public RHistoricalContactInfoCollection ContactInfoCollection
        {
            get
            {
                if (_mContactInfoCollection == null)
                {
                    // Follows the same pattern as Addresses, with LoadVirtual turned off.
                    _mContactInfoCollection = new RHistoricalContactInfoCollection(new RObject(LegalId, TypeID,
                        string.Empty), ID, LoadVirtual: false);
                    if (!New)
                        _mContactInfoCollection.Load();
                }
                return _mContactInfoCollection;
            }
        }

        #endregion Properties

        #region Loading

        public static RHistoricalLegal GetHistoricalLegal(decimal p_nJPID)
        {
            RHistoricalLegal historicalLegal = null;

            // The clone service runs inside a transaction that the finally block always rolls
            // back, so whatever is written through this provider is undone; everything below is
            // read before that rollback.
            using (var connection = REnvironment.Current.SaveProviderPool.GetProvider())
            {
                var cloneLegalService = new RCloneLegalService(p_nJPID);
                connection.BeginTransaction(null);
                try
                {
                    cloneLegalService.Execute(connection);
                    historicalLegal = cloneLegalService.HistoricalLegal;
                    historicalLegal.Load();
                    // Count() forces the lazy collections to be created and loaded now, while the
                    // transaction is still open, instead of on a later read after the rollback.
                    historicalLegal.Addresses.Count();
                    historicalLegal.ContactInfoCollection.Count();
                }
                finally
                {
                    connection.Rollback();
                }
            }

            // Marks the copy as new once the transaction is gone, so it is treated as an object
            // that has not been stored.
            historicalLegal.New = true;
            return historicalLegal;
        }

        #endregion Loading

        #region Explicitly implemented interface members

        string IClient.FullName => Name;

        /// <summary>
        /// Each read copies the collection into a new list, so adding to or removing from the
        /// result leaves Addresses unchanged; Contacts below works the same way.
        /// </summary>
        ICollection<IAddress> ILegal.Addresses => new List<IAddress>(Addresses);

        ICollection<IContactInfo> ILegal.Contacts => new List<IContactInfo>(ContactInfoCollection);

        INatural ILegal.Client =>Client;

        Money.ISum ILegal.StatutoryFund => StatutoryFund;

        Money.ISum ILegal.DeclaredStatutoryFund => DeclaredStatutoryFund;

        ICountry ILegal.Country => Country;

        BankTopology.IBank ILegal.Bank => Bank;

        #endregion

        #region NewChanged

        protected override void OnNewChanged()
        {
            base.OnNewChanged();

            // Only an object that is already loaded passes the flag on. When New becomes true,
            // contacts with a positive ID and all addresses are marked new too, and reading
            // ContactInfoCollection here creates it without loading it.
            if (IsLoad)
            {
                if (ContactInfoCollection != null && New)
                {
                    foreach (var contactInfo in _mContactInfoCollection)
                        if (contactInfo.ID > 0)
                            contactInfo.New = New;
                }

                if (Addresses != null && New)
                {
                    foreach (var address in _mAddresses)
                        address.New = New;
                }
            }
        }

        #endregion

        #region Public methods

        public string GetFullAddress()
        {
            var res=string.Empty;
            decimal addressType= RAddress.EmptyID;
            // Picks address type 1 if present, otherwise type 2. For a slice holding only a type 2
            // address, addressType becomes 2 and that address is formatted with template 16; with
            // neither type, the result is an empty string.
            if(addressType == RAddress.EmptyID && Addresses.FindByAddressType(1)!=null )
                addressType=  1;
            if (addressType == RAddress.EmptyID && Addresses.FindByAddressType(2) != null)
                addressType = 2;

            if (addressType != RAddress.EmptyID)
            {
                RHistoricalAddress adr = Addresses.FindByAddressType(addressType);
                res = adr.GetNonSavedAddressByTemplate(16);
            }
            return res;
        }

        public override bool NeedToSave
        {
            get
            {
                if (base.NeedToSave) return true;
                // Child collections that were never read are null and count as unchanged.
                if (_mAddresses != null && _mAddresses.Changed) return true;
                if (_mContactInfoCollection != null && _mContactInfoCollection.Changed) return true;
                return false;
            }
        }

        protected override void VirtSave(IRSaveProvider pConnection)
        {
            RErrorCollection allwarnings = new RErrorCollection();

            if (this.ID == RObject.EmptyID)
            {
                // A slice without an ID gets one from GetH_LegalHTIDService before anything is
                // saved, and both collections are stamped with it through SetCutOfHistory. Reading
                // the properties here creates the collections if they are missing.
                var service = new GetH_LegalHTIDService();
                service.Execute();
                this.ID = service.Result;
                ContactInfoCollection.SetCutOfHistory(ID);
                Addresses.SetCutOfHistory(ID);
            }


            // The slice always leaves here with the resident country, whatever country it held
            // before.
            if (Country.ID != RCountry.ResidentCountry.ID)
            {
                Country= RCountry.ResidentCountry;
            }

            // Children are saved before the entity. An RGeneralException that holds only warnings
            // is added to allwarnings and saving continues, while any other error is rethrown and
            // ends the save.
            if (_mAddresses != null && (_mAddresses.Count) > 0)
            {
                try
                {
                    _mAddresses.Save(pConnection);
                }
                catch (RGeneralException ex)
                {
                    if (ex.ErrorCollection.ContainsOnlyWarnings)
                    {
                        allwarnings.AddRange(ex.ErrorCollection);
                    }
                    else
                    {
                        throw;
                    }
                }
            }
            if (_mContactInfoCollection != null && (_mContactInfoCollection.Count) > 0)
            {
                try
                {
                    _mContactInfoCollection.Save(pConnection);
                }
                catch (RGeneralException ex)
                {
                    if (ex.ErrorCollection.ContainsOnlyWarnings)
                    {
                        allwarnings.AddRange(ex.ErrorCollection);
                    }
                    else
                    {
                        throw;
                    }
                }
            }
           
            // The entity record is written only if its own fields changed, so a save caused only
            // by child changes skips the base procedure.
            if (base.NeedToSave)
            {
                try
                {
                    base.VirtSave(pConnection);
                }
                catch (RGeneralException ex)
                {
                    if (ex.ErrorCollection.ContainsOnlyWarnings)
                    {
                        allwarnings.AddRange(ex.ErrorCollection);
                    }
                    else
                    {
                        throw;
                    }
                }
            }
        }

        protected override IErrorCollection VirtCheckValue(string propName, object propValue)
        {
            // Reports no errors for any property, so values set on a slice are not checked here.
            return new RErrorCollection();
        }

        public static void ClearVirtualTables(IRSaveProvider provider)
        {
            var service = new ClearVirtualH_LegalService();
            service.Execute(provider);
        }
        public decimal SaveInVirtualTables(IRSaveProvider provider , bool doClear = true,List<RHistoricalAddress> addresses=null,List<RHistoricalContactInfo> contacts = null)
        {
            // The virtual tables are emptied first unless doClear is false, in which case rows
            // written earlier are kept.
            if(doClear)
                ClearVirtualTables(provider);

            // An HTID kept from an earlier call is replaced by the object's ID once it has one.
            // Otherwise a slice with no ID takes a fresh value on the first call, for example 500,
            // and later calls reuse 500; a slice with ID 42 uses 42.
            if (VirtualSaveHTID != RObject.EmptyID && this.ID != RObject.EmptyID)
            {
                VirtualSaveHTID = this.ID;
            }
            if (VirtualSaveHTID == RObject.EmptyID)
            {
                if (this.ID == RObject.EmptyID)
                {
                    var service = new GetH_LegalHTIDService();
                    service.Execute();
                    VirtualSaveHTID = service.Result;
                }
                else
                {
                    VirtualSaveHTID = this.ID;
                }
            }
          
            // The entity row and every child row are written under the same HTID, which is also
            // the return value.
            var saveService = new SaveVirtualH_T84Service(this, VirtualSaveHTID, this.JRFL);
            saveService.Execute(provider);

            // Lists passed in replace the collections. Without them, every address and contact not
            // marked Deleted is written, which may create and load the collections.
            if (addresses != null)
            {
                foreach (var address in addresses)
                {
                    address.SaveInVirtualTables(provider, VirtualSaveHTID);
                }
            }
            else
            {
                foreach (var address in Addresses.Where(p => !p.Deleted))
                {
                    address.SaveInVirtualTables(provider, VirtualSaveHTID);
                }
            }
            if (contacts != null)
            {
                foreach (var contact in contacts)
                {
                    contact.SaveInVirtualTables(provider, VirtualSaveHTID);
                }
            }
            else
            {
                foreach (var contact in ContactInfoCollection.Where(p => !p.Deleted))
                {
                    contact.SaveInVirtualTables(provider, VirtualSaveHTID);
                }
            }
            return VirtualSaveHTID;
        }

        #endregion
        #region Virt Fields

        /// <summary>
        /// Holds the HTID chosen by SaveInVirtualTables, kept between calls on the same object.
        /// </summary>
        decimal VirtualSaveHTID;

        #endregion

        #region Stoplist

        public IStoplistMatchesList StoplistMatches
        {
            // A historical slice has no stoplist matches: this returns null, and the two
            // properties below return a new empty list on each read.
            get { return null; }
        }

        public IList<IStoplist> Stoplists
        {
            get { return new List<IStoplist>(); }
        }

        public IList<IStoplistEntry> StoplistEntries
        {
            get { return new List<IStoplistEntry>(); }
        }

        #endregion
    }

    /// <summary>
    /// ВАЖНО: Это временное решение, пока не будет выработана стандартная технология работы с историческими срезами объекта, т.к. без этого идет смешение типов реальных и виртуальных
    /// </summary>
    [Obsolete("ВАЖНО: Это временное решение, пока не будет выработана стандартная технология работы с историческими срезами объекта, т.к. без этого идет смешение типов реальных и виртуальных")]
    public class RHistoricalRegisteredLegal : RHistoricalLegal, IHistoricalRegisteredLegal
    {
        public RHistoricalRegisteredLegal()
        { }

        public RHistoricalRegisteredLegal(bool bNew) : base(bNew)
        { }

        /// <summary>
        /// Passes type 99 to the base constructor together with the slice ID.
        /// </summary>
        public RHistoricalRegisteredLegal(decimal p_nID) : base(p_nID, 99)
        { }

        /// <summary>
        /// Returns no metadata object for this type.
        /// </summary>
        protected override IType VirtGetMetadataObject()
        {
            return null;
        }
    }
}
